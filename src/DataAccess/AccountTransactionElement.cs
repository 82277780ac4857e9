/*
 * Loads bank-account transaction elements from a SQL Server Compact database into
 * AccountTransactionElement objects, using a query that joins the TransactionElement, BankAccount
 * and FinancialTransaction tables. Each of the three static loaders gets a command from
 * DataManager, binds one GUID parameter and reads the result with a data reader. Each row's signed
 * Amount is split into InAmount or OutAmount and added to a running BalanceAmount that starts at
 * zero on every call. GetAccountTransactions filters by account and sorts by date and sequence
 * number, while the other two loaders filter by transaction ID. Every loader closes its reader
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using System.Windows.Forms;

namespace TeltaTec.DataAccess
{
    /// <summary>
    /// Holds a transaction element for a specified bank account.
    /// </summary>
    public class AccountTransactionElement
    {
        #region Properties
        /// <summary>
        /// Identifier of the transaction element.
        /// </summary>
        public Guid ElementID { get; set; }
        /// <summary>
        /// Identifier of the financial transaction the element belongs to.
        /// </summary>
        public Guid TransactionID { get; set; }
        /// <summary>
        /// Identifier of the bank account the element belongs to. 
        /// </summary>
        public Guid AccountID { get; set; }
        /// <summary>
        /// Comment on the element.
        /// </summary>
        public string ElementComment { get; set; }
        /// <summary>
        /// Indication of the order of the element for displaying purposes.
        /// </summary>
        public Int16 SequenceNumber { get; set; }
        /// <summary>
        /// Date of the transaction.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Description of the transaction.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Comment on the transaction.
        /// </summary>
        public string TransactionComment { get; set; }
        /// <summary>
        /// The amount spent (<= 0).
        /// </summary>
        public decimal OutAmount { get; set; }
        /// <summary>
        /// The amount earned (>= 0).
        /// </summary>
        public decimal InAmount { get; set; }
        /// <summary>
        /// Balance of the account after the transaction.
        /// </summary>
        public decimal BalanceAmount { get; set; }
        /// <summary>
        /// Account type.
        /// </summary>
        public AccountTypeEnum AccountType { get; set; }
        /// <summary>
        /// Transaction type.
        /// </summary>
        public TransactionTypeEnum TransactionType { get; set; }
        /// <summary>
        /// Indication whether the transaction is included in the accounts' balance.
        /// </summary>
        public bool IncludedInUpdate { get; set; }
        /// <summary>
        /// Date the transaction is last included in the an accounts' balance.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AccountTransactionElement class. 
        /// </summary>
        public AccountTransactionElement()
        {
            // These defaults mark an element that has not been loaded: empty GUIDs, SequenceNumber
            // -1, Unknown types and a LastUpdate of DateTime.MinValue. The loaders keep any
            // default whose column is NULL, and GetAccountTransactionElement returns this instance
            // unchanged when no row matches.
            this.ElementID = Guid.Empty;
            this.TransactionID = Guid.Empty;
            this.AccountID = Guid.Empty;
            this.ElementComment = string.Empty;
            this.SequenceNumber = -1;
            // Unlike loaded elements, whose dates are cut to midnight, a new instance starts with
            // the current local date and time of day.
            this.TransactionDate = DateTime.Now;
            this.Description = string.Empty;
            this.TransactionComment = string.Empty;
            this.InAmount = 0;
            this.OutAmount = 0;
            this.BalanceAmount = 0;
            this.AccountType = AccountTypeEnum.Unknown;
            this.TransactionType = TransactionTypeEnum.Unknown;
            this.IncludedInUpdate = false;
            this.LastUpdate = DateTime.MinValue;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Retrieves the list of transactions for the specified bank account.
        /// </summary>
        /// <param name="accountID">The specified bank account.</param>
        /// <returns>The list of transactions for the specified bank account.</returns>
        public static List<AccountTransactionElement> GetAccountTransactions(Guid accountID)
        {
            // An account with no elements yields this empty list, not null.
            List<AccountTransactionElement> transElements = new List<AccountTransactionElement>();
            // The balance is a running sum over only the rows this query returns, not a balance
            // stored in the database. For example, amounts 100, -30 and 50 give BalanceAmount
            // values of 100, 70 and 120.
            decimal balance = 0;
            // The command is obtained from DataManager.GetCommand, and the query runs in whatever
            // connection that method sets up.
            SqlCeCommand finTransactionsCmd = DataManager.GetCommand();
            // The INNER JOINs drop any element whose account or transaction row is missing.
            // CategoryID is selected but never read below. Rows are ordered by TransactionDate and
            // then SequenceNumber, and this order sets how the running balance builds up, so
            // changing it changes every BalanceAmount.
            finTransactionsCmd.CommandText = "SELECT TransactionElement.ElementID, TransactionElement.CategoryID, TransactionElement.Amount, TransactionElement.Comment AS ElementComment, TransactionElement.SequenceNumber, \r\n                                                                    TransactionElement.AccountID, TransactionElement.TransactionID, FinancialTransaction.TransactionDate, FinancialTransaction.Description, \r\n                                                                    FinancialTransaction.Comment AS TransactionComment,\r\n                                                                    FinancialTransaction.TransactionType, BankAccount.AccountType, FinancialTransaction.IncludedInUpdate, FinancialTransaction.LastUpdate\r\n                                FROM TransactionElement INNER JOIN\r\n                                                                    BankAccount ON TransactionElement.AccountID = BankAccount.AccountID INNER JOIN\r\n                                                                    FinancialTransaction ON TransactionElement.TransactionID = FinancialTransaction.TransactionID\r\n                                WHERE TransactionElement.AccountID = @AccountID ORDER BY TransactionDate, SequenceNumber";
            // The account ID is passed as a UniqueIdentifier parameter, so the value never becomes
            // part of the SQL text.
            finTransactionsCmd.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = accountID;
            SqlCeDataReader reader = finTransactionsCmd.ExecuteReader();
            // Column positions are looked up once by name before the loop. The aliases
            // ElementComment and TransactionComment in the SQL must match these names, or
            // GetOrdinal fails.
            int elementIDPos = reader.GetOrdinal("ElementID");
            int transactionIDPos = reader.GetOrdinal("TransactionID");
            int accountIDPos = reader.GetOrdinal("AccountID");
            int amountPos = reader.GetOrdinal("Amount");
            int elementCommentPos = reader.GetOrdinal("ElementComment");
            int sequenceNumberPos = reader.GetOrdinal("SequenceNumber");
            int transDatePos = reader.GetOrdinal("TransactionDate");
            int descriptionPos = reader.GetOrdinal("Description");
            int transCommentPos = reader.GetOrdinal("TransactionComment");
            int accountTypePos = reader.GetOrdinal("AccountType");
            int transTypePos = reader.GetOrdinal("TransactionType");
            int includedInUpdatePos = reader.GetOrdinal("IncludedInUpdate");
            int lastUpdatePos = reader.GetOrdinal("LastUpdate");
            while (reader.Read())
            {
                // A fresh instance per row starts from the constructor defaults, so NULL comment
                // and LastUpdate columns keep those defaults.
                AccountTransactionElement element = new AccountTransactionElement();
                element.ElementID = reader.GetGuid(elementIDPos);
                element.TransactionID = reader.GetGuid(transactionIDPos);
                element.AccountID = reader.GetGuid(accountIDPos);
                // Amount is one signed column: negative means money out and zero or positive means
                // money in.
                decimal amount = reader.GetDecimal(amountPos);
                // A zero amount takes the else branch, which leaves both InAmount and OutAmount at
                // 0.
                if (amount < 0)
                {
                    // The negative amount is stored as a positive number, so -25.00 gives
                    // OutAmount 25.00 and leaves InAmount at 0.
                    element.OutAmount = -amount;
                }
                else
                {
                    element.InAmount = amount;
                }
                // The signed amount is added before it is assigned, so each element's balance
                // includes its own amount.
                balance = balance + amount;
                element.BalanceAmount = balance;
                // The two comment columns may be NULL. When they are, the property keeps
                // string.Empty instead of calling GetString on a NULL value.
                if (!reader.IsDBNull(elementCommentPos))
                {
                    element.ElementComment = reader.GetString(elementCommentPos);
                }
                // The column is read as Int16, so SequenceNumber must be stored as a 16-bit
                // integer.
                element.SequenceNumber = reader.GetInt16(sequenceNumberPos);
                // The time of day is removed, so every loaded TransactionDate is at midnight.
                element.TransactionDate = reader.GetDateTime(transDatePos).Date;
                // Description is read without a NULL check, so a NULL value here makes the read
                // fail.
                element.Description = reader.GetString(descriptionPos);
                if (!reader.IsDBNull(transCommentPos))
                {
                    element.TransactionComment = reader.GetString(transCommentPos);
                }
                // Both enum values are cast straight from Int16 with no range check, so a stored
                // number with no enum member passes through as an unnamed enum value.
                element.AccountType = (AccountTypeEnum)reader.GetInt16(accountTypePos);
                element.TransactionType = (TransactionTypeEnum)reader.GetInt16(transTypePos);
                // IncludedInUpdate is read without a NULL check, unlike LastUpdate below.
                element.IncludedInUpdate = reader.GetBoolean(includedInUpdatePos);
                // A NULL LastUpdate leaves the constructor's DateTime.MinValue in place.
                if (!reader.IsDBNull(lastUpdatePos))
                {
                    element.LastUpdate = reader.GetDateTime(lastUpdatePos);
                }
                transElements.Add(element);
            }
            // The reader is closed only after every row has been read into the list.
            reader.Close();
            return transElements;
        }

        /// <summary>
        /// Retrieves a specific transaction element.
        /// </summary>
        /// <param name="transactionID">Identifier of the transaction.</param>
        /// <returns>The account transaction element.</returns>
        public static AccountTransactionElement GetAccountTransactionElement(Guid transactionID)
        {
            // This instance is returned even when no row matches. Callers can spot that case by an
            // ElementID of Guid.Empty.
            AccountTransactionElement element = new AccountTransactionElement();
            // Only one row is read, so BalanceAmount ends up equal to that row's signed amount.
            // For example, -40 gives OutAmount 40 and BalanceAmount -40.
            decimal balance = 0;
            SqlCeCommand finTransactionsCmd = DataManager.GetCommand();
            // This query is the same as the account query but filters by transaction ID and has no
            // ORDER BY. A transaction with several elements returns several rows, and which one is
            // read first is up to the database.
            finTransactionsCmd.CommandText = "SELECT TransactionElement.ElementID, TransactionElement.CategoryID, TransactionElement.Amount, TransactionElement.Comment AS ElementComment, TransactionElement.SequenceNumber, \r\n                                                                    TransactionElement.AccountID, TransactionElement.TransactionID, FinancialTransaction.TransactionDate, FinancialTransaction.Description, \r\n                                                                    FinancialTransaction.Comment AS TransactionComment,\r\n                                                                    FinancialTransaction.TransactionType, BankAccount.AccountType, FinancialTransaction.IncludedInUpdate, FinancialTransaction.LastUpdate\r\n                                FROM TransactionElement INNER JOIN\r\n                                                                    BankAccount ON TransactionElement.AccountID = BankAccount.AccountID INNER JOIN\r\n                                                                    FinancialTransaction ON TransactionElement.TransactionID = FinancialTransaction.TransactionID\r\n            WHERE TransactionElement.TransactionID = @TransactionID";
            // The transaction ID is bound as a UniqueIdentifier parameter, in the same way as the
            // account ID in GetAccountTransactions.
            finTransactionsCmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier, 16).Value = transactionID;
            SqlCeDataReader reader = finTransactionsCmd.ExecuteReader();
            int elementIDPos = reader.GetOrdinal("ElementID");
            int transactionIDPos = reader.GetOrdinal("TransactionID");
            int accountIDPos = reader.GetOrdinal("AccountID");
            int amountPos = reader.GetOrdinal("Amount");
            int elementCommentPos = reader.GetOrdinal("ElementComment");
            int sequenceNumberPos = reader.GetOrdinal("SequenceNumber");
            int transDatePos = reader.GetOrdinal("TransactionDate");
            int descriptionPos = reader.GetOrdinal("Description");
            int transCommentPos = reader.GetOrdinal("TransactionComment");
            int accountTypePos = reader.GetOrdinal("AccountType");
            int transTypePos = reader.GetOrdinal("TransactionType");
            int includedInUpdatePos = reader.GetOrdinal("IncludedInUpdate");
            int lastUpdatePos = reader.GetOrdinal("LastUpdate");
            // This is an if and not a loop, so only the first matching row is mapped and any
            // further rows are ignored.
            if (reader.Read())
            {
                element.ElementID = reader.GetGuid(elementIDPos);
                element.TransactionID = reader.GetGuid(transactionIDPos);
                element.AccountID = reader.GetGuid(accountIDPos);
                decimal amount = reader.GetDecimal(amountPos);
                // The amount is split into InAmount and OutAmount in the same way as in
                // GetAccountTransactions.
                if (amount < 0)
                {
                    element.OutAmount = -amount;
                }
                else
                {
                    element.InAmount = amount;
                }
                balance = balance + amount;
                element.BalanceAmount = balance;
                if (!reader.IsDBNull(elementCommentPos))
                {
                    element.ElementComment = reader.GetString(elementCommentPos);
                }
                element.SequenceNumber = reader.GetInt16(sequenceNumberPos);
                element.TransactionDate = reader.GetDateTime(transDatePos).Date;
                element.Description = reader.GetString(descriptionPos);
                if (!reader.IsDBNull(transCommentPos))
                {
                    element.TransactionComment = reader.GetString(transCommentPos);
                }
                element.AccountType = (AccountTypeEnum)reader.GetInt16(accountTypePos);
                element.TransactionType = (TransactionTypeEnum)reader.GetInt16(transTypePos);
                element.IncludedInUpdate = reader.GetBoolean(includedInUpdatePos);
                if (!reader.IsDBNull(lastUpdatePos))
                {
                    element.LastUpdate = reader.GetDateTime(lastUpdatePos);
                }
            }
            // The reader is closed whether or not a row was found.
            reader.Close();
            return element;
        }

        /// <summary>
        /// Retrieves the elements for the specified transaction.
        /// </summary>
        /// <param name="transactionID">Identificaiton of the transaction.</param>
        /// <returns>The list of  transaction elements for the specified transaction.</returns>
        public static List<AccountTransactionElement> GetElementsForTransaction(Guid transactionID)
        {
            // A transaction with no elements yields this empty list.
            List<AccountTransactionElement> transElements = new List<AccountTransactionElement>();
            // This running balance adds up the elements of one transaction in the order they are
            // read, whichever account each element belongs to. For example, elements of -20 and -5
            // give balances of -20 and -25.
            decimal balance = 0;
            SqlCeCommand finTransactionsCmd = DataManager.GetCommand();
            // Like the single-element lookup, this query has no ORDER BY. Both the list order and
            // the running balance therefore follow whatever row order the database returns, not
            // SequenceNumber.
            finTransactionsCmd.CommandText = "SELECT TransactionElement.ElementID, TransactionElement.CategoryID, TransactionElement.Amount, TransactionElement.Comment AS ElementComment, TransactionElement.SequenceNumber, \r\n                                                                    TransactionElement.AccountID, TransactionElement.TransactionID, FinancialTransaction.TransactionDate, FinancialTransaction.Description, \r\n                                                                    FinancialTransaction.Comment AS TransactionComment,\r\n                                                                    FinancialTransaction.TransactionType, BankAccount.AccountType, FinancialTransaction.IncludedInUpdate, FinancialTransaction.LastUpdate\r\n                                FROM TransactionElement INNER JOIN\r\n                                                                    BankAccount ON TransactionElement.AccountID = BankAccount.AccountID INNER JOIN\r\n                                                                    FinancialTransaction ON TransactionElement.TransactionID = FinancialTransaction.TransactionID\r\n            WHERE TransactionElement.TransactionID = @TransactionID";
            finTransactionsCmd.Parameters.Add("@TransactionID", SqlDbType.UniqueIdentifier, 16).Value = transactionID;
            SqlCeDataReader reader = finTransactionsCmd.ExecuteReader();
            int elementIDPos = reader.GetOrdinal("ElementID");
            int transactionIDPos = reader.GetOrdinal("TransactionID");
            int accountIDPos = reader.GetOrdinal("AccountID");
            int amountPos = reader.GetOrdinal("Amount");
            int elementCommentPos = reader.GetOrdinal("ElementComment");
            int sequenceNumberPos = reader.GetOrdinal("SequenceNumber");
            int transDatePos = reader.GetOrdinal("TransactionDate");
            int descriptionPos = reader.GetOrdinal("Description");
            int transCommentPos = reader.GetOrdinal("TransactionComment");
            int accountTypePos = reader.GetOrdinal("AccountType");
            int transTypePos = reader.GetOrdinal("TransactionType");
            int includedInUpdatePos = reader.GetOrdinal("IncludedInUpdate");
            int lastUpdatePos = reader.GetOrdinal("LastUpdate");
            // Each matching row becomes its own element, unlike GetAccountTransactionElement,
            // which keeps only the first row.
            while (reader.Read())
            {
                AccountTransactionElement element = new AccountTransactionElement();
                element.ElementID = reader.GetGuid(elementIDPos);
                element.TransactionID = reader.GetGuid(transactionIDPos);
                element.AccountID = reader.GetGuid(accountIDPos);
                decimal amount = reader.GetDecimal(amountPos);
                if (amount < 0)
                {
                    element.OutAmount = -amount;
                }
                else
                {
                    element.InAmount = amount;
                }
                // The running total includes this element, so the last element's BalanceAmount is
                // the net sum of the whole transaction.
                balance = balance + amount;
                element.BalanceAmount = balance;
                if (!reader.IsDBNull(elementCommentPos))
                {
                    element.ElementComment = reader.GetString(elementCommentPos);
                }
                element.SequenceNumber = reader.GetInt16(sequenceNumberPos);
                element.TransactionDate = reader.GetDateTime(transDatePos).Date;
                element.Description = reader.GetString(descriptionPos);
                if (!reader.IsDBNull(transCommentPos))
                {
                    element.TransactionComment = reader.GetString(transCommentPos);
                }
                element.AccountType = (AccountTypeEnum)reader.GetInt16(accountTypePos);
                element.TransactionType = (TransactionTypeEnum)reader.GetInt16(transTypePos);
                element.IncludedInUpdate = reader.GetBoolean(includedInUpdatePos);
                if (!reader.IsDBNull(lastUpdatePos))
                {
                    element.LastUpdate = reader.GetDateTime(lastUpdatePos);
                }
                transElements.Add(element);
            }
            // The reader is closed after every element of the transaction has been read into the
            // list.
            reader.Close();
            return transElements;
        }
        #endregion
    }
}
