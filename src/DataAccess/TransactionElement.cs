/*
 * Maps rows of the TransactionElement table to objects and back. Each row ties a transaction to an
 * optional bank account, an optional budget category, a signed amount and a comment. Guid.Empty
 * for AccountID or CategoryID, and an empty Comment, stand for database NULL: InsertIntoDatabase
 * and UpdateAll write NULL for them, and the readers keep the constructor defaults when a column
 * is NULL. Each method takes its own command from DataManager.GetCommand, runs one statement and
 * disposes the command. Only DeleteElementsForTransaction touches balances, reversing each element
 * on BankAccount and BudgetCategory before its rows are deleted.
 */
using System;
using System.Data.SqlServerCe;
using System.Collections.Generic;

namespace TeltaTec.DataAccess
{
    public class TransactionElement
    {
        /// <summary>
        /// Primary key of the row; the default constructor generates a new value and the readers
        /// overwrite it with the stored one.
        /// </summary>
        public Guid ElementID
        {
            get;
            set;
        }

        public Guid TransactionID
        {
            get;
            set;
        }

        /// <summary>
        /// Guid.Empty means no account is linked.
        /// </summary>
        public Guid AccountID
        {
            get;
            set;
        }

        public Guid CategoryID
        {
            get;
            set;
        }

        /// <summary>
        /// Signed amount stored as SQL Money; DeleteElementsForTransaction undoes it by adding its
        /// negation to each linked balance.
        /// </summary>
        public decimal Amount
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Orders elements within a transaction when they are read back; both constructors set -1
        /// until a caller assigns a position.
        /// </summary>
        public short SequenceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with a fresh ElementID and every link empty, so inserting it unchanged writes
        /// NULL for account, category and comment.
        /// </summary>
        public TransactionElement()
        {
            ElementID = Guid.NewGuid();
            TransactionID = Guid.Empty;
            AccountID = Guid.Empty;
            CategoryID = Guid.Empty;
            Amount = 0;
            Comment = string.Empty;
            SequenceNumber = -1;
        }

        /// <summary>
        /// Keeps the source's ElementID and TransactionID and stores its net inflow, e.g. InAmount
        /// 0 and OutAmount 25.50 give -25.50; AccountID stays empty, so the insert writes a NULL
        /// account.
        /// </summary>
        public TransactionElement(CategoryTransactionElement cte)
        {
            ElementID = cte.ElementID;
            TransactionID = cte.TransactionID;
            AccountID = Guid.Empty;
            CategoryID = cte.CategoryID;
            Amount = cte.InAmount - cte.OutAmount;
            Comment = cte.Description;
            SequenceNumber = -1;
        }

        /// <summary>
        /// Inserts this object as a new row under its current ElementID and leaves all balances
        /// unchanged.
        /// </summary>
        public void InsertIntoDatabase()
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "INSERT INTO TransactionElement " +
                    "(ElementID, TransactionID, AccountID, CategoryID, Amount, Comment, SequenceNumber) " +
                    "VALUES (@ElementID, @TransactionID, @AccountID, @CategoryID, @Amount, @Comment, @SequenceNumber)";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = ElementID;
                sqlCommand.Parameters.Add("@TransactionID", System.Data.SqlDbType.UniqueIdentifier).Value = TransactionID;

