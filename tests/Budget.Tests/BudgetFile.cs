/*
 * Base class for the data tests. For each test instance it creates a budget file with a unique
 * name in the program's data folder, builds its tables and, in Dispose, closes the connection and
 * deletes every file that starts with that name. The data layer keeps a single static active
 * connection, so tests in the assembly run one at a time. The helpers write transactions, accounts
 * and categories through the same calls the program uses, so balances stay consistent with the
 * lines.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using TeltaTec.BusinessRules;
using TeltaTec.DataAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeltaTec.Tests
{
    /// <summary>
    /// Gives each test a budget file of its own, made by BudgetSetup in the data folder, and removes
    /// it with its backups and archives afterwards.
    /// </summary>
    public abstract class BudgetFile : IDisposable
    {
        /// <summary>
        /// The data folder sits in the user's personal documents folder; backups and archives go in
        /// subfolders of it.
        /// </summary>
        protected static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Fernvale Works/Budget Prime/";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own file name and no
        /// state is shared.
        /// </summary>
        protected readonly string Name = "test " + Guid.NewGuid().ToString("N");

        protected BudgetFile()
        {
            // The Backups and Archives folders must exist before any test backs up or archives;
            // the failed-copy test depends on removing the Backups folder itself.
            Directory.CreateDirectory(DataFolder + "Backups");
            Directory.CreateDirectory(DataFolder + "Archives");
            // Creating the file also makes it the active connection; CreateDBTables then builds
            // and seeds the tables in that file.
            BudgetSetup.CreateNewDataFile(this.Name);
            BudgetSetup.CreateDBTables();
        }

        /// <summary>
        /// Writes a transaction with one line, and moves the balances as the program does.
        /// </summary>
        protected static TransactionElement Post(DateTime date, TransactionTypeEnum type, Guid accountID, Guid categoryID, decimal amount)
        {
            FinancialTransaction transaction = new FinancialTransaction();
            transaction.TransactionDate = date;
            transaction.TransactionType = type;
            transaction.Description = "Shop";
            // The transaction is inserted first so that its new ID can be copied to the line.
            transaction.InsertIntoDatabase();
            TransactionElement element = new TransactionElement();
            element.TransactionID = transaction.TransactionID;
            element.AccountID = accountID;
            element.CategoryID = categoryID;
            element.Amount = amount;
            element.SequenceNumber = 1;
            element.InsertIntoDatabase();
            // Guid.Empty means the line has no account or no category, so only the side that is
            // set has its balance moved.
            if (accountID != Guid.Empty)
            {
                BankAccount.AddToBalance(accountID, amount);
            }
            if (categoryID != Guid.Empty)
            {
                BudgetCategory.AddToBalance(categoryID, amount);
            }
            return element;
        }

        protected static void AddAccount(string name, AccountTypeEnum type, bool hidden, decimal balance)
        {
            BankAccount account = new BankAccount();
            account.AccountName = name;
            account.AccountType = type;
            account.Balance = balance;
            account.SequenceNumber = BankAccount.GetNextSequenceNumber();
            account.Insert();
            // The hidden flag is written by its own update once the row exists.
            account.IsHidden = hidden;
            account.UpdateIsHidden();
        }

        protected static BudgetCategory AddCategory(string name, CategoryTypeEnum type, decimal balance, bool hidden)
        {
            BudgetCategory category = new BudgetCategory(name, type, BudgetCategory.GetNextSequenceNumber());
            category.Balance = balance;
            category.IsHidden = hidden;
            category.Insert();
            // Writing the type after the insert also sets ClearIfNegative from it, which the
            // negative-balance list relies on for Personal categories.
            category.UpdateCategoryType();
            return category;
        }

        protected static object Scalar(string sql)
        {
            // The command comes from DataManager, so the query runs against whichever file is
            // active at that moment.
            SqlCeCommand command = DataManager.GetCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }

        public void Dispose()
        {
            // The connection is closed first so that the file is no longer held open when it is
            // deleted.
            if (DataManager.ActiveConnection != null)
            {
                DataManager.ActiveConnection.Close();
            }
            // Clearing the connection string stops the next test from reaching a deleted file.
            DataManager.ClearConnectionString();
            // The pattern also catches backups, archives and the second file made by the
            // DataManager tests, all of which start with this test's name.
            foreach (string file in Directory.GetFiles(DataFolder, this.Name + "*.sdf", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }
    }
}
