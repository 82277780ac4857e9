/*
 * Builds a new budget data file in two steps. CreateNewDataFile points DataManager at the given
 * file and creates an empty SQL Server Compact database there. CreateDBTables then takes a command
 * from DataManager, creates six tables and seeds them with one SummaryData row, two budget
 * categories and two bank accounts. The database has to exist before the table statements run, so
 * CreateNewDataFile comes first. The seeded category and account IDs come from DataManager's fixed
 * IDs, so other code can find these rows without querying for them.
 */
using System;
using System.Text;
using TeltaTec.DataAccess;
using TeltaTec.BusinessRules;
using System.Data.SqlServerCe;
using System.Data;

namespace TeltaTec.BusinessRules
{
    public class BudgetSetup
    {
        /// <summary>
        /// Written into SummaryData.Fileversion of every file created here. It is public, static
        /// and not readonly, so assigning it elsewhere changes what later new files record.
        /// </summary>
        public static short _currentFileversion = 1;

        /// <summary>
        /// The connection string is set first because the engine is built from
        /// DataManager.ConnectionString. Exceptions from CreateDatabase are not caught, so the
        /// method either returns true or throws.
        /// </summary>
        static public bool CreateNewDataFile(string filename)
        {
            DataManager.SetConnectionString(filename);
            using (SqlCeEngine engine = new SqlCeEngine(DataManager.ConnectionString))
            {
                engine.CreateDatabase();
                engine.LocalConnectionString = DataManager.ConnectionString;
            }
            return true;
        }