                // Guid.Empty becomes NULL so an element need not link to an account; the readers
                // map NULL back to Guid.Empty.
                if (AccountID == Guid.Empty)
                {
                    sqlCommand.Parameters.Add("@AccountID", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@AccountID", System.Data.SqlDbType.UniqueIdentifier).Value = AccountID;
                }

                if (CategoryID == Guid.Empty)
                {
                    sqlCommand.Parameters.Add("@CategoryID", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@CategoryID", System.Data.SqlDbType.UniqueIdentifier).Value = CategoryID;
                }

                sqlCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = Amount;

                // An empty comment is stored as NULL, and reading NULL restores string.Empty.
                if (Comment.Length == 0)
                {
                    sqlCommand.Parameters.Add("@Comment", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@Comment", System.Data.SqlDbType.NVarChar).Value = Comment;
                }

                sqlCommand.Parameters.Add("@SequenceNumber", System.Data.SqlDbType.SmallInt).Value = SequenceNumber;

                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the elements before deleting them because the stored rows say which balances to
        /// undo. An element of 40 linked to both an account and a category lowers each balance by
        /// 40, and one DELETE then removes all of the transaction's rows. With no elements, no
        /// balance changes and the DELETE matches nothing.
        /// </summary>
        public static void DeleteElementsForTransaction(Guid transactionID)
        {
            List<TransactionElement> elementList = GetElementsForTransaction(transactionID);
            foreach (TransactionElement element in elementList)
            {
                if (element.AccountID != Guid.Empty)
                {
                    BankAccount.AddToBalance(element.AccountID, -element.Amount);
                }

                if (element.CategoryID != Guid.Empty)
                {
                    BudgetCategory.AddToBalance(element.CategoryID, -element.Amount);
                }
            }

            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "DELETE FROM TransactionElement WHERE TransactionID = @TransactionID";
                sqlCommand.Parameters.Add("@TransactionID", System.Data.SqlDbType.UniqueIdentifier).Value = transactionID;
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes one row by key without adjusting any account or category balance; a key with no
        /// row changes nothing.
        /// </summary>
        public static void RemoveElementFromDatabase(Guid elementID)
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "DELETE FROM TransactionElement WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = elementID;
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the transaction's elements in SequenceNumber order, or an empty list when it has
        /// none.
        /// </summary>
        public static List<TransactionElement> GetElementsForTransaction(Guid transactionID)
        {
            List<TransactionElement> elementList = new List<TransactionElement>();

            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "SELECT * FROM TransactionElement WHERE TransactionID = @TransactionID ORDER BY SequenceNumber";
                // The size 16 is the byte length of a GUID.
                sqlCommand.Parameters.Add("@TransactionID", System.Data.SqlDbType.UniqueIdentifier, 16).Value = transactionID;
                SqlCeDataReader reader = sqlCommand.ExecuteReader();

                // Ordinals are looked up once so the loop reads every row by column position.
                int elementIDOrdinal = reader.GetOrdinal("ElementID");
                int transactionIDOrdinal = reader.GetOrdinal("TransactionID");
                int accountIDOrdinal = reader.GetOrdinal("AccountID");
                int categoryIDOrdinal = reader.GetOrdinal("CategoryID");
                int amountOrdinal = reader.GetOrdinal("Amount");
                int commentOrdinal = reader.GetOrdinal("Comment");
                int sequenceOrdinal = reader.GetOrdinal("SequenceNumber");

                while (reader.Read())
                {
                    TransactionElement element = new TransactionElement();
                    element.ElementID = reader.GetGuid(elementIDOrdinal);
                    element.TransactionID = reader.GetGuid(transactionIDOrdinal);

                    // A NULL column leaves the Guid.Empty default from the constructor, the
                    // inverse of the insert mapping.
                    if (!reader.IsDBNull(accountIDOrdinal))
                    {
                        element.AccountID = reader.GetGuid(accountIDOrdinal);
                    }

                    if (!reader.IsDBNull(categoryIDOrdinal))
                    {
                        element.CategoryID = reader.GetGuid(categoryIDOrdinal);
                    }

                    element.Amount = reader.GetDecimal(amountOrdinal);

                    if (!reader.IsDBNull(commentOrdinal))
                    {
                        element.Comment = reader.GetString(commentOrdinal);
                    }

                    element.SequenceNumber = reader.GetInt16(sequenceOrdinal);

                    elementList.Add(element);
                }

                reader.Close();
            }

            return elementList;
        }

        /// <summary>
        /// When no row matches, the default object is returned rather than null, with a newly
        /// generated ElementID and empty links, so callers can detect a miss by comparing ElementID
        /// with the requested key.
        /// </summary>
        public static TransactionElement GetElement(Guid elementID)
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "SELECT * FROM TransactionElement WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier, 16).Value = elementID;
                SqlCeDataReader reader = sqlCommand.ExecuteReader();

                int elementIDOrdinal = reader.GetOrdinal("ElementID");
                int transactionIDOrdinal = reader.GetOrdinal("TransactionID");
                int accountIDOrdinal = reader.GetOrdinal("AccountID");
                int categoryIDOrdinal = reader.GetOrdinal("CategoryID");
                int amountOrdinal = reader.GetOrdinal("Amount");
                int commentOrdinal = reader.GetOrdinal("Comment");
                int sequenceOrdinal = reader.GetOrdinal("SequenceNumber");

                TransactionElement element = new TransactionElement();

                if (reader.Read())
                {
                    element.ElementID = reader.GetGuid(elementIDOrdinal);
                    element.TransactionID = reader.GetGuid(transactionIDOrdinal);

                    if (!reader.IsDBNull(accountIDOrdinal))
                    {
                        element.AccountID = reader.GetGuid(accountIDOrdinal);
                    }

                    if (!reader.IsDBNull(categoryIDOrdinal))
                    {
                        element.CategoryID = reader.GetGuid(categoryIDOrdinal);
                    }

                    element.Amount = reader.GetDecimal(amountOrdinal);

                    if (!reader.IsDBNull(commentOrdinal))
                    {
                        element.Comment = reader.GetString(commentOrdinal);
                    }

                    element.SequenceNumber = reader.GetInt16(sequenceOrdinal);
                }

                reader.Close();

                return element;
            }
        }

        /// <summary>
        /// Writes AccountID as it is, without the Guid.Empty-to-NULL mapping used by the insert,
        /// and adjusts no balance.
        /// </summary>
        public void UpdateAccountID()
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "UPDATE TransactionElement SET AccountID = @AccountID WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = ElementID;
                sqlCommand.Parameters.Add("@AccountID", System.Data.SqlDbType.UniqueIdentifier).Value = AccountID;
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Changes only the stored Amount; linked account and category balances are not adjusted
        /// here.
        /// </summary>
        public void UpdateAmount()
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "UPDATE TransactionElement SET Amount = @Amount WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = ElementID;
                sqlCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = Amount;
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rewrites category, amount, comment and sequence from this object with the same NULL
        /// mapping as the insert; the row's AccountID and TransactionID stay unchanged.
        /// </summary>
        public void UpdateAll()
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "UPDATE TransactionElement " +
                    "SET CategoryID = @CategoryID, Amount = @Amount, Comment = @Comment, SequenceNumber = @SequenceNumber " +
                    "WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = ElementID;


                if (CategoryID == Guid.Empty)
                {
                    sqlCommand.Parameters.Add("@CategoryID", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@CategoryID", System.Data.SqlDbType.UniqueIdentifier).Value = CategoryID;
                }

                sqlCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = Amount;

                if (Comment.Length == 0)
                {
                    sqlCommand.Parameters.Add("@Comment", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@Comment", System.Data.SqlDbType.NVarChar).Value = Comment;
                }

                sqlCommand.Parameters.Add("@SequenceNumber", System.Data.SqlDbType.SmallInt).Value = SequenceNumber;

                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets category and amount by key without loading the element; categoryID is written as
        /// given, so Guid.Empty is not turned into NULL.
        /// </summary>
        public static void UpdateLinkedCategory(Guid elementID, Guid categoryID, decimal amount)
        {
            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "UPDATE TransactionElement " +
                    "SET CategoryID = @CategoryID, Amount = @Amount " +
                    "WHERE ElementID = @ElementID";
                sqlCommand.Parameters.Add("@ElementID", System.Data.SqlDbType.UniqueIdentifier).Value = elementID;
                sqlCommand.Parameters.Add("@CategoryID", System.Data.SqlDbType.UniqueIdentifier).Value = categoryID;
                sqlCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = amount;
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the elements of every transaction dated before the year after archiveYear;
        /// FinancialTransaction rows and balances are not touched here.
        /// </summary>
        public static void TruncateFile(short archiveYear)
        {
            // With archiveYear Y, the cutoff is January 1 of Y+1, and the strict < takes in every
            // transaction up to the end of December 31 of Y. Any archiveYear outside 0 to 9998
            // makes this constructor throw.
            DateTime cutoffDate = new DateTime(archiveYear + 1, 1, 1);

            using (SqlCeCommand sqlCommand = DataManager.GetCommand())
            {
                sqlCommand.CommandText = "DELETE FROM TransactionElement " +
                    "WHERE TransactionID IN (SELECT TransactionID FROM FinancialTransaction WHERE TransactionDate < @CutoffDate)";
                sqlCommand.Parameters.Add("@CutoffDate", System.Data.SqlDbType.DateTime).Value = cutoffDate;
                sqlCommand.ExecuteNonQuery();
            }
        }
    }
}
