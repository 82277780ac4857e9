namespace TeltaTec.DataAccess
{
    // Required usings
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;

    using TeltaTec.BusinessRules;

    /// <summary>
    /// Represents a bank account.
    /// </summary>
    public class BankAccount
    {
        #region Public Instance Properties

        /// <summary>
        /// The unique identifier of the bank account.
        /// </summary>
        public System.Guid AccountID { get; set; }

        /// <summary>
        /// The balance as of the current date.
        /// </summary>
        public decimal Balance { get; set; }

        /// <summary>
        /// The name of the account.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// The abbreviation that appears in the register and transaction grids.
        /// </summary>
        public string Abbreviation { get; set; }

        /// <summary>
        /// The type of account.
        /// </summary>
        public AccountTypeEnum AccountType { get; set; }

        /// <summary>
        /// The sequence that the banks will appear in the left margin.
        /// </summary>
        public short SequenceNumber { get; set; }

        /// <summary>
        /// Only credit cards can have a linked category. This is used if a bank transaction with this category is deleted.
        /// </summary>
        public System.Guid LinkedCategoryID { get; set; }

        /// <summary>
        /// Gets and sets the flag that determines if the account is visible.
        /// </summary>
        public bool IsHidden { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Public constructor.
        /// </summary>
        public BankAccount()
        {
            // Each new instance gets its own identifier, so Insert can be called without assigning
            // one first.
            AccountID = System.Guid.NewGuid();
            Balance = 0;
            AccountName = string.Empty;
            Abbreviation = string.Empty;
            AccountType = AccountTypeEnum.Unknown;
            // -1 marks an instance that has no position yet. GetNextSequenceNumber never returns a
            // negative value.
            SequenceNumber = -1;
            LinkedCategoryID = System.Guid.Empty;
            IsHidden = false;
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// String representation of a bank account.
        /// </summary>
        /// <returns>Account Name</returns>
        public override string ToString()
        {
            return AccountName;
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Gets the accounts based on the input parameters.
        /// </summary>
        /// <param name="showCreditCards">Show credit cards.</param>
        /// <param name="showHidden">Show hidden accounts.</param>
        /// <returns>List of accounts based on the flags.</returns>
        public static List<BankAccount> GetAccounts(bool showCreditCards, bool showHidden)
        {
            List<BankAccount> result = new List<BankAccount>();

            SqlCeCommand command = DataManager.GetCommand();

            // Type 3 is excluded when credit cards are not wanted. The ordering by SequenceNumber
            // gives the left margin order.
            if (showCreditCards)
            {
                if (showHidden)
                {
                    command.CommandText = "SELECT * FROM BankAccount ORDER BY SequenceNumber";
                }
                else
                {
                    command.CommandText = "SELECT * FROM BankAccount WHERE IsHidden = 0 ORDER BY SequenceNumber";
                }
            }
            else
            {
                if (showHidden)
                {
                    command.CommandText = "SELECT * FROM BankAccount WHERE AccountType <> 3 ORDER BY SequenceNumber";
                }
                else
                {
                    command.CommandText = "SELECT * FROM BankAccount WHERE AccountType <> 3"
                        + " AND IsHidden = 0"
                        + " ORDER BY SequenceNumber";
                }
            }

            SqlCeDataReader reader = command.ExecuteReader();
            int accountIDOrdinal = reader.GetOrdinal("AccountID");
            int balanceOrdinal = reader.GetOrdinal("Balance");
            int accountNameOrdinal = reader.GetOrdinal("AccountName");
            int abbreviationOrdinal = reader.GetOrdinal("Abbreviation");
            int accountTypeOrdinal = reader.GetOrdinal("AccountType");
            int sequenceNumberOrdinal = reader.GetOrdinal("SequenceNumber");
            // The column is named LinkedAccountID, but it holds the category ID that is loaded
            // into LinkedCategoryID.
            int linkedAccountIDOrdinal = reader.GetOrdinal("LinkedAccountID");
            int isHiddenOrdinal = reader.GetOrdinal("IsHidden");

            while (reader.Read())
            {
                BankAccount account = new BankAccount();
                account.AccountID = reader.GetGuid(accountIDOrdinal);
                account.Balance = reader.GetDecimal(balanceOrdinal);
                account.AccountName = reader.GetString(accountNameOrdinal);

                // Abbreviation and LinkedAccountID may be NULL. In that case the constructor
                // defaults, an empty string and Guid.Empty, are kept.
                if (!(reader.IsDBNull(abbreviationOrdinal)))
                {
                    account.Abbreviation = reader.GetString(abbreviationOrdinal);
                }

                account.AccountType = (AccountTypeEnum)reader.GetInt16(accountTypeOrdinal);

                account.SequenceNumber = reader.GetInt16(sequenceNumberOrdinal);

                if (!(reader.IsDBNull(linkedAccountIDOrdinal)))
                {
                    account.LinkedCategoryID = reader.GetGuid(linkedAccountIDOrdinal);
                }

                account.IsHidden = reader.GetBoolean(isHiddenOrdinal);

                result.Add(account);
            }

            // The reader must be closed before another command runs on the shared connection.
            reader.Close();

            return result;
        }

        /// <summary>
        /// Gets the account using the unique identifier.
        /// </summary>
        /// <param name="accountID">The unique identifier.</param>
        /// <returns>Instance of a bank account.</returns>
        public static BankAccount GetAccount(System.Guid accountID)
        {
            // When no row matches, a new unsaved account is returned, with a fresh AccountID and a
            // SequenceNumber of -1, rather than null. Callers cannot tell a missing account from a
            // found one by null.
            BankAccount result = new BankAccount();

            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "SELECT * FROM BankAccount WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = accountID;

            SqlCeDataReader reader = command.ExecuteReader();

            int accountIDOrdinal = reader.GetOrdinal("AccountID");
            int balanceOrdinal = reader.GetOrdinal("Balance");
            int accountNameOrdinal = reader.GetOrdinal("AccountName");
            int abbreviationOrdinal = reader.GetOrdinal("Abbreviation");
            int accountTypeOrdinal = reader.GetOrdinal("AccountType");
            int sequenceNumberOrdinal = reader.GetOrdinal("SequenceNumber");
            int linkedAccountIDOrdinal = reader.GetOrdinal("LinkedAccountID");
            int isHiddenOrdinal = reader.GetOrdinal("IsHidden");

            if (reader.Read())
            {
                result.AccountID = reader.GetGuid(accountIDOrdinal);
                result.Balance = reader.GetDecimal(balanceOrdinal);
                result.AccountName = reader.GetString(accountNameOrdinal);

                if (!(reader.IsDBNull(abbreviationOrdinal)))
                {
                    result.Abbreviation = reader.GetString(abbreviationOrdinal);
                }

                result.AccountType = (AccountTypeEnum)reader.GetInt16(accountTypeOrdinal);

                result.SequenceNumber = reader.GetInt16(sequenceNumberOrdinal);

                if (!(reader.IsDBNull(linkedAccountIDOrdinal)))
                {
                    result.LinkedCategoryID = reader.GetGuid(linkedAccountIDOrdinal);
                }

                result.IsHidden = reader.GetBoolean(isHiddenOrdinal);
            }

            // The reader is closed even when no row was found.
            reader.Close();

            return result;
        }

        /// <summary>
        /// Updates the name of an existing account.
        /// </summary>
        public void UpdateAccountName()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET AccountName = @AccountName WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@AccountName", SqlDbType.NVarChar).Value = AccountName;

            command.ExecuteNonQuery();

            // A credit card's linked category carries the card's name. An account with no linked
            // category, stored as Guid.Empty, skips this second update.
            if (LinkedCategoryID != System.Guid.Empty)
            {
                // since we are reusing the command, clear the old parameters
                command.Parameters.Clear();

                // update the linked category name that has been used to hold the balance forward
                command.CommandText = "UPDATE BudgetCategory SET CategoryName = @CategoryName WHERE CategoryID = @CategoryID";
                command.Parameters.Add("@CategoryID", SqlDbType.UniqueIdentifier, 16).Value = this.LinkedCategoryID;
                command.Parameters.Add("@CategoryName", SqlDbType.NVarChar).Value = this.AccountName;

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the abbreviation for an account.
        /// </summary>
        public void UpdateAccountAbbreviation()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET Abbreviation = @Abbreviation WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            // This follows the same empty-to-NULL rule as Insert, so that reading the row back
            // gives an empty string again.
            if (Abbreviation.Length == 0)
            {
                command.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = System.DBNull.Value;
            }
            else
            {
                command.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = Abbreviation;
            }

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the IsHidden flag in the bank account table.
        /// </summary>
        public void UpdateIsHidden()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET IsHidden = @IsHidden WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = IsHidden;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the account type in the bank account table.
        /// </summary>
        public void UpdateAccountType()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET AccountType = @AccountType WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@AccountType", SqlDbType.SmallInt).Value = (short)this.AccountType;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the balance in the bank account table.
        /// </summary>
        public void UpdateBalance()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET Balance = @Balance WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@Balance", SqlDbType.Money).Value = Balance;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds an amount to the balance in the bank account table.
        /// </summary>
        public static void AddToBalance(System.Guid accountID, decimal newValue)
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET Balance = Balance + @Balance WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = accountID;
            command.Parameters.Add("@Balance", SqlDbType.Money).Value = newValue;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Gets the total cash in the checking and savings accounts.
        /// </summary>
        /// <returns>Total amount.</returns>
        public static decimal GetBankAccountTotal()
        {
            SqlCeCommand command = DataManager.GetCommand();

            decimal result = 0;

            // This sums only the account types below 3. Type 3 is the one GetAccounts drops when
            // credit cards are not shown, so those balances are left out. Hidden accounts are
            // still counted.
            command.CommandText = "SELECT SUM(Balance) FROM BankAccount WHERE AccountType < 3";
            object value = command.ExecuteScalar();

            // SUM over no rows returns DBNull, which is treated as a total of 0.
            if (value != null && value != System.DBNull.Value)
            {
                result = (decimal)value;
            }

            return result;
        }

        /// <summary>
        /// Gets account ID based on the linked category ID. This occurs with a credit card.
        /// </summary>
        /// <param name="categoryID">The unique identifier of the category.</param>
        /// <returns>Account ID of the credit card</returns>
        public static System.Guid GetCreditCardAccountForCategory(System.Guid categoryID)
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "SELECT AccountID FROM BankAccount WHERE LinkedAccountID = @LinkedAccountID";
            command.Parameters.Add("@LinkedAccountID", SqlDbType.UniqueIdentifier, 16).Value = categoryID;
            object value = command.ExecuteScalar();

            // If no account is linked to the category, Guid.Empty is returned. If several are
            // linked, ExecuteScalar returns the first row it reads.
            if (value != null && value != System.DBNull.Value)
            {
                return (System.Guid)value;
            }

            return System.Guid.Empty;
           
        }

        /// <summary>
        /// Updates the account balance.
        /// </summary>
        /// <param name="accountID">The ID of the account.</param>
        /// <param name="newValue">The new balance amount.</param>
        public static void UpdateAccountBalance(System.Guid accountID, decimal newValue)
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET Balance = @Balance WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = accountID;
            command.Parameters.Add("@Balance", SqlDbType.Money).Value = newValue;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the SequenceNumber in the bank account table.
        /// </summary>
        /// <param name="newValue">New value to save into the database.</param>
        public void UpdateSequenceNumber(short newValue)
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET SequenceNumber = @SequenceNumber WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = newValue;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the LinkedAccountID in the bank account table.
        /// </summary>
        /// <param name="newValue">New value to save into the database.</param>
        public void UpdateLinkedAccountID(System.Guid newValue)
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "UPDATE BankAccount SET LinkedAccountID = @LinkedAccountID WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = AccountID;
            command.Parameters.Add("@LinkedAccountID", SqlDbType.UniqueIdentifier).Value = newValue;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts the record into the database.
        /// </summary>
        public void Insert()
        {
            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = 
                       @"INSERT INTO BankAccount (AccountID, Balance, AccountName, Abbreviation, AccountType, SequenceNumber, IsHidden, LinkedAccountID)
                                        VALUES (@AccountID, @Balance, @AccountName, @Abbreviation, @AccountType, @SequenceNumber, @IsHidden, @LinkedAccountID)";

            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier).Value = AccountID;
            command.Parameters.Add("@Balance", SqlDbType.Money).Value = Balance;
            command.Parameters.Add("@AccountName", SqlDbType.NVarChar).Value = AccountName;
            // An empty abbreviation is stored as NULL. On reading, NULL leaves the constructor's
            // empty string in place.
            if (Abbreviation.Length == 0)
            {
                command.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = System.DBNull.Value;
            }
            else
            {
                command.Parameters.Add("@Abbreviation", SqlDbType.NVarChar).Value = Abbreviation;
            }
            // AccountType is passed as a short, the same value that GetAccounts reads back with
            // GetInt16.
            command.Parameters.Add("@AccountType", SqlDbType.SmallInt).Value = (short)this.AccountType;
            command.Parameters.Add("@SequenceNumber", SqlDbType.SmallInt).Value = SequenceNumber;
            // Every new account is inserted visible, whatever the IsHidden property holds. A
            // hidden state is only stored later through UpdateIsHidden.
            command.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = false;
            // Guid.Empty means no linked category and is stored as NULL. GetAccounts maps NULL
            // back to Guid.Empty, so the value round-trips.
            if (LinkedCategoryID == System.Guid.Empty)
            {
                command.Parameters.Add("@LinkedAccountID", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
            }
            else
            {
                command.Parameters.Add("@LinkedAccountID", SqlDbType.UniqueIdentifier).Value = LinkedCategoryID;
            }

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the record from the database.
        /// </summary>
        public void Delete()
        {
            SqlCeCommand command = DataManager.GetCommand();

            // The command is cleared here before its parameters are added.
            command.Parameters.Clear();

            command.CommandText = "DELETE FROM BankAccount WHERE AccountID = @AccountID";
            command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier).Value = this.AccountID;

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Gets the next available sequence number.
        /// </summary>
        /// <returns>Next available sequence number.</returns>
        public static short GetNextSequenceNumber()
        {
            short result = 0;

            SqlCeCommand command = DataManager.GetCommand();

            command.CommandText = "SELECT MAX(SequenceNumber) FROM BankAccount";
            object value = command.ExecuteScalar();

            // MAX returns DBNull on an empty table, so the first account gets 0. Otherwise the
            // result is one past the current highest value, so maximums of 0, 1 and 4 give 5. A
            // maximum of short.MaxValue would wrap to a negative number in this unchecked cast.
            if (value != null && value != System.DBNull.Value)
            {
                result = (short)(1 + (short)value);
            }

            return result;
        }

        /// <summary>
        /// Adds a balance forward transaction for each account as of the start of the year after the archive year.
        /// </summary>
        /// <param name="archiveYear">Archive transactions with dates that are less than or equal to this year.</param>
        public static void TruncateFile(short archiveYear)
        {
            // Balances are carried forward to the first day of the year after the archive year, so
            // for an archiveYear of 2019 the cutoff is 1 January 2020. Everything dated strictly
            // before that instant is summed, and the balance forward transaction is dated at the
            // cutoff itself, so it falls on the kept side.
            System.DateTime cutoffDate = new System.DateTime(archiveYear + 1, 1, 1);

            SqlCeCommand command = DataManager.GetCommand();

            // Credit cards and hidden accounts are included so that every account gets a balance
            // forward row, even one that is no longer shown.
            List<BankAccount> accountList = GetAccounts(true, true);

            foreach (BankAccount account in accountList)
            {
                // coalesce the value to 0 if there are no results
                decimal balanceForward = 0;

                // One command is reused for every account in the loop, so the previous account's
                // parameters must be cleared before the same names are added again.
                command.Parameters.Clear();

                // This is the sum of all of the account's transaction elements dated before the
                // cutoff. Moving the comparison to "<=" would also count anything stamped exactly
                // at midnight on the cutoff date, which includes a balance forward from an earlier
                // run.
                command.CommandText = @"SELECT SUM(TransactionElement.Amount) 
                                FROM FinancialTransaction INNER JOIN
                                     TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN
                                     BankAccount ON TransactionElement.AccountID = BankAccount.AccountID
                                WHERE TransactionElement.AccountID = @AccountID AND (FinancialTransaction.TransactionDate < @CutoffDate)";

                command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = account.AccountID;
                command.Parameters.Add("@CutoffDate", SqlDbType.DateTime).Value = cutoffDate;

                object value = command.ExecuteScalar();

                // SUM returns DBNull when the account has no elements before the cutoff. In that
                // case the balance forward stays 0, and a zero amount row is still written for the
                // account.
                if (value != null && value != System.DBNull.Value)
                {
                    balanceForward = (decimal)value;
                }

                // A new system transaction and a single element at sequence 0 are written for each
                // account. This method only adds rows and deletes nothing, so running it twice for
                // the same year doubles the carried balance.
                FinancialTransaction transaction = new FinancialTransaction();
                transaction.Description = StringManager.GetString("txtBalanceForward");
                transaction.TransactionType = TransactionTypeEnum.System;
                transaction.TransactionDate = cutoffDate;
                transaction.InsertIntoDatabase();

                TransactionElement element = new TransactionElement();
                // The element must be built after InsertIntoDatabase so that it refers to the
                // transaction's identifier as it was saved.
                element.TransactionID = transaction.TransactionID;
                element.AccountID = account.AccountID;
                element.Amount = balanceForward;
                element.SequenceNumber = 0;
                element.InsertIntoDatabase();
            }
        }

        /// <summary>
        /// Recalculates the bank account balances from scratch.
        /// </summary>
        public static void FixBalances()
        {
            SqlCeCommand command = DataManager.GetCommand();

            // Every account, including hidden accounts and credit cards, is recalculated.
            List<BankAccount> accountList = GetAccounts(true, true);

            foreach (BankAccount account in accountList)
            {
                // coalesce the value to 0 if there are no results

                decimal balance = 0;

                // The command is shared across the loop, so the previous @AccountID has to be
                // cleared before it is added again.
                command.Parameters.Clear();

                // The balance is the sum of every element for the account, with no date limit.
                // After archiving, this total includes the balance forward row that stands in for
                // the older years.
                command.CommandText = @"SELECT SUM(TransactionElement.Amount) 
                                FROM FinancialTransaction INNER JOIN
                                     TransactionElement ON FinancialTransaction.TransactionID = TransactionElement.TransactionID INNER JOIN
                                     BankAccount ON TransactionElement.AccountID = BankAccount.AccountID
                                WHERE TransactionElement.AccountID = @AccountID";

                command.Parameters.Add("@AccountID", SqlDbType.UniqueIdentifier, 16).Value = account.AccountID;

                object value = command.ExecuteScalar();

                if (value != null && value != System.DBNull.Value)
                {
                    balance = (decimal)value;
                }

                // An account with no elements is set to 0 rather than left at its stored value.
                account.Balance = balance;
                account.UpdateBalance();
            }
        }

        #endregion
    }
}