        /// <summary>
        /// Every statement runs through one shared command object by swapping CommandText and
        /// Parameters. No transaction is used, so a failure partway through leaves the tables and
        /// rows created before it in place.
        /// </summary>
        static public void CreateDBTables()
        {
            SqlCeCommand cmd = DataManager.GetCommand();

            // Each table is keyed on a uniqueidentifier. No foreign keys are declared, so links
            // such as LinkedAccountID or TransactionElement's IDs are not checked by the database.
            cmd.CommandText = " CREATE TABLE BankAccount(" +
                                        "AccountID uniqueidentifier NOT NULL," +
                                        "Balance money NOT NULL," +
                                        "AccountName nvarchar(100) NOT NULL," +
                                        "Abbreviation nvarchar(8) NULL," +
                                        "AccountType smallint NOT NULL," +
                                        "SequenceNumber smallint NOT NULL," +
                                        "IsHidden bit NOT NULL," +
                                        "LinkedAccountID uniqueidentifier NULL," +
                                         "CONSTRAINT PK_BankAccount PRIMARY KEY (AccountID))";
            cmd.ExecuteNonQuery();

            // The IsHidden default of 0 lets inserts omit that column. The nullable money and
            // count columns stay NULL when an insert leaves them out, as the seed inserts below
            // do.
            cmd.CommandText = " CREATE TABLE BudgetCategory(" +
                                    "CategoryID uniqueidentifier NOT NULL," +
                                    "Balance money NOT NULL," +
                                    "CategoryName nvarchar(100) NOT NULL," +
                                    "Abbreviation nvarchar(8) NULL," +
                                    "Allocation money NULL," +
                                    "FixedAmount money NULL," +
                                    "TimesPerYear smallint NULL," +
                                    "AllocationLimit money NULL," +
                                    "SequenceNumber smallint NOT NULL," +
                                    "CategoryType smallint NOT NULL," +
                                    "IsHidden bit NOT NULL CONSTRAINT DF_BudgetCategory_IsHidden  DEFAULT ((0))," +
                                    "Comment nvarchar(250) NULL," +
                                    "ClearIfNegative bit NOT NULL," +
                                    "EstimatedWeeklyAmount money NULL," +
                                    "CalculatedAllocation money NULL," +
	                                 " CONSTRAINT PK_BudgetCategory PRIMARY KEY (CategoryID))";
            cmd.ExecuteNonQuery();

            // This table holds no amount column. Amounts live in TransactionElement rows that
            // carry the same TransactionID.
            cmd.CommandText = " CREATE TABLE FinancialTransaction(" +
                                    "TransactionID uniqueidentifier NOT NULL," +
                                    "TransactionDate datetime NOT NULL," +
                                    "Description nvarchar(100) NOT NULL," +
                                    "Comment nvarchar(250) NULL," +
                                    "IncludedInUpdate bit NOT NULL," +
                                    "LastUpdate datetime NULL," +
                                    "TransactionType smallint NOT NULL," +
                                    "TaxAmount money NULL," +
                                     "CONSTRAINT PK_FinancialTransaction PRIMARY KEY (TransactionID))";
            cmd.ExecuteNonQuery();

            cmd.CommandText = " CREATE TABLE IncomeSource(" +
                                    "SourceID uniqueidentifier NOT NULL," +
                                    "IncomeSourceName nvarchar(100) NOT NULL," +
                                    "IncomeAmount money NOT NULL," +
                                    "TimesPerYear smallint NOT NULL," +
                                    "SequenceNumber smallint NOT NULL," +
                                    "	Comment nvarchar(250) NULL," +
                                     "CONSTRAINT PK_IncomeSource PRIMARY KEY (SourceID))";
            cmd.ExecuteNonQuery();

            // This table holds the file-level settings. It gets exactly one row below, keyed by a
            // fresh GUID.
            cmd.CommandText = " CREATE TABLE SummaryData(" +
                                    "FileID uniqueidentifier NOT NULL," +
                                    "WeeklyAllocation money NOT NULL," +
                                    "LastWeeklyUpdate datetime NOT NULL," +
                                    "UpdateWeekday smallint NOT NULL," +
                                    "DateBudgetCreated datetime NOT NULL," +
                                    "LastSetupStepCompleted smallint NULL," +
                                    "Fileversion smallint NOT NULL," +
                                    "LastBackup datetime NOT NULL," +
                                    "ArchiveYear smallint NOT NULL," +
                                     "CONSTRAINT PK_SummaryData PRIMARY KEY (FileID))";
            cmd.ExecuteNonQuery();

            // AccountID and CategoryID are both nullable, so the schema lets an element refer to
            // an account, a category or neither.
            cmd.CommandText = " CREATE TABLE TransactionElement(" +
                                    "ElementID uniqueidentifier NOT NULL," +
                                    "TransactionID uniqueidentifier NOT NULL," +
                                    "AccountID uniqueidentifier NULL," +
                                    "CategoryID uniqueidentifier NULL," +
                                    "Amount money NOT NULL," +
                                    "Comment nvarchar(250) NULL," +
                                    "SequenceNumber smallint NOT NULL," +
                                     "CONSTRAINT PK_TransactionElement PRIMARY KEY (ElementID))";
            cmd.ExecuteNonQuery();

            //initialize the database

            //summary data
            cmd.Parameters.Clear();
            // Seeds the single SummaryData row. Parameters are cleared first because the command
            // still holds whatever the previous use left in it.
            cmd.CommandText = "INSERT INTO SummaryData (FileID, WeeklyAllocation, LastWeeklyUpdate, UpdateWeekday, DateBudgetCreated, LastSetupStepCompleted, Fileversion, LastBackup, ArchiveYear)" +
                                        " VALUES (@FileID, @WeeklyAllocation, @LastWeeklyUpdate, @UpdateWeekday, @DateBudgetCreated, @LastSetupStepCompleted, @Fileversion, @LastBackup, @ArchiveYear)";
            cmd.Parameters.Add("@FileID", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
            cmd.Parameters.Add("@WeeklyAllocation", SqlDbType.Money).Value = 0.0M;
            // DateTime.Today is midnight of the current date. This column, DateBudgetCreated and
            // LastBackup all start on that same value.
            cmd.Parameters.Add("@LastWeeklyUpdate", SqlDbType.DateTime).Value = DateTime.Today;
            cmd.Parameters.Add("@UpdateWeekday", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@DateBudgetCreated", SqlDbType.DateTime).Value = DateTime.Today;
            cmd.Parameters.Add("@LastSetupStepCompleted", SqlDbType.SmallInt).Value = (short) 1;
            cmd.Parameters.Add("@Fileversion", SqlDbType.SmallInt).Value = _currentFileversion;
            cmd.Parameters.Add("@LastBackup", SqlDbType.DateTime).Value = DateTime.Today;
            // ArchiveYear is set one below the current year. A file created during year N stores
            // N-1; the cast to short fits any four-digit year.
            cmd.Parameters.Add("@ArchiveYear", SqlDbType.SmallInt).Value = (short) (DateTime.Today.Year - 1);
            cmd.ExecuteNonQuery();

            //Income category
            cmd.Parameters.Clear();
            // Inserts the income category. Columns missing from this list, such as FixedAmount,
            // TimesPerYear and Comment, end up NULL.
            cmd.CommandText = "INSERT INTO BudgetCategory (CategoryID, Balance, CategoryName, Abbreviation, Allocation, SequenceNumber, CategoryType, IsHidden, ClearIfNegative)" +
                                        " VALUES (@CategoryID, @Balance, @CategoryName, @Abbreviation, @Allocation, @SequenceNumber, @CategoryType, @IsHidden, @ClearIfNegative)";
            cmd.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier).Value = DataManager.IncomeCategoryID;
            cmd.Parameters.Add("@Balance", SqlDbType.Money).Value = 0.0M;
            // Names come from the resource strings, so the seeded rows take the language of the UI
            // culture current at creation.
            cmd.Parameters.Add("@CategoryName", SqlDbType.NVarChar).Value = StringManager.GetString("txtIncome");
            // DBNull.Value is needed to store SQL NULL. A parameter whose Value is a plain null is
            // treated as not supplied.
            cmd.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = DBNull.Value;
            cmd.Parameters.Add("@Allocation", SqlDbType.Money).Value = 0.0M;
            cmd.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@CategoryType", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = false;
            cmd.Parameters.Add("@ClearIfNegative", SqlDbType.Bit).Value = false;
            cmd.ExecuteNonQuery();

            //Unallocated funds category
            cmd.Parameters.Clear();
            // No new CommandText is set, so this reuses the BudgetCategory INSERT above with fresh
            // parameters. Sequence 9999 orders it after the income category's 0.
            cmd.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier).Value = DataManager.UnallocatedCategoryID;
            cmd.Parameters.Add("@Balance", SqlDbType.Money).Value = 0.0M;
            cmd.Parameters.Add("@CategoryName", SqlDbType.NVarChar).Value = StringManager.GetString("txtUnallocatedFunds");
            cmd.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = DBNull.Value;
            cmd.Parameters.Add("@Allocation", SqlDbType.Money).Value = 0.0M;
            cmd.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = (short) 9999;
            cmd.Parameters.Add("@CategoryType", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = false;
            cmd.Parameters.Add("@ClearIfNegative", SqlDbType.Bit).Value = false;
            cmd.ExecuteNonQuery();

            //Cash
            cmd.Parameters.Clear();
            // Inserts the cash account. LinkedAccountID is not listed, so it stays NULL.
            cmd.CommandText = "INSERT INTO BankAccount (AccountID, Balance, AccountName, Abbreviation, AccountType, SequenceNumber, IsHidden)" +
                                        " VALUES (@AccountID, @Balance, @AccountName, @Abbreviation, @AccountType, @SequenceNumber, @IsHidden)";
            cmd.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier).Value = DataManager.CashAccountID;
            cmd.Parameters.Add("@Balance", SqlDbType.Money).Value = 0.0M;
            cmd.Parameters.Add("@AccountName", SqlDbType.NVarChar).Value = StringManager.GetString("txtCash");
            cmd.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = DBNull.Value;
            cmd.Parameters.Add("@AccountType", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = (short) 0;
            cmd.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = false;
            cmd.ExecuteNonQuery();

            //Checking 
            cmd.Parameters.Clear();
            // Reuses the BankAccount INSERT text with new parameters. Sequence 1 places checking
            // after cash's 0.
            cmd.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier).Value = DataManager.PrimaryCheckingAccountID;
            cmd.Parameters.Add("@Balance", SqlDbType.Money).Value = 0.0M;
            cmd.Parameters.Add("@AccountName", SqlDbType.NVarChar).Value = StringManager.GetString("txtChecking");
            cmd.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = DBNull.Value;
            cmd.Parameters.Add("@AccountType", SqlDbType.SmallInt).Value = (short) 1;
            cmd.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = (short) 1;
            cmd.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = false;
            cmd.ExecuteNonQuery();
        }
    }
}
