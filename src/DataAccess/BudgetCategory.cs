/*
 * Maps rows of the BudgetCategory table in a SQL Server Compact database to objects and runs every
 * query and update against that table. Reads go through GetCategories,
 * GetCategoriesWithNegativeBalances or GetCategory; each builds a default instance and fills it
 * with ReadData. Most writes update a few columns of the row that matches a CategoryID, using the
 * current property values. Insert writes empty strings, zero amounts and a negative
 * AllocationLimit as NULL, and ReadData leaves the constructor defaults in place when it reads
 * NULL, so those values survive a round trip. Static routines run the weekly allocation, rebuild
 * balances from transaction elements and write balance-forward transactions.
 * GetCalculatedWeeklyAllocation works out a weekly amount from fixed amounts or from past
 * spending.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using TeltaTec.BusinessRules;
using System.Data.SqlServerCe;

#endregion

namespace TeltaTec.DataAccess
{
    /// <summary>
    /// Description of BudgetCategory.
    /// </summary>
    public class BudgetCategory
    {

        #region Default ( Empty ) Class Constructor

        /// <summary>
        /// BudgetCategory default constructor
        /// </summary>
        public BudgetCategory()
        {
            // Each new instance gets a fresh GUID. ReadData overwrites it with the stored
            // CategoryID. GetCategory returns an instance that still has this unsaved GUID when no
            // row matches.
            CategoryID = Guid.NewGuid();
            this.Balance = 0.0m;
            this.CategoryName = string.Empty;
            this.Abbreviation = string.Empty;
            this.Allocation = 0.0m;
            this.FixedAmount = 0.0m;
            // A TimesPerYear of 0 makes the fixed-path weekly allocation 0, and Insert stores it
            // as NULL.
            this.TimesPerYear = 0;
            // A negative AllocationLimit means no cap. GetCalculatedWeeklyAllocation caps only
            // when the limit is zero or more, and Insert and UpdateAllocation store a negative
            // limit as NULL, which ReadData leaves at this -1.
            this.AllocationLimit = -1.0m;
            // This -1 stays as the sequence number if InsertNewCategory finds no existing row
            // below 9999 to count from.
            this.SequenceNumber = -1;
            this.CategoryType = CategoryTypeEnum.Unknown;
            this.IsHidden = false;
            // Strings start empty rather than null because UpdateAbbreviation, UpdateComment and
            // Insert read Length on them, and Length would throw on null.
            this.Comment = string.Empty;
            // New categories clear negative balances by default. UpdateCategoryType later stores
            // this flag as false only for Personal categories.
            this.ClearIfNegative = true;
            // EstimatedWeeklyAmount feeds only the Variable path of GetCalculatedWeeklyAllocation.
            this.EstimatedWeeklyAmount = 0.0m;
            this.CalculatedAllocation = 0.0m;
            this.OldBalance = 0.0m;
        }

        #endregion

        #region Constructor -- fills in only the fields that are initialized in the initial data for the Fixed Category

        /// <summary>
        /// constructor
        /// </summary>
        public BudgetCategory ( string name, CategoryTypeEnum type, Int16 sequenceNumber )
        {
            // GetSampleCategories uses this constructor. Apart from name, type and sequence
            // number, every field takes the same default as in the parameterless constructor.
            CategoryID = Guid.NewGuid ();
            this.Balance = 0.0m;
            this.CategoryName = name;
            this.Abbreviation = string.Empty;
            this.Allocation = 0.0m;
            this.FixedAmount = 0.0m;
            this.TimesPerYear = 0;
            this.AllocationLimit = -1.0m;
            this.SequenceNumber = sequenceNumber;
            this.CategoryType = type;
            this.IsHidden = false;
            this.Comment = string.Empty;
            this.ClearIfNegative = true;
            this.EstimatedWeeklyAmount = 0.0m;
            this.CalculatedAllocation = 0.0m;
            this.OldBalance = 0.0m;
        }

        #endregion

        #region public Properties

        /// <summary>A GUID representing this category.</summary>
        public Guid CategoryID
        { get; set; }

        /// <summary>The current balance of the category.</summary>
        public decimal Balance
        { get; set; }

        /// <summary>A meaningful name for the category.</summary>
        public string CategoryName
        { get; set; }

        /// <summary>A 2-5 char abbreviation used in some data viewers.</summary>
        public string Abbreviation
        { get; set; }

        /// <summary>The amount to be added to the category each week when allocations are done.</summary>
        public decimal Allocation
        { get; set; }

        /// <summary>The amount that is to be allocated for a Fixed-amount category.</summary>
        public decimal FixedAmount
        { get; set; }

        /// <summary>The number of times per year that a Fixed amount is to be allocated.</summary>
        public Int16 TimesPerYear
        { get; set; }

        /// <summary>Maximum amount of Allocation, useful for Variable categories.</summary>
        public decimal AllocationLimit
        { get; set; }

        /// <summary>A number used to control the sequence in which rows are presented to the user.</summary>
        public Int16 SequenceNumber
        { get; set; }

        /// <summary>Indicator of the type of allocation to be done for a given category.</summary>
        public CategoryTypeEnum CategoryType
        { get; set; }

        /// <summary>True if the category should not be displayed in data viewers; false otherwise.</summary>
        public bool IsHidden
        { get; set; }

        /// <summary>An optional free-form comment related to the category.</summary>
        public string Comment
        { get; set; }

        /// <summary>Used to automatically clear a balance that goes below zero.</summary>
        public bool ClearIfNegative
        { get; set; }

        /// <summary>Optional, gives the user a way to estimate what the allocation amount should be. Used as a "sanity check" only.</summary>
        public decimal EstimatedWeeklyAmount
        { get; set; }

        /// <summary>The calculated allocation amount for a category.</summary>
        public decimal CalculatedAllocation
        { get; set; }

        /// <summary>The balance of the category as of the last update.</summary>
        public decimal OldBalance
        { get; set; }

        #endregion

        #region public Methods

        /// <summary>
        /// Updates the CategoryName property.
        /// </summary>
        public void UpdateCategoryName ()
        {
            // Each UpdateX method writes one property of this instance to the row whose CategoryID
            // matches. If no row matches, ExecuteNonQuery changes nothing and raises no error.
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET CategoryName = @CategoryName " +
                                                       "WHERE CategoryID = @CategoryID";

            // The GUID parameter is declared with size 16, the byte length of a Guid.
            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            cmd.Parameters.Add ( "@CategoryName", System.Data.SqlDbType.NVarChar ).Value = CategoryName;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the Abbreviation property.
        /// </summary>
        public void UpdateAbbreviation ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET Abbreviation = @Abbreviation " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // An empty Abbreviation is stored as NULL, and ReadData maps NULL back to the empty
            // default, so the value round-trips. Abbreviation must not be null, because Length
            // would throw.
            if ( Abbreviation.Length == 0 )
            {
                cmd.Parameters.Add ( "@Abbreviation", System.Data.SqlDbType.NVarChar ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@Abbreviation", System.Data.SqlDbType.NVarChar ).Value = Abbreviation;
            }
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the IsHidden property.
        /// </summary>
        public void UpdateIsHidden ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET IsHidden = @IsHidden " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // The bool is stored as a bit of 0 or 1, and the queries below compare it as IsHidden
            // = 0.
            cmd.Parameters.Add ( "@IsHidden", System.Data.SqlDbType.Bit ).Value = IsHidden;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the Comment property.
        /// </summary>
        public void UpdateComment ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET Comment = @Comment " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // An empty Comment becomes NULL, which ReadData turns back into the empty default. A
            // null Comment would throw on Length.
            if ( Comment.Length == 0 )
            {
                cmd.Parameters.Add ( "@Comment", System.Data.SqlDbType.NVarChar ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@Comment", System.Data.SqlDbType.NVarChar ).Value = Comment;
            }
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the FixedAmount property.
        /// </summary>
        public void UpdateFixedAmount ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET FixedAmount = @FixedAmount " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // Unlike Insert, this writes a zero FixedAmount as 0, not NULL. ReadData reads both
            // back as 0.
            cmd.Parameters.Add ( "@FixedAmount", System.Data.SqlDbType.Money ).Value = FixedAmount;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Clears the FixedAmount property.
        /// </summary>
        public void ClearFixedAmount ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET FixedAmount = @FixedAmount " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // This writes NULL regardless of the FixedAmount property, which keeps its in-memory
            // value. A later ReadData on a fresh instance returns 0 for it.
            cmd.Parameters.Add ( "@FixedAmount", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the EstimatedWeeklyAmount property.
        /// </summary>
        public void UpdateEstimatedWeeklyAmount ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET EstimatedWeeklyAmount = @EstimatedWeeklyAmount " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // This writes the same column as UpdateVariableAllocationData.
            cmd.Parameters.Add ( "@EstimatedWeeklyAmount", System.Data.SqlDbType.Money ).Value = EstimatedWeeklyAmount;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the TimesPerYear property.
        /// </summary>
        public void UpdateTimesPerYear ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET TimesPerYear = @TimesPerYear " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // A zero TimesPerYear is written as 0 here, whereas Insert would store NULL. Both read
            // back as 0.
            cmd.Parameters.Add ( "@TimesPerYear", System.Data.SqlDbType.SmallInt ).Value = TimesPerYear;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Clears the TimesPerYear property.
        /// </summary>
        public void ClearTimesPerYear ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET TimesPerYear = @TimesPerYear " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // A NULL TimesPerYear reads back as 0, which makes GetCalculatedWeeklyAllocation
            // return a zero weekly amount for a non-Variable category.
            cmd.Parameters.Add ( "@TimesPerYear", System.Data.SqlDbType.SmallInt ).Value = System.DBNull.Value;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the CategoryType property.
        /// </summary>
        public void UpdateCategoryType ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // Changing the type also rewrites ClearIfNegative. Switching a category to or from
            // Personal therefore changes whether GetCategoriesWithNegativeBalances can return it.
            cmd.CommandText = "UPDATE BudgetCategory SET CategoryType = @CategoryType, ClearIfNegative = @ClearIfNegative " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // The enum is stored as its Int16 value, and ReadData casts the smallint back the same
            // way.
            cmd.Parameters.Add ( "@CategoryType", System.Data.SqlDbType.SmallInt ).Value = (Int16)CategoryType;
            // ClearIfNegative comes from the type, not from the property: Personal gives false and
            // any other type gives true. The in-memory ClearIfNegative property is not updated to
            // match.
            cmd.Parameters.Add ( "@ClearIfNegative", System.Data.SqlDbType.Bit ).Value = ( CategoryType != CategoryTypeEnum.Personal ); // TRUE if NOT personal
            cmd.ExecuteNonQuery ();
        }


        /// <summary>
        /// Updates the Balance property.
        /// </summary>
        public void UpdateBalance ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET Balance = @Balance " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // This writes the absolute Balance held in memory and replaces whatever the row holds.
            // AddToBalance is the form that adjusts the stored value instead.
            cmd.Parameters.Add ( "@Balance", System.Data.SqlDbType.Money ).Value = Balance;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Method to populate a collection of BudgetCategory objects
        /// </summary>
        /// <param name="showHidden"></param>
        /// <returns>A new List.</returns>
        public static List<BudgetCategory> GetCategories ( bool showHidden )
        {
            // When no rows match, the method returns an empty list, not null.
            List<BudgetCategory> list = new List<BudgetCategory> ();
            SqlCeCommand cmd = DataManager.GetCommand ();

            // When showHidden is true, every row is returned; when it is false, hidden categories
            // are filtered out. Both queries order by SequenceNumber, so the list follows the
            // display sequence.
            if ( showHidden )
            {
                cmd.CommandText = "SELECT * FROM BudgetCategory ORDER BY SequenceNumber";
            }
            else
            {
                cmd.CommandText = "SELECT * FROM BudgetCategory WHERE IsHidden = 0 ORDER BY SequenceNumber";
            }

            SqlCeDataReader dr = cmd.ExecuteReader ();

            while ( dr.Read () )
            {
                // Each row gets a new default instance, so a NULL column falls back to the
                // constructor default rather than a value left over from an earlier row.
                BudgetCategory tmp = new BudgetCategory ();
                tmp.ReadData ( dr );
                list.Add ( tmp );
            }
            // Every row is copied into its own object before the reader is closed, so the returned
            // list does not depend on the reader.
            dr.Close ();

            return list;
        }

        /// <summary>
        /// Method to populate a collection of BudgetCategory objects with negative balances
        /// </summary>
        /// <returns>A new List</returns>
        public static List<BudgetCategory> GetCategoriesWithNegativeBalances ()
        {
            List<BudgetCategory> list = new List<BudgetCategory> ();
            SqlCeCommand cmd = DataManager.GetCommand ();

            // Only visible categories with a balance below zero and ClearIfNegative set are
            // returned. Through UpdateCategoryType, that flag is set for every type except
            // Personal.
            cmd.CommandText = "SELECT * FROM BudgetCategory WHERE IsHidden = 0 AND Balance < 0 AND ClearIfNegative = 1 ORDER BY SequenceNumber";

            SqlCeDataReader dr = cmd.ExecuteReader ();

            while ( dr.Read () )
            {
                BudgetCategory tmp = new BudgetCategory ();
                tmp.ReadData ( dr );
                list.Add ( tmp );
            }
            dr.Close ();

            return list;
        }

        /// <summary>
        /// Retrieves a BudgetCategory based on its GUID
        /// </summary>
        public static BudgetCategory GetCategory ( Guid categoryID )
        {
            // If no row matches, this default instance is returned unchanged. The caller then gets
            // an object with an empty CategoryName and a new, unsaved GUID rather than null.
            BudgetCategory tmp = new BudgetCategory ();

            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "SELECT * FROM BudgetCategory WHERE CategoryID = @CategoryID";
            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = categoryID;

            SqlCeDataReader dr = cmd.ExecuteReader ();

            // Only the first row read is used; any further rows are ignored.
            if ( dr.Read () )
            {
                tmp.ReadData ( dr );
            }
            dr.Close ();

            return tmp;
        }

        /// <summary>
        /// Returns a string to represent the property values for this object.
        /// </summary>
        public override string ToString ()
        {
            // Returns only the name, so anything that shows the object as text shows the category
            // name.
            return CategoryName;
        }

        /// <summary>
        /// Populates the properties of this object from the datareader object.
        /// </summary>
        /// <param name="rdr"></param>
        public void ReadData ( SqlCeDataReader rdr )
        {
            // Ordinals are looked up by name, so the column order that SELECT * returns does not
            // matter. A missing column throws here, before any property changes.
            int CategoryIDOrdinal = rdr.GetOrdinal ( "CategoryID" );
            int BalanceOrdinal = rdr.GetOrdinal ( "Balance" );
            int CategoryNameOrdinal = rdr.GetOrdinal ( "CategoryName" );
            int AbbreviationOrdinal = rdr.GetOrdinal ( "Abbreviation" );
            int AllocationOrdinal = rdr.GetOrdinal ( "Allocation" );
            int FixedAmountOrdinal = rdr.GetOrdinal ( "FixedAmount" );
            int TimesPerYearOrdinal = rdr.GetOrdinal ( "TimesPerYear" );
            int AllocationLimitOrdinal = rdr.GetOrdinal ( "AllocationLimit" );
            int SequenceNumberOrdinal = rdr.GetOrdinal ( "SequenceNumber" );
            int CategoryTypeOrdinal = rdr.GetOrdinal ( "CategoryType" );
            int IsHiddenOrdinal = rdr.GetOrdinal ( "IsHidden" );
            int CommentOrdinal = rdr.GetOrdinal ( "Comment" );
            int ClearIfNegativeOrdinal = rdr.GetOrdinal ( "ClearIfNegative" );
            int EstimatedWeeklyAmountOrdinal = rdr.GetOrdinal ( "EstimatedWeeklyAmount" );
            int CalculatedAllocationOrdinal = rdr.GetOrdinal ( "CalculatedAllocation" );

            // CategoryID, Balance, CategoryName, SequenceNumber, CategoryType, IsHidden and
            // ClearIfNegative are read without a NULL check, so a NULL in any of them throws
            // partway through filling the object.
            this.CategoryID = rdr.GetGuid ( CategoryIDOrdinal );
            this.Balance = rdr.GetDecimal ( BalanceOrdinal );
            this.CategoryName = rdr.GetString ( CategoryNameOrdinal );
            // Nullable columns are assigned only when they are not NULL. Otherwise the property
            // keeps its current value, which is the constructor default when the method is called
            // on a fresh instance, as the query methods do.
            if ( !rdr.IsDBNull ( AbbreviationOrdinal ) )
            {
                this.Abbreviation = rdr.GetString ( AbbreviationOrdinal );
            }
            if ( !rdr.IsDBNull ( AllocationOrdinal ) )
            {
                this.Allocation = rdr.GetDecimal ( AllocationOrdinal );
            }
            if ( !rdr.IsDBNull ( FixedAmountOrdinal ) )
            {
                this.FixedAmount = rdr.GetDecimal ( FixedAmountOrdinal );
            }
            if ( !rdr.IsDBNull ( TimesPerYearOrdinal ) )
            {
                this.TimesPerYear = rdr.GetInt16 ( TimesPerYearOrdinal );
            }
            if ( !rdr.IsDBNull ( AllocationLimitOrdinal ) )
            {
                // A NULL AllocationLimit leaves the -1 default in place, the in-memory form of no
                // limit.
                this.AllocationLimit = rdr.GetDecimal ( AllocationLimitOrdinal );
            }
            this.SequenceNumber = rdr.GetInt16 ( SequenceNumberOrdinal );
            // The stored smallint is cast straight to the enum. A number not defined in
            // CategoryTypeEnum still yields an enum value without an error.
            this.CategoryType = (CategoryTypeEnum)rdr.GetInt16 ( CategoryTypeOrdinal );
            this.IsHidden = rdr.GetBoolean ( IsHiddenOrdinal );
            if ( !rdr.IsDBNull ( CommentOrdinal ) )
            {
                this.Comment = rdr.GetString ( CommentOrdinal );
            }
            this.ClearIfNegative = rdr.GetBoolean ( ClearIfNegativeOrdinal );
            if ( !rdr.IsDBNull ( EstimatedWeeklyAmountOrdinal ) )
            {
                this.EstimatedWeeklyAmount = rdr.GetDecimal ( EstimatedWeeklyAmountOrdinal );
            }
            if ( !rdr.IsDBNull ( CalculatedAllocationOrdinal ) )
            {
                this.CalculatedAllocation = rdr.GetDecimal ( CalculatedAllocationOrdinal );
            }
        }

        /// <summary>Add money to a category's balance.</summary>
        public static void AddToBalance ( Guid categoryID, decimal newValue )
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // The addition happens in SQL against the stored Balance, so no in-memory Balance is
            // read or updated. A negative amount subtracts: a stored 20.00 with newValue -5.00
            // becomes 15.00.
            cmd.CommandText = "UPDATE BudgetCategory SET Balance = Balance + @Balance " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = categoryID;
            cmd.Parameters.Add ( "@Balance", System.Data.SqlDbType.Money ).Value = newValue;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the weekly allocation amount for a category.
        /// </summary>
        public static void UpdateAllocation ( Guid categoryID, decimal newAllocation, decimal allocationLimit, decimal calcAllocation )
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // The allocation, its limit and the uncapped calculated value are changed together in
            // one statement.
            cmd.CommandText = "UPDATE BudgetCategory SET Allocation = @Allocation, AllocationLimit = @AllocationLimit, CalculatedAllocation = @CalculatedAllocation " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = categoryID;
            cmd.Parameters.Add ( "@Allocation", System.Data.SqlDbType.Money ).Value = newAllocation;
            cmd.Parameters.Add ( "@CalculatedAllocation", System.Data.SqlDbType.Money ).Value = calcAllocation;
            // A negative limit, such as the -1 default, is stored as NULL, meaning no limit. Zero
            // is kept as a real limit of 0.
            if ( allocationLimit < 0 )
            {
                cmd.Parameters.Add ( "@AllocationLimit", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@AllocationLimit", System.Data.SqlDbType.Money ).Value = allocationLimit;
            }
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the SequenceNumber property.
        /// </summary>
        /// <param name="newValue"></param>
        public void UpdateSequenceNumber ( Int16 newValue )
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET SequenceNumber = @SequenceNumber " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // This writes the newValue argument. The SequenceNumber property of this instance is
            // left as it was.
            cmd.Parameters.Add ( "@SequenceNumber", System.Data.SqlDbType.SmallInt ).Value = newValue;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the Fixed allocation data.
        /// </summary>
        public void UpdateFixedAllocationData ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET FixedAmount = @FixedAmount, TimesPerYear = @TimesPerYear " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // FixedAmount and TimesPerYear are written together because
            // GetCalculatedWeeklyAllocation multiplies the two on the fixed path. Zeros are stored
            // as 0 here, not as NULL as in Insert.
            cmd.Parameters.Add ( "@FixedAmount", System.Data.SqlDbType.Money ).Value = FixedAmount;
            cmd.Parameters.Add ( "@TimesPerYear", System.Data.SqlDbType.SmallInt ).Value = TimesPerYear;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Updates the VariableAmount property.
        /// </summary>
        public void UpdateVariableAllocationData ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "UPDATE BudgetCategory SET EstimatedWeeklyAmount = @EstimatedWeeklyAmount " +
                                                       "WHERE CategoryID = @CategoryID";

            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = CategoryID;
            // This writes the same EstimatedWeeklyAmount column as UpdateEstimatedWeeklyAmount.
            cmd.Parameters.Add ( "@EstimatedWeeklyAmount", System.Data.SqlDbType.Money ).Value = EstimatedWeeklyAmount;
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Routine to add weekly allocations to all categories.
        /// </summary>
        public static void DoWeeklyAllocation ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // Add each category's weekly allocation
            cmd.CommandText = "UPDATE BudgetCategory SET Balance = Balance + Allocation WHERE IsHidden = 0";
            // The addition runs entirely in the database for every visible row, using each row's
            // stored Allocation, and hidden categories are skipped. Each call adds another week,
            // so calling it twice adds twice the allocation.
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Retrieves the calculated weekly allocation amount for this category.
        /// </summary>
        public decimal GetCalculatedWeeklyAllocation ( DateTime fromDate, DateTime updateDate )
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // A null name returns 0 before any property changes. Both constructors and ReadData
            // give a non-null name, so this only happens if CategoryName was later set to null.
            if ( this.CategoryName == null )
            {
                return 0.0m;
            }

            // Every type other than Variable, including Personal and Unknown, takes this fixed
            // path.
            if ( this.CategoryType != CategoryTypeEnum.Variable )
            {
                // The annual total is spread over 52 weeks. For example, FixedAmount 1200 with
                // TimesPerYear 12 gives 14400 / 52, about 276.92 per week; TimesPerYear 0 gives 0.
                this.Allocation = ( this.FixedAmount * (decimal)TimesPerYear ) / 52.0m;
                // On the fixed path CalculatedAllocation equals Allocation, because
                // AllocationLimit is not applied.
                this.CalculatedAllocation = this.Allocation;
                return this.Allocation;
            }

            // Get the last year's estimated allocation
            decimal lastYearsEstimate = 0.00m;
            // The estimate covers the part of a 364-day year that the span from fromDate to
            // updateDate has not reached, counted in whole weeks. For example, 100 days leaves 264
            // days, which integer division turns into 37 weeks; with EstimatedWeeklyAmount 50 the
            // estimate is 1850.
            TimeSpan ts = updateDate - fromDate;
            // At 364 days or more the estimate stays 0, and only actual spending counts.
            if ( ts.Days < 364 )
            {
                int daysLeft = 364 - ts.Days;
                int weeks = daysLeft/7;
                lastYearsEstimate = ( weeks * this.EstimatedWeeklyAmount );
            }

            // one year before the first day included in this update, which is three days ago
            int year = updateDate.Year - 1;
            int month = updateDate.Month;
            int day = 0;
            // When the day three days back falls before the 1st, it borrows from the previous
            // month. For example, updateDate on the 2nd of March gives day -1 and month 2. The day
            // then becomes 28 if the year before updateDate's year is divisible by 4, and 27
            // otherwise.
            day = updateDate.Day - 3;
            if ( day < 1 )
            {
                month--;
                // January rolls back to December of one more year back. The 1st of January gives
                // day -2, which becomes December 29 two years before updateDate's year.
                if ( month == 0 )
                {
                    month = 12;
                    year--;
                }
                switch ( month )
                {
                    // The negative day is added to the length of the month now held in month. For
                    // example, day -2 in a 31-day month gives 29.
                    case 1: // jan
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 12:
                        day = 31 + day; // 31 day month
                        break;
                    case 4: // april
                    case 6:
                    case 9:
                    case 11:
                        day = 30 + day;
                        break;
                    case 2: // feb
                        // February counts 29 days when year is divisible by 4 and 28 otherwise.
                        if ( year % 4 == 0 )
                        {
                            day = 29 + day;
                        }
                        else
                        {
                            day = 28 + day;
                        }
                        break;
                }
            }
            // The query below compares yearAgo against LastUpdate to decide which already-updated
            // transactions still count.
            DateTime yearAgo = new DateTime ( year, month, day );

            // Get the actual number of variable amounts used
            decimal variable = 0.00m;

            // The parameters are cleared so that only the ones added below are bound to this
            // command.
            cmd.Parameters.Clear ();
            // The query sums this category's element amounts for transactions that are either not
            // yet included in an update or were last updated after yearAgo. It is limited to
            // transaction types 0, 1 and 4.
            cmd.CommandText = "SELECT SUM(TransactionElement.Amount) \r\n" +
                            "                                FROM FinancialTransaction INNER JOIN\r\n" +
                            "                                     TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN\r\n" +
                            "                                     BudgetCategory ON TransactionElement.CategoryID = BudgetCategory.CategoryID\r\n" +
                            "                                WHERE TransactionElement.CategoryID = @CategoryID AND (FinancialTransaction.IncludedInUpdate = 0 OR FinancialTransaction.LastUpdate > @YearAgo) AND (FinancialTransaction.TransactionType = 0 OR FinancialTransaction.TransactionType = 1 OR FinancialTransaction.TransactionType = 4)";
            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = this.CategoryID;
            cmd.Parameters.Add ( "@StartDate", System.Data.SqlDbType.DateTime ).Value = fromDate;
            cmd.Parameters.Add ( "@YearAgo", System.Data.SqlDbType.DateTime ).Value = yearAgo;

            Object result = cmd.ExecuteScalar ();
            // SUM over no rows gives NULL, so variable stays 0 when the category has no matching
            // elements.
            if ( result != null && result != System.DBNull.Value )
            {
                // The sum is negated, so a net negative total of amounts becomes a positive
                // spending figure. A net positive total becomes negative and lowers the
                // allocation. The unboxing assumes the scalar is a decimal.
                variable = -(decimal)result;
            }

            // User average of last year and YTD 
            this.CalculatedAllocation = ( lastYearsEstimate + variable ) / 52.0m;
            // For example, an estimate of 1850 plus actual spending of 750 gives 2600 / 52 = 50.
            // CalculatedAllocation keeps this uncapped figure, while Allocation may be capped
            // below.
            this.Allocation = this.CalculatedAllocation;
            // The cap applies only when AllocationLimit is zero or more. With a limit of 40, the
            // 50 above becomes an Allocation of 40 while CalculatedAllocation stays 50. Only
            // in-memory properties change here; storing them needs a separate call such as
            // UpdateAllocation.
            if ( this.AllocationLimit >= 0 && this.Allocation > this.AllocationLimit )
            {
                this.Allocation = this.AllocationLimit;
            }

            return this.Allocation;
        }

        /// <summary>
        /// Adds a new BudgetCategory to the database.
        /// </summary>
        public void InsertNewCategory ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // Get the max SequenceNumber
            cmd.CommandText = "SELECT MAX(SequenceNumber) FROM BudgetCategory WHERE SequenceNumber < 9999";
            // MAX ignores rows at 9999 or above, so those sit outside the normal numbering. If the
            // highest number below 9999 is 33, the new category gets 34.
            Object result = cmd.ExecuteScalar ();
            // With no such rows, SequenceNumber keeps its current value, which is -1 on a default
            // instance.
            if ( result != null && result != System.DBNull.Value )
            {
                // The scalar is unboxed as Int16, so the column must come back as a smallint.
                // Because the maximum is below 9999, adding one cannot overflow.
                this.SequenceNumber = (Int16)( 1 + (Int16)result );
            }
            // Any name set before the call is replaced with the localized name for a new category.
            this.CategoryName = StringManager.GetString ( "txtNewCategory" );
            // Insert writes the whole row, including the sequence number and name just set.
            this.Insert ();
        }

        /// <summary>
        /// Get the next sequence number.
        /// </summary>
        public static Int16 GetNextSequenceNumber ()
        {
            // The method returns 0 when the table has no rows below 9999.
            Int16 sequenceNumber = 0;

            SqlCeCommand cmd = DataManager.GetCommand ();

            cmd.CommandText = "SELECT MAX(SequenceNumber) FROM BudgetCategory WHERE SequenceNumber < 9999";
            Object result = cmd.ExecuteScalar ();
            if ( result != null && result != System.DBNull.Value )
            {
                sequenceNumber = (Int16)( 1 + (Int16)result );
            }
            return sequenceNumber;
        }

        /// <summary>
        /// Method to insert a new BudgetCategory record
        /// </summary>
        public void Insert ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // Every stored property except CalculatedAllocation is written in one statement. Zero
            // and empty values below go in as NULL, so ReadData restores the same defaults.
            cmd.CommandText = "INSERT INTO BudgetCategory (CategoryID, Balance, CategoryName, Abbreviation, Allocation, FixedAmount, TimesPerYear, AllocationLimit, SequenceNumber, CategoryType, IsHidden, Comment, ClearIfNegative, EstimatedWeeklyAmount)\r\n" +
                                        "                                        VALUES (@CategoryID, @Balance, @CategoryName, @Abbreviation, @Allocation, @FixedAmount, @TimesPerYear, @AllocationLimit, @SequenceNumber, @CategoryType, @IsHidden, @Comment, @ClearIfNegative, @EstimatedWeeklyAmount)";

            // Every Update method and Delete match on CategoryID, so it has to hold its final
            // value before Insert runs. Changing it afterwards would make those calls miss the
            // row.
            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier ).Value = CategoryID;
            cmd.Parameters.Add ( "@Balance", System.Data.SqlDbType.Money ).Value = Balance;
            cmd.Parameters.Add ( "@CategoryName", System.Data.SqlDbType.NVarChar ).Value = CategoryName;
            if ( Abbreviation.Length == 0 )
            {
                cmd.Parameters.Add ( "@Abbreviation", System.Data.SqlDbType.NVarChar ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@Abbreviation", System.Data.SqlDbType.NVarChar ).Value = Abbreviation;
            }
            // A zero Allocation, FixedAmount, TimesPerYear or EstimatedWeeklyAmount is stored as
            // NULL, and ReadData reads NULL back as the constructor's zero.
            if ( Allocation == 0 )
            {
                cmd.Parameters.Add ( "@Allocation", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@Allocation", System.Data.SqlDbType.Money ).Value = Allocation;
            }
            if ( FixedAmount == 0 )
            {
                cmd.Parameters.Add ( "@FixedAmount", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@FixedAmount", System.Data.SqlDbType.Money ).Value = FixedAmount;
            }
            if ( TimesPerYear == 0 )
            {
                cmd.Parameters.Add ( "@TimesPerYear", System.Data.SqlDbType.SmallInt ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@TimesPerYear", System.Data.SqlDbType.SmallInt ).Value = TimesPerYear;
            }
            // A negative limit becomes NULL, matching UpdateAllocation, and ReadData turns it back
            // into -1.
            if ( AllocationLimit < 0 )
            {
                cmd.Parameters.Add ( "@AllocationLimit", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@AllocationLimit", System.Data.SqlDbType.Money ).Value = AllocationLimit;
            }
            // SequenceNumber is written as it is, including -1 if it was never assigned.
            cmd.Parameters.Add ( "@SequenceNumber", System.Data.SqlDbType.SmallInt ).Value = SequenceNumber;
            cmd.Parameters.Add ( "@CategoryType", System.Data.SqlDbType.SmallInt ).Value = (Int16)CategoryType;
            cmd.Parameters.Add ( "@IsHidden", System.Data.SqlDbType.Bit ).Value = IsHidden;
            // An empty Comment becomes NULL; a null Comment would throw on Length.
            if ( Comment.Length == 0 )
            {
                cmd.Parameters.Add ( "@Comment", System.Data.SqlDbType.NVarChar ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@Comment", System.Data.SqlDbType.NVarChar ).Value = Comment;
            }
            cmd.Parameters.Add ( "@ClearIfNegative", System.Data.SqlDbType.Bit ).Value = ClearIfNegative;
            if ( EstimatedWeeklyAmount == 0 )
            {
                cmd.Parameters.Add ( "@EstimatedWeeklyAmount", System.Data.SqlDbType.Money ).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add ( "@EstimatedWeeklyAmount", System.Data.SqlDbType.Money ).Value = EstimatedWeeklyAmount;
            }

            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Deletes a category from the database.
        /// </summary>
        public void Delete ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();

            // The parameters are cleared so that only @CategoryID is bound.
            cmd.Parameters.Clear ();
            cmd.CommandText = "DELETE FROM BudgetCategory WHERE CategoryID = @CategoryID";
            cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier ).Value = CategoryID;
            // If no row matches, nothing is deleted and no error is raised.
            cmd.ExecuteNonQuery ();
        }

        /// <summary>
        /// Create a file that begins with the elements beginning in the year specified.
        /// The Balance Forward transaction for each category will contain the sum of 
        /// all transactions from inception up to January 1 of the archive year.
        /// </summary>
        /// <param name="archiveYear"></param>
        public static void TruncateFile ( short archiveYear )
        {
            // The first year included in the new file
            DateTime cutoffDate = new DateTime ( archiveYear + 1, 1, 1 );

            SqlCeCommand cmd = DataManager.GetCommand ();
            // Hidden categories are included, so every category gets a balance-forward entry.
            List<BudgetCategory> categories = BudgetCategory.GetCategories ( true );

            foreach ( BudgetCategory category in categories )
            {
                // A category with no transactions before the cutoff gets a balance-forward element
                // of 0.
                decimal theBalance = 0.0m;
                // The same command is reused for every category, so the parameters are cleared on
                // each pass to avoid binding @CategoryID twice.
                cmd.Parameters.Clear ();
                // The query sums all element amounts dated before January 1 of the year after
                // archiveYear. Archive year Y therefore covers amounts dated in Y or earlier.
                cmd.CommandText = "SELECT SUM(TransactionElement.Amount) \r\n" +
                                "                                FROM FinancialTransaction INNER JOIN\r\n" +
                                "                                     TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN\r\n" +
                                "                                     BudgetCategory ON TransactionElement.CategoryID = BudgetCategory.CategoryID\r\n" +
                                "                                WHERE TransactionElement.CategoryID = @CategoryID AND (FinancialTransaction.TransactionDate < @CutoffDate)";
                cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = category.CategoryID;
                cmd.Parameters.Add ( "@CutoffDate", System.Data.SqlDbType.DateTime ).Value = cutoffDate;
                Object result = cmd.ExecuteScalar ();
                if ( result != null && result != System.DBNull.Value )
                {
                    theBalance = ( decimal )result;
                }

                // Insert a new transaction with a single Balance Forward element
                FinancialTransaction bf = new FinancialTransaction ();
                // The header gets a localized description and the System type, and is dated
                // exactly on the cutoff, the first day after the summed range.
                bf.Description = StringManager.GetString ( "txtBalanceForward" );
                bf.TransactionType = TransactionTypeEnum.System;
                bf.TransactionDate = cutoffDate;
                // The header is inserted before its element, which refers to it through its
                // TransactionID.
                bf.InsertIntoDatabase ();
                TransactionElement te = new TransactionElement ();
                te.TransactionID = bf.TransactionID;
                te.CategoryID = category.CategoryID;
                // The element carries the full summed amount as a single line, with sequence
                // number 0.
                te.Amount = theBalance;
                te.SequenceNumber = 0;
                te.InsertIntoDatabase ();
            }
        }

        /// <summary>
        /// Method to fix incorrect balances.
        /// </summary>
        public static void FixBalances ()
        {
            SqlCeCommand cmd = DataManager.GetCommand ();
            // Every category is recomputed, hidden ones included.
            List<BudgetCategory> categories = BudgetCategory.GetCategories ( true );

            foreach ( BudgetCategory bc in categories )
            {
                decimal theBalance = 0.0m;

                cmd.Parameters.Clear ();
                // The query sums every element ever posted to the category, with no date or type
                // filter, and that total becomes the balance.
                cmd.CommandText = "SELECT SUM(TransactionElement.Amount) \r\n" +
                                "                                FROM FinancialTransaction INNER JOIN\r\n" +
                                "                                     TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN\r\n" +
                                "                                     BudgetCategory ON TransactionElement.CategoryID = BudgetCategory.CategoryID\r\n" +
                                "                                WHERE TransactionElement.CategoryID = @CategoryID";
                cmd.Parameters.Add ( "@CategoryID", System.Data.SqlDbType.UniqueIdentifier, 16 ).Value = bc.CategoryID;
                Object result = cmd.ExecuteScalar ();
                // NULL from SUM over no rows leaves the balance at 0.
                if ( result != null && result != System.DBNull.Value )
                {
                    theBalance = ( decimal )result;
                }

                // Each category is written with UpdateBalance before the next sum is read. A
                // failure partway through therefore leaves the earlier categories already
                // rewritten.
                bc.Balance = theBalance;
                bc.UpdateBalance ();
            }
        }

        /// <summary>
        /// A list of sample categories.
        /// </summary>
        public static List<BudgetCategory> GetSampleCategories ()
        {
            // Builds 33 unsaved categories numbered 1 to 33 in list order. Their names come from
            // localized strings, and every other field keeps the constructor defaults.
            List<BudgetCategory> cats = new List<BudgetCategory> ();
            BudgetCategory cat;

            // Six entries are Fixed and the rest are Variable. A Fixed entry gets a zero weekly
            // allocation until FixedAmount and TimesPerYear are set.
            cat = new BudgetCategory ( StringManager.GetString ( "txtMortgageRent" ), CategoryTypeEnum.Fixed, 1 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtElectricity" ), CategoryTypeEnum.Variable, 2 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHeatingFuel" ), CategoryTypeEnum.Variable, 3 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtWater" ), CategoryTypeEnum.Variable, 4 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHealthInsurance" ), CategoryTypeEnum.Fixed, 5 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtLifeInsurance" ), CategoryTypeEnum.Fixed, 6 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtCableSatellite" ), CategoryTypeEnum.Fixed, 7 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtTelephone" ), CategoryTypeEnum.Variable, 8 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHomeInsurance" ), CategoryTypeEnum.Fixed, 9 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtAutoInsurance" ), CategoryTypeEnum.Fixed, 10 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtGroceries" ), CategoryTypeEnum.Variable, 11 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtDiningOut" ), CategoryTypeEnum.Variable, 12 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtGasoline" ), CategoryTypeEnum.Variable, 13 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHousehold" ), CategoryTypeEnum.Variable, 14 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHomeImprovement" ), CategoryTypeEnum.Variable, 15 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtPropertyMaintenance" ), CategoryTypeEnum.Variable, 16 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtAutoMaintenance" ), CategoryTypeEnum.Variable, 17 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtOtherMaintenance" ), CategoryTypeEnum.Variable, 18 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHomeFurnishings" ), CategoryTypeEnum.Variable, 19 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtFurniture" ), CategoryTypeEnum.Variable, 20 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtAppliances" ), CategoryTypeEnum.Variable, 21 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtClothing" ), CategoryTypeEnum.Variable, 22 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtMedical" ), CategoryTypeEnum.Variable, 23 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtGifts" ), CategoryTypeEnum.Variable, 24 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtCharity" ), CategoryTypeEnum.Variable, 25 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtPersonalCare" ), CategoryTypeEnum.Variable, 26 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtLaundry" ), CategoryTypeEnum.Variable, 27 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtHobbies" ), CategoryTypeEnum.Variable, 28 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtTransportation" ), CategoryTypeEnum.Variable, 29 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtEntertainment" ), CategoryTypeEnum.Variable, 30 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtEducation" ), CategoryTypeEnum.Variable, 31 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtVacationsTravel" ), CategoryTypeEnum.Variable, 32 );
            cats.Add ( cat );

            cat = new BudgetCategory ( StringManager.GetString ( "txtProfessional" ), CategoryTypeEnum.Variable, 33 );
            cats.Add ( cat );

            // Nothing is stored here; each item has to go through Insert to reach the database.
            return cats;
        }
        #endregion
    }
}
