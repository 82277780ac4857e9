/*
 * Tests BankAccount against a budget file whose seeded accounts are Cash and Checking Account. It
 * covers a round trip through each update method and Delete, the list filters for credit cards and
 * hidden accounts, the total that leaves credit cards out, and FixBalances rebuilding balances
 * from posted lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    public class BankAccountTests : BudgetFile
    {
        [Fact]
        public void AccountRoundTripsAndEachFieldUpdates()
        {
            BankAccount account = new BankAccount();
            account.AccountName = "Savings";
            account.Balance = 12.34m;
            // With only the two seeded accounts present, the next number is 2, which the read-back
            // below expects.
            account.SequenceNumber = BankAccount.GetNextSequenceNumber();
            account.Insert();
            BankAccount read = BankAccount.GetAccount(account.AccountID);
            // A new account reads back with an empty abbreviation, no linked category and not
            // hidden, and its SequenceNumber comes back as a short.
            Assert.Equal(new object[] { "Savings", 12.34m, (short)2, string.Empty, Guid.Empty, false },
                new object[] { read.AccountName, read.Balance, read.SequenceNumber, read.Abbreviation, read.LinkedCategoryID, read.IsHidden });

            BudgetCategory linked = new BudgetCategory("Savings", CategoryTypeEnum.Fixed, 1);
            linked.Insert();
            account.AccountName = "Visa";
            account.Abbreviation = "VS";
            account.AccountType = AccountTypeEnum.Credit;
            account.IsHidden = true;
            account.Balance = -5m;
            account.UpdateLinkedAccountID(linked.CategoryID);
            account.LinkedCategoryID = linked.CategoryID;
            account.UpdateAccountName();
            account.UpdateAccountAbbreviation();
            account.UpdateAccountType();
            account.UpdateIsHidden();
            // UpdateBalance stores -5, and AddToBalance below adds 1.5 to the stored value, so the
            // read-back gives -3.5.
            account.UpdateBalance();
            account.UpdateSequenceNumber(7);
            BankAccount.AddToBalance(account.AccountID, 1.5m);
            read = BankAccount.GetAccount(account.AccountID);
            Assert.Equal(new object[] { "Visa", "VS", AccountTypeEnum.Credit, true, -3.5m, (short)7, linked.CategoryID },
                new object[] { read.AccountName, read.Abbreviation, read.AccountType, read.IsHidden, read.Balance, read.SequenceNumber, read.LinkedCategoryID });
            // The category was created as Savings, so this shows that renaming the account renamed
            // its linked category too.
            Assert.Equal("Visa", BudgetCategory.GetCategory(linked.CategoryID).CategoryName);
            // The account is Credit and linked to this category, so it is found as the category's
            // credit card.
            Assert.Equal(account.AccountID, BankAccount.GetCreditCardAccountForCategory(linked.CategoryID));

            // UpdateAccountBalance overwrites rather than adds, so -3.5 becomes 9.
            BankAccount.UpdateAccountBalance(account.AccountID, 9m);
            Assert.Equal(9m, BankAccount.GetAccount(account.AccountID).Balance);
            // An empty abbreviation is stored and read back as an empty string, not null.
            account.Abbreviation = string.Empty;
            account.UpdateAccountAbbreviation();
            Assert.Equal(string.Empty, BankAccount.GetAccount(account.AccountID).Abbreviation);

            account.Delete();
            // GetAccount on a deleted ID still returns an object, but its AccountID differs from
            // the one asked for and its SequenceNumber is -1.
            BankAccount missing = BankAccount.GetAccount(account.AccountID);
            Assert.NotEqual(account.AccountID, missing.AccountID);
            Assert.Equal(-1, missing.SequenceNumber);
            // Once the card is deleted, the category has no credit card and Guid.Empty comes back.
            Assert.Equal(Guid.Empty, BankAccount.GetCreditCardAccountForCategory(linked.CategoryID));
        }

        [Fact]
        public void ListsFilterCreditCardsAndHiddenAccounts()
        {
            AddAccount("Visa", AccountTypeEnum.Credit, false, 10m);
            AddAccount("Old savings", AccountTypeEnum.Unknown, true, 20m);
            // The first argument lets credit cards in and the second lets hidden accounts in; with
            // both false, only the two seeded accounts remain.
            Assert.Equal(new[] { "Cash", "Checking Account", "Visa", "Old savings" }, Names(BankAccount.GetAccounts(true, true)));
            Assert.Equal(new[] { "Cash", "Checking Account", "Visa" }, Names(BankAccount.GetAccounts(true, false)));
            Assert.Equal(new[] { "Cash", "Checking Account", "Old savings" }, Names(BankAccount.GetAccounts(false, true)));
            Assert.Equal(new[] { "Cash", "Checking Account" }, Names(BankAccount.GetAccounts(false, false)));
        }

        [Fact]
        public void TotalCountsAllButCreditCards()
        {
            Assert.Equal(0m, BankAccount.GetBankAccountTotal());
            BankAccount.AddToBalance(DataManager.CashAccountID, 100m);
            AddAccount("Visa", AccountTypeEnum.Credit, false, 10m);
            AddAccount("Old savings", AccountTypeEnum.Unknown, true, 20.25m);
            // Cash's 100 plus the hidden account's 20.25 gives 120.25, so hidden accounts count
            // and the Visa's 10 does not.
            Assert.Equal(120.25m, BankAccount.GetBankAccountTotal());
            // Every account is deleted, seeded ones included, which leaves the total at 0 and the
            // next sequence number at 0.
            foreach (BankAccount account in BankAccount.GetAccounts(true, true))
            {
                account.Delete();
            }
            Assert.Equal(0m, BankAccount.GetBankAccountTotal());
            Assert.Equal(0, BankAccount.GetNextSequenceNumber());
        }

        [Fact]
        public void FixBalancesSumsEachAccountsLines()
        {
            // Two lines are posted to cash with no category, 100 and -30, and both stored balances
            // are then set to 5 so that FixBalances has to overwrite them.
            Post(DateTime.Today, TransactionTypeEnum.Unknown, DataManager.CashAccountID, Guid.Empty, 100m);
            Post(DateTime.Today, TransactionTypeEnum.Unknown, DataManager.CashAccountID, Guid.Empty, -30m);
            BankAccount.UpdateAccountBalance(DataManager.CashAccountID, 5m);
            BankAccount.UpdateAccountBalance(DataManager.PrimaryCheckingAccountID, 5m);
            // FixBalances puts back the sum of each account's lines: 100 - 30 = 70 for cash, and 0
            // for checking, which has none.
            BankAccount.FixBalances();
            Assert.Equal(70m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);
            Assert.Equal(0m, BankAccount.GetAccount(DataManager.PrimaryCheckingAccountID).Balance);
        }

        /// <summary>
        /// Names are kept in the order GetAccounts returns them, so the assertions check order as
        /// well as membership.
        /// </summary>
        private static string[] Names(List<BankAccount> accounts)
        {
            return accounts.Select(a => a.AccountName).ToArray();
        }
    }
}
