/*
 * Exercises the transaction data layer against a real file: header rows and their field updates,
 * lines and their order, deletion with balance reversal, the payee list and the running-balance
 * registers for accounts and categories. Lines are usually written through BudgetFile.Post, which
 * moves the account and category balances. Lines inserted directly, with their own sequence
 * numbers, test ordering without moving any balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    public class TransactionTests : BudgetFile
    {
        /// <summary>
        /// These are the fixed IDs of the seeded Cash account and Income category, which are the
        /// same in every new file.
        /// </summary>
        private static readonly Guid Cash = DataManager.CashAccountID;
        private static readonly Guid Income = DataManager.IncomeCategoryID;

        [Fact]
        public void TransactionRoundTripsAndEachFieldUpdates()
        {
            FinancialTransaction transaction = new FinancialTransaction();
            transaction.TransactionDate = new DateTime(2026, 5, 4, 10, 30, 0);
            transaction.Description = "Grocer";
            transaction.TransactionType = TransactionTypeEnum.Transfer;
            transaction.InsertIntoDatabase();
            FinancialTransaction read = FinancialTransaction.GetTransaction(transaction.TransactionID);
            // Fields that were never set read back as an empty comment, a zero tax amount, false,
            // and DateTime.MinValue.
            Assert.Equal(new object[] { new DateTime(2026, 5, 4, 10, 30, 0), "Grocer", string.Empty, 0m, false, DateTime.MinValue, TransactionTypeEnum.Transfer },
                new object[] { read.TransactionDate, read.Description, read.Comment, read.TaxAmount, read.IncludedInUpdate, read.LastUpdate, read.TransactionType });
            // In the table, those unset fields are stored as NULL; the read converts them to the
            // defaults above.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM FinancialTransaction WHERE Comment IS NULL AND TaxAmount IS NULL AND LastUpdate IS NULL")));

            transaction.Comment = "milk";
            transaction.Description = "Dairy";
            transaction.TransactionDate = new DateTime(2026, 5, 5);
            transaction.TransactionType = TransactionTypeEnum.SpecialTransfer;
            transaction.TaxAmount = 1.23m;
            transaction.UpdateComment();
            transaction.UpdateDescription();
            transaction.UpdateTransactionDate();
            transaction.UpdateTransactionType();
            transaction.UpdateTaxAmount();
            read = FinancialTransaction.GetTransaction(transaction.TransactionID);
            Assert.Equal(new object[] { "milk", "Dairy", new DateTime(2026, 5, 5), TransactionTypeEnum.SpecialTransfer, 1.23m },
                new object[] { read.Comment, read.Description, read.TransactionDate, read.TransactionType, read.TaxAmount });

            // An unknown ID gives an empty transaction rather than null, so an empty description
            // is the sign that nothing was found.
            FinancialTransaction missing = FinancialTransaction.GetTransaction(Guid.NewGuid());
            Assert.Equal(string.Empty, missing.Description);
        }

        [Fact]
        public void LinesRoundTripInSequenceAndUpdate()
        {
            TransactionElement first = Post(DateTime.Today, TransactionTypeEnum.Unknown, Cash, Income, 100m);
            TransactionElement second = new TransactionElement();
            second.TransactionID = first.TransactionID;
            second.AccountID = Cash;
            second.Amount = -12.34m;
            second.Comment = "change";
            // Post gave the first line sequence 1, so this line with sequence 0 is listed before
            // it.
            second.SequenceNumber = 0;
            second.InsertIntoDatabase();
            List<TransactionElement> lines = TransactionElement.GetElementsForTransaction(first.TransactionID);
            Assert.Equal(new[] { second.ElementID, first.ElementID }, lines.Select(e => e.ElementID));
            // A line inserted without a category reads back with Guid.Empty.
            Assert.Equal(new object[] { Guid.Empty, "change", -12.34m }, new object[] { lines[0].CategoryID, lines[0].Comment, lines[0].Amount });

            second.CategoryID = Income;
            second.Amount = 5m;
            second.Comment = string.Empty;
            second.SequenceNumber = 3;
            // UpdateAll writes category, amount, comment and sequence together, and the account is
            // left as it was.
            second.UpdateAll();
            TransactionElement read = TransactionElement.GetElement(second.ElementID);
            Assert.Equal(new object[] { Income, 5m, string.Empty, (short)3, Cash }, new object[] { read.CategoryID, read.Amount, read.Comment, read.SequenceNumber, read.AccountID });

            second.Amount = 6m;
            second.UpdateAmount();
            second.AccountID = DataManager.PrimaryCheckingAccountID;
            second.UpdateAccountID();
            read = TransactionElement.GetElement(second.ElementID);
            Assert.Equal(new object[] { 6m, DataManager.PrimaryCheckingAccountID }, new object[] { read.Amount, read.AccountID });
            // UpdateLinkedCategory sets the category and the amount in one call, by element ID.
            TransactionElement.UpdateLinkedCategory(second.ElementID, DataManager.UnallocatedCategoryID, 7m);
            read = TransactionElement.GetElement(second.ElementID);
            Assert.Equal(new object[] { DataManager.UnallocatedCategoryID, 7m }, new object[] { read.CategoryID, read.Amount });

            TransactionElement.RemoveElementFromDatabase(second.ElementID);
            // A removed element reads back with sequence -1, which is how a missing line shows.
            Assert.Equal(-1, TransactionElement.GetElement(second.ElementID).SequenceNumber);
            // Cash still holds the 100 from Post, because the lines inserted and changed directly
            // never moved any balance.
            Assert.Equal(100m, BankAccount.GetAccount(Cash).Balance);
        }

        [Fact]
        public void DeletingATransactionTakesItsLinesOffTheBalances()
        {
            TransactionElement kept = Post(DateTime.Today, TransactionTypeEnum.Unknown, Cash, Income, 40m);
            TransactionElement line = Post(DateTime.Today, TransactionTypeEnum.Unknown, Cash, Income, 100m);
            // Deleting the transaction takes its 100 off both Cash and Income, leaving the 40 from
            // the other post, and removes its lines and header.
            FinancialTransaction.DeleteTransaction(line.TransactionID);
            Assert.Equal(40m, BankAccount.GetAccount(Cash).Balance);
            Assert.Equal(40m, BudgetCategory.GetCategory(Income).Balance);
            Assert.Empty(TransactionElement.GetElementsForTransaction(line.TransactionID));
            Assert.Equal(string.Empty, FinancialTransaction.GetTransaction(line.TransactionID).Description);
            Assert.Single(TransactionElement.GetElementsForTransaction(kept.TransactionID));
        }

        [Fact]
        public void PayeeListIsDistinctSortedAndLeavesOutRebalancing()
        {
            foreach (string payee in new[] { "Grocer", "Baker", "Grocer", "apple" })
            {
                Describe(Post(DateTime.Today, TransactionTypeEnum.Unknown, Cash, Guid.Empty, 1m), payee);
            }
            // This transaction keeps the description "Shop", so leaving "Shop" out of the list
            // shows that rebalancing transactions are skipped.
            Post(DateTime.Today, TransactionTypeEnum.HiddenForRebalancing, Cash, Guid.Empty, 1m);
            // Duplicates are merged and the order ignores case, so "apple" comes before "Baker".
            Assert.Equal(new[] { "apple", "Baker", "Grocer" }, FinancialTransaction.GetPayeeList());
            // The call also stores the result in the static PayeeList.
            Assert.Equal(new[] { "apple", "Baker", "Grocer" }, FinancialTransaction.PayeeList);
            FinancialTransaction.AddToPayeeList("Butcher");
            // A new payee is appended at the end without re-sorting, and one already present is
            // not added again.
            Assert.Equal(new[] { "apple", "Baker", "Grocer", "Butcher" }, FinancialTransaction.AddToPayeeList("Baker"));
            // Reading the list again from the file drops "Butcher", since no transaction has that
            // description.
            Assert.Equal(new[] { "apple", "Baker", "Grocer" }, FinancialTransaction.GetPayeeList());
        }

        [Fact]
        public void RegistersRunTheirBalancesByDateThenSequence()
        {
            TransactionElement deposit = Post(new DateTime(2026, 1, 1), TransactionTypeEnum.Unknown, Cash, Income, 100m);
            TransactionElement spending = Post(new DateTime(2026, 1, 2), TransactionTypeEnum.Unknown, Cash, Income, -30m);
            TransactionElement refund = new TransactionElement();
            refund.TransactionID = spending.TransactionID;
            refund.AccountID = Cash;
            refund.CategoryID = Income;
            refund.Amount = 10m;
            refund.SequenceNumber = 0;
            // The refund belongs to the same transaction as the spending but has sequence 0, so it
            // sorts ahead of the spending line on the same date.
            refund.InsertIntoDatabase();

            List<AccountTransactionElement> account = AccountTransactionElement.GetAccountTransactions(Cash);
            Assert.Equal(new[] { deposit.ElementID, refund.ElementID, spending.ElementID }, account.Select(e => e.ElementID));
            // Running balance by date, then sequence: 100, then 100 + 10 = 110, then 110 - 30 =
            // 80.
            Assert.Equal(new[] { 100m, 110m, 80m }, account.Select(e => e.BalanceAmount));
            // Negative amounts appear as positive Out figures and positive ones as In, with the
            // other column at 0.
            Assert.Equal(new[] { 0m, 0m, 30m }, account.Select(e => e.OutAmount));
            Assert.Equal(new[] { 100m, 10m, 0m }, account.Select(e => e.InAmount));
            Assert.Equal(new DateTime(2026, 1, 2), account[2].TransactionDate);
            // This looks up by transaction ID and returns that transaction's line, with the
            // header's description "Shop".
            AccountTransactionElement single = AccountTransactionElement.GetAccountTransactionElement(deposit.TransactionID);
            Assert.Equal(new object[] { deposit.ElementID, 100m, "Shop" }, new object[] { single.ElementID, single.BalanceAmount, single.Description });
            // Within a single transaction, the balance runs over its own lines only: 10 - 30 =
            // -20.
            Assert.Equal(-20m, AccountTransactionElement.GetElementsForTransaction(spending.TransactionID).Last().BalanceAmount);

            List<CategoryTransactionElement> category = CategoryTransactionElement.GetCategoryTransactions(Income);
            Assert.Equal(new[] { 100m, 110m, 80m }, category.Select(e => e.BalanceAmount));
            List<CategoryTransactionElement> lines = CategoryTransactionElement.GetElementsForTransaction(spending.TransactionID);
            Assert.Equal(new[] { refund.ElementID, spending.ElementID }, lines.Select(e => e.ElementID));
            Assert.Equal(-20m, lines[1].BalanceAmount);
            // Built from a category register line, the copy keeps the amount and the category, and
            // its account is Guid.Empty.
            TransactionElement netted = new TransactionElement(lines[1]);
            Assert.Equal(new object[] { -30m, Guid.Empty, Income }, new object[] { netted.Amount, netted.AccountID, netted.CategoryID });
        }

        /// <summary>
        /// Changes the header's description so that each posted line gets its own payee name.
        /// </summary>
        private static void Describe(TransactionElement line, string description)
        {
            FinancialTransaction transaction = FinancialTransaction.GetTransaction(line.TransactionID);
            transaction.Description = description;
            transaction.UpdateDescription();
        }
    }
}
