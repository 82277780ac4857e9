/*
 * Loads the split lines of financial transactions, each joined to its parent transaction and to
 * its budget category, as flat rows for display. Both query methods run the same join and differ
 * only in the filter and sort order. Both turn each signed Amount into a positive InAmount or
 * OutAmount and keep a running balance in the order the rows arrive, so that balance depends on
 * the ORDER BY clause. Both read through the shared connection that DataManager caches, and they
 * close only their reader, never that connection.
 */
namespace TeltaTec.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;

    /// <summary>
    /// One element row merged with fields copied from its transaction and category. The row is
    /// read-only in this file: nothing here writes it back.
    /// </summary>
    public class CategoryTransactionElement
    {
        public Guid ElementID { get; set; }
        public Guid TransactionID { get; set; }
        public Guid CategoryID { get; set; }
        public string ElementComment { get; set; }
        public Int16 SequenceNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Description { get; set; }
        public string TransactionComment { get; set; }
        public decimal OutAmount { get; set; }
        public decimal InAmount { get; set; }
        public decimal BalanceAmount { get; set; }
        public CategoryTypeEnum CategoryType { get; set; }
        public TransactionTypeEnum TransactionType { get; set; }
        public bool IncludedInUpdate { get; set; }
        public DateTime LastUpdate { get; set; }

        public CategoryTransactionElement()
        {
            // A fresh identifier is assigned even though loaded rows overwrite it, so a
            // default-built instance never carries Guid.Empty as its own key.
            this.ElementID = Guid.NewGuid();
            this.TransactionID = Guid.Empty;
            this.CategoryID = Guid.Empty;
            this.ElementComment = string.Empty;
            // -1 is below any sequence number read from the table and marks an instance that was
            // not loaded from the database.
            this.SequenceNumber = -1;
            this.TransactionDate = DateTime.Now;
            this.Description = string.Empty;
            this.TransactionComment = string.Empty;
            this.InAmount = 0.0M;
            this.OutAmount = 0.0M;
            this.BalanceAmount = 0.0M;
            this.CategoryType = CategoryTypeEnum.Unknown;
            this.TransactionType = TransactionTypeEnum.Unknown;
            this.IncludedInUpdate = false;
            // MinValue stands for no last update. The readers below leave it in place when the
            // LastUpdate column is NULL.
            this.LastUpdate = DateTime.MinValue;
        }

        /// <summary>
        /// Returns every element filed under one category, oldest transaction first and by sequence
        /// number within a day. Each row carries the running balance of that category. A category
        /// with no elements yields an empty list.
        /// </summary>
        public static List<CategoryTransactionElement> GetCategoryTransactions(Guid categoryID)
        {
            List<CategoryTransactionElement> theList = new List<CategoryTransactionElement>();
            // The balance starts at zero on each call, so it covers only the rows this query
            // returns and includes no opening balance.
            decimal balance = 0.0M;
            SqlCeCommand cmd = new SqlCeCommand();
            // The command is bound straight to the cached connection and no transaction is
            // assigned to it, unlike commands built through DataManager.GetCommand.
            cmd.Connection = DataManager.GetConnection();
            cmd.CommandText = @"SELECT TransactionElement.ElementID, TransactionElement.TransactionID, TransactionElement.CategoryID, TransactionElement.Amount, TransactionElement.Comment AS ElementComment, 
                                                                 TransactionElement.SequenceNumber, FinancialTransaction.TransactionDate, FinancialTransaction.Description, FinancialTransaction.Comment AS TransactionComment, 
                                                                 FinancialTransaction.TransactionType, BudgetCategory.CategoryType, FinancialTransaction.IncludedInUpdate, FinancialTransaction.LastUpdate
                                FROM FinancialTransaction INNER JOIN
                                                                 TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN
                                                                 BudgetCategory ON TransactionElement.CategoryID = BudgetCategory.CategoryID
                                WHERE TransactionElement.CategoryID = @CategoryID ORDER BY TransactionDate, SequenceNumber";
            cmd.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier, 16).Value = categoryID;
            // The reader takes its ordinals from the aliased column names in the SELECT, so
            // renaming an alias there means changing the matching GetOrdinal call too.
            SqlCeDataReader dr = cmd.ExecuteReader();

            // Work out the column ordinals to avoid processing this for
            // each row.
            int elementIDIndex = dr.GetOrdinal("ElementID");
            int transactionIDIndex = dr.GetOrdinal("TransactionID");
            int categoryIDIndex = dr.GetOrdinal("CategoryID");
            int amountIndex = dr.GetOrdinal("Amount");
            int elementCommentIndex = dr.GetOrdinal("ElementComment");
            int sequenceNumberIndex = dr.GetOrdinal("SequenceNumber");
            int transactionDateIndex = dr.GetOrdinal("TransactionDate");
            int descriptionIndex = dr.GetOrdinal("Description");
            int transactionCommentIndex = dr.GetOrdinal("TransactionComment");
            int categoryTypeIndex = dr.GetOrdinal("CategoryType");
            int transactionTypeIndex = dr.GetOrdinal("TransactionType");
            int includedIndex = dr.GetOrdinal("IncludedInUpdate");
            int lastUpdateIndex = dr.GetOrdinal("LastUpdate");

            // Build a List for the data returned.
            while (dr.Read())
            {
                CategoryTransactionElement thisRow = new CategoryTransactionElement();

                thisRow.ElementID = dr.GetGuid(elementIDIndex);
                thisRow.TransactionID = dr.GetGuid(transactionIDIndex);
                thisRow.CategoryID = dr.GetGuid(categoryIDIndex);

                // Amount is signed. A negative value is stored as a positive OutAmount, while zero
                // or a positive value goes to InAmount, so for each row one of the two stays at 0.
                decimal tempAmount = dr.GetDecimal(amountIndex);
                if (tempAmount < 0.0M)
                {
                    thisRow.OutAmount = -tempAmount;
                }
                else
                {
                    thisRow.InAmount = tempAmount;
                }

                // The balance adds the signed amount in row order. Rows of 100, -30 and -20
                // produce In 100, Out 30 and Out 20, with balances 100, 70 and 50.
                balance = balance + tempAmount;
                thisRow.BalanceAmount = balance;

                // A NULL element comment leaves the constructor's empty string in place, so
                // callers never see null here.
                if (!(dr.IsDBNull(elementCommentIndex)))
                {
                    thisRow.ElementComment = dr.GetString(elementCommentIndex);
                }

                thisRow.SequenceNumber = dr.GetInt16(sequenceNumberIndex);
                // The time of day is dropped, so every element of the same day shows a date at
                // midnight. This differs from FinancialTransaction.GetTransaction, which keeps the
                // full value.
                thisRow.TransactionDate = dr.GetDateTime(transactionDateIndex).Date;
                // Description is read with no NULL check, so a NULL in that column raises an
                // exception while the rows are read.
                thisRow.Description = dr.GetString(descriptionIndex);

                if (!(dr.IsDBNull(transactionCommentIndex)))
                {
                    thisRow.TransactionComment = dr.GetString(transactionCommentIndex);
                }

                // Both type columns are read as 16-bit integers and cast straight to the enums. A
                // number the enum does not define is kept as is, without any error.
                thisRow.CategoryType = (CategoryTypeEnum)dr.GetInt16(categoryTypeIndex);
                thisRow.TransactionType = (TransactionTypeEnum)dr.GetInt16(transactionTypeIndex);

                thisRow.IncludedInUpdate = dr.GetBoolean(includedIndex);

                if (!(dr.IsDBNull(lastUpdateIndex)))
                {
                    thisRow.LastUpdate = dr.GetDateTime(lastUpdateIndex);
                }

                theList.Add(thisRow);
            }

            // Only the reader is closed. The connection belongs to DataManager and stays open for
            // the next query.
            dr.Close();

            return theList;
        }

        /// <summary>
        /// Returns the elements of one transaction, ordered by sequence number, with the same
        /// column mapping as GetCategoryTransactions. An unknown identifier yields an empty list.
        /// </summary>
        public static List<CategoryTransactionElement> GetElementsForTransaction(Guid transactionID)
        {
            List<CategoryTransactionElement> theList = new List<CategoryTransactionElement>();
            // Here the running balance sums the lines of a single transaction, so the last row's
            // BalanceAmount equals the transaction's net amount.
            decimal balance = 0.0M;
            // GetCommand also attaches any active transaction, so this read can see rows written
            // inside it that are not yet committed.
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = @"SELECT TransactionElement.ElementID, TransactionElement.TransactionID, TransactionElement.CategoryID, TransactionElement.Amount, TransactionElement.Comment AS ElementComment, 
                                                                 TransactionElement.SequenceNumber, FinancialTransaction.TransactionDate, FinancialTransaction.Description, FinancialTransaction.Comment AS TransactionComment, 
                                                                 FinancialTransaction.TransactionType, BudgetCategory.CategoryType, FinancialTransaction.IncludedInUpdate, FinancialTransaction.LastUpdate
                                FROM FinancialTransaction INNER JOIN
                                                                 TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN
                                                                 BudgetCategory ON TransactionElement.CategoryID = BudgetCategory.CategoryID
            WHERE FinancialTransaction.TransactionID = @TransactionID ORDER BY SequenceNumber";
            cmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier, 16).Value = transactionID;
            SqlCeDataReader dr = cmd.ExecuteReader();

            // Work out the column ordinals to avoid processing this for
            // each row.
            int elementIDIndex = dr.GetOrdinal("ElementID");
            int transactionIDIndex = dr.GetOrdinal("TransactionID");
            int categoryIDIndex = dr.GetOrdinal("CategoryID");
            int amountIndex = dr.GetOrdinal("Amount");
            int elementCommentIndex = dr.GetOrdinal("ElementComment");
            int sequenceNumberIndex = dr.GetOrdinal("SequenceNumber");
            int transactionDateIndex = dr.GetOrdinal("TransactionDate");
            int descriptionIndex = dr.GetOrdinal("Description");
            int transactionCommentIndex = dr.GetOrdinal("TransactionComment");
            int categoryTypeIndex = dr.GetOrdinal("CategoryType");
            int transactionTypeIndex = dr.GetOrdinal("TransactionType");
            int includedIndex = dr.GetOrdinal("IncludedInUpdate");
            int lastUpdateIndex = dr.GetOrdinal("LastUpdate");

            // Build a List for the data returned.
            while (dr.Read())
            {
                CategoryTransactionElement thisRow = new CategoryTransactionElement();

                thisRow.ElementID = dr.GetGuid(elementIDIndex);
                thisRow.TransactionID = dr.GetGuid(transactionIDIndex);
                thisRow.CategoryID = dr.GetGuid(categoryIDIndex);

                // The sign split and the running balance match the other method: -50 followed by
                // 20 gives Out 50 with balance -50, then In 20 with balance -30.
                decimal tempAmount = dr.GetDecimal(amountIndex);
                if (tempAmount < 0.0M)
                {
                    thisRow.OutAmount = -tempAmount;
                }
                else
                {
                    thisRow.InAmount = tempAmount;
                }
                balance = balance + tempAmount;
                thisRow.BalanceAmount = balance;

                if (!(dr.IsDBNull(elementCommentIndex)))
                {
                    thisRow.ElementComment = dr.GetString(elementCommentIndex);
                }

                thisRow.SequenceNumber = dr.GetInt16(sequenceNumberIndex);
                // The time of day is dropped here too, so both lists show dates in the same form.
                thisRow.TransactionDate = dr.GetDateTime(transactionDateIndex).Date;
                thisRow.Description = dr.GetString(descriptionIndex);

                if (!(dr.IsDBNull(transactionCommentIndex)))
                {
                    thisRow.TransactionComment = dr.GetString(transactionCommentIndex);
                }

                thisRow.CategoryType = (CategoryTypeEnum)dr.GetInt16(categoryTypeIndex);
                thisRow.TransactionType = (TransactionTypeEnum)dr.GetInt16(transactionTypeIndex);

                thisRow.IncludedInUpdate = dr.GetBoolean(includedIndex);

                if (!(dr.IsDBNull(lastUpdateIndex)))
                {
                    thisRow.LastUpdate = dr.GetDateTime(lastUpdateIndex);
                }

                theList.Add(thisRow);
            }

            dr.Close();

            return theList;
        }
    }
}
