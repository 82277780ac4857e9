/*
 * Maps rows of the FinancialTransaction table to objects and writes them back through commands
 * from DataManager.GetCommand, so every statement here joins any active transaction. Empty
 * strings, a zero tax amount and a MinValue last-update date are written as NULL, and reads turn
 * those NULLs back into the same defaults. The instance update methods each change one column,
 * matched by TransactionID. Static methods load one transaction, delete one along with its
 * elements, stamp pending rows, cut old years and list payees. The payee list is cached per open
 * data file.
 */
namespace TeltaTec.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;

    /// <summary>
    /// One transaction header. Its amounts are held in element rows, apart from an optional tax
    /// figure.
    /// </summary>
    public class FinancialTransaction
    {
        public Guid TransactionID { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public bool IncludedInUpdate { get; set; }
        public DateTime LastUpdate { get; set; }
        public TransactionTypeEnum TransactionType { get; set; }
        /// <summary>
        /// Zero means no tax. The insert and update methods store zero as NULL, and a NULL column
        /// reads back as zero.
        /// </summary>
        public decimal TaxAmount { get; set; }

        public FinancialTransaction()
        {
            this.TransactionID = Guid.NewGuid();
            this.TransactionDate = DateTime.Now;
            this.Description = string.Empty;
            this.Comment = string.Empty;
            this.IncludedInUpdate = false;
            this.LastUpdate = DateTime.MinValue;
            this.TransactionType = TransactionTypeEnum.Unknown;
            this.TaxAmount = 0.0M;
        }

        /// <summary>
        /// Reads one transaction by identifier. When no row matches, the freshly built default
        /// comes back with a new random TransactionID, so callers can detect a miss only by
        /// comparing that identifier with the one they asked for.
        /// </summary>
        public static FinancialTransaction GetTransaction(Guid transactionID)
        {
            FinancialTransaction ft = new FinancialTransaction();

            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "SELECT TransactionID, TransactionDate, Description, Comment, IncludedInUpdate, LastUpdate, TransactionType, TaxAmount FROM FinancialTransaction WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier, 16).Value = transactionID;
            SqlCeDataReader dr = cmd.ExecuteReader();

            // Work out the column ordinals to avoid processing this for
            // each row.
            int transactionIDIndex = dr.GetOrdinal("TransactionID");
            int transactionDateIndex = dr.GetOrdinal("TransactionDate");
            int descriptionIndex = dr.GetOrdinal("Description");
            int commentIndex = dr.GetOrdinal("Comment");
            int includedIndex = dr.GetOrdinal("IncludedInUpdate");
            int lastUpdateIndex = dr.GetOrdinal("LastUpdate");
            int transactionTypeIndex = dr.GetOrdinal("TransactionType");
            int taxAmountIndex = dr.GetOrdinal("TaxAmount");

            if (dr.Read())
            {
                ft.TransactionID = dr.GetGuid(transactionIDIndex);
                // Unlike the element lists, the full date and time stored in the column is kept
                // here.
                ft.TransactionDate = dr.GetDateTime(transactionDateIndex);
                ft.Description = dr.GetString(descriptionIndex);

                if (!(dr.IsDBNull(commentIndex)))
                {
                    ft.Comment = dr.GetString(commentIndex);
                }

                ft.IncludedInUpdate = dr.GetBoolean(includedIndex);

                if (!(dr.IsDBNull(lastUpdateIndex)))
                {
                    ft.LastUpdate = dr.GetDateTime(lastUpdateIndex);
                }

                // The type is read as a 16-bit integer, and a value the enum does not define is
                // kept as is.
                ft.TransactionType = (TransactionTypeEnum)dr.GetInt16(transactionTypeIndex);

                if (!(dr.IsDBNull(taxAmountIndex)))
                {
                    ft.TaxAmount = dr.GetDecimal(taxAmountIndex);
                }
            }

            dr.Close();

            return ft;
        }

        /// <summary>
        /// Inserts this object as a new row. A duplicate TransactionID fails at the database rather
        /// than being checked here.
        /// </summary>
        public void InsertIntoDatabase()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "INSERT INTO FinancialTransaction (TransactionID, TransactionDate, Description, Comment, IncludedInUpdate, LastUpdate, TransactionType, TaxAmount) VALUES (@TransactionID, @TransactionDate, @Description, @Comment, @IncludedInUpdate, @LastUpdate, @TransactionType, @TaxAmount)";

            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;
            cmd.Parameters.Add("@TransactionDate", SqlDbType.DateTime).Value = this.TransactionDate;
            cmd.Parameters.Add("@Description", SqlDbType.NVarChar).Value = this.Description;

            if (this.Comment.Length == 0)
            {
                cmd.Parameters.Add("@Comment", SqlDbType.NVarChar).Value = DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("@Comment", SqlDbType.NVarChar).Value = this.Comment;
            }

            // New transactions are never included in an update
            cmd.Parameters.Add("@IncludedInUpdate", SqlDbType.Bit).Value = false;

            // MinValue is the in-memory marker for no update, so it is stored as NULL rather than
            // as a real date.
            if (this.LastUpdate == DateTime.MinValue)
            {
                cmd.Parameters.Add("@LastUpdate", SqlDbType.DateTime).Value = DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("@LastUpdate", SqlDbType.DateTime).Value = this.LastUpdate;
            }

            cmd.Parameters.Add("@TransactionType", SqlDbType.SmallInt).Value = (Int16)this.TransactionType;

            if (this.TaxAmount == 0.0M)
            {
                cmd.Parameters.Add("@TaxAmount", SqlDbType.Money).Value = DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("@TaxAmount", SqlDbType.Money).Value = this.TaxAmount;
            }

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Marks every transaction not yet included as included and stamps all of them with
        /// newValue. Rows included earlier keep their older LastUpdate, so each row is stamped
        /// once.
        /// </summary>
        public static void UpdateAllocationDate(DateTime newValue)
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET IncludedInUpdate = 1, LastUpdate = @LastUpdate WHERE IncludedInUpdate = 0";
            cmd.Parameters.Add("@LastUpdate", SqlDbType.DateTime).Value = newValue;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the element rows first and the transaction row second, so no element is left
        /// pointing at a missing transaction. Both deletes join the same active transaction, if one
        /// exists.
        /// </summary>
        public static void DeleteTransaction(Guid transactionID)
        {
            SqlCeCommand cmd = DataManager.GetCommand();

            // Delete the elements associated with the transaction
            TransactionElement.DeleteElementsForTransaction(transactionID);

            // Get ready to delete the transaction record
            cmd.Parameters.Clear();
            cmd.CommandText = "DELETE FROM FinancialTransaction WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = transactionID;
            cmd.ExecuteNonQuery();
        }

        public void UpdateComment()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET Comment = @Comment WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;

            // An empty comment is stored as NULL, which matches InsertIntoDatabase and lets
            // GetTransaction read it back as an empty string.
            if (this.Comment.Length == 0)
            {
                cmd.Parameters.Add("@Comment", SqlDbType.NVarChar).Value = DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("@Comment", SqlDbType.NVarChar).Value = this.Comment;
            }

            cmd.ExecuteNonQuery();
        }

        public void UpdateDescription()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET Description = @Description WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;
            cmd.Parameters.Add("@Description", SqlDbType.NVarChar).Value = this.Description;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The value is stored with its time part. The element lists later strip that time when
        /// they display the rows.
        /// </summary>
        public void UpdateTransactionDate()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET TransactionDate = @TransactionDate WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;
            cmd.Parameters.Add("@TransactionDate", SqlDbType.DateTime).Value = this.TransactionDate;
            cmd.ExecuteNonQuery();
        }

        public void UpdateTransactionType()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET TransactionType = @TransactionType WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;
            cmd.Parameters.Add("@TransactionType", SqlDbType.SmallInt).Value = this.TransactionType;
            cmd.ExecuteNonQuery();
        }

        public void UpdateTaxAmount()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "UPDATE FinancialTransaction SET TaxAmount = @TaxAmount WHERE TransactionID = @TransactionID";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier).Value = this.TransactionID;
            // Setting TaxAmount to zero and calling this clears the column to NULL.
            if (this.TaxAmount == 0.0M)
            {
                cmd.Parameters.Add("@TaxAmount", SqlDbType.Money).Value = DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("@TaxAmount", SqlDbType.Money).Value = this.TaxAmount;
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns each distinct description except those on rebalancing entries, sorted by the
        /// database's string ordering. It always queries the database and bypasses the cache.
        /// </summary>
        public static List<string> GetPayeeList()
        {
            List<string> theList = new List<string>();
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "SELECT DISTINCT Description FROM FinancialTransaction WHERE TransactionType <> @SystemType ORDER BY Description";
            cmd.Parameters.Add("@SystemType", SqlDbType.SmallInt).Value = (Int16)TransactionTypeEnum.HiddenForRebalancing;
            SqlCeDataReader dr = cmd.ExecuteReader();

            // Column ordinals
            int descriptionIndex = dr.GetOrdinal("Description");

            while (dr.Read())
            {
                theList.Add(dr.GetString(descriptionIndex));
            }

            dr.Close();
            return theList;
        }

        /// <summary>
        /// Together these fields form the payee cache. The database name records which data file
        /// the list was loaded from.
        /// </summary>
        static List<string> _payeeList = new List<string>();
        static string _payeeListDatabase = string.Empty;

        /// <summary>
        /// The list is loaded on first use and cached for the open data file; an empty result, or
        /// another file switched to since, is queried again on access.
        /// </summary>
        public static List<string> PayeeList
        {
            get
            {
                // Comparing the name detects a switch to another data file between calls. An empty
                // list always triggers a new query, even when the file has no payees.
                if (_payeeList.Count == 0 || _payeeListDatabase != DataManager.GetDatabaseName())
                {
                    _payeeList = GetPayeeList();
                    _payeeListDatabase = DataManager.GetDatabaseName();
                }
                return _payeeList;
            }
        }

        /// <summary>
        /// Adds to the cache only, not the database, loading the cache first if need be;
        /// duplicates are skipped by exact, case-sensitive match.
        /// </summary>
        public static List<string> AddToPayeeList(string newItem)
        {
            if (!(PayeeList.Contains(newItem)))
            {
                _payeeList.Add(newItem);
            }
            // This is the cached list itself, so a caller that changes it also changes the cache.
            return _payeeList;
        }

        /// <summary>
        /// Deletes every transaction dated before the first instant of the year after archiveYear.
        /// For an archive year of N, the cutoff is midnight on 1 January of N+1, so all of year N
        /// and earlier is removed.
        /// </summary>
        public static void TruncateFile(Int16 archiveYear)
        {
            // An archiveYear of 9999 makes the DateTime constructor throw, because year 10000 is
            // out of range.
            DateTime firstDayNextYear = new DateTime(archiveYear + 1, 1, 1);

            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "DELETE FROM FinancialTransaction WHERE TransactionDate < @CutoffDate";
            cmd.Parameters.Add("@CutoffDate", SqlDbType.DateTime).Value = firstDayNextYear;
            cmd.ExecuteNonQuery();
        }

    }
}
