/*
 * Checks what a newly created budget file holds: the tables, the single summary row with its
 * starting values, the two seeded accounts and the two fixed categories, all with zero balances.
 * It also checks that a second file with the same name cannot be created. A separate class checks
 * the resource string lookup, which needs no file.
 */
using System;
using System.Collections.Generic;
using TeltaTec.BusinessRules;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    public class BudgetSetupTests : BudgetFile
    {
        [Fact]
        public void NewFileHoldsTheSeededRowsAndCannotBeMadeTwice()
        {
            Assert.True(System.IO.File.Exists(DataFolder + this.Name + ".sdf"));
            // Each count only proves that the table exists, because the query would throw on a
            // missing table.
            foreach (string table in new[] { "BankAccount", "BudgetCategory", "FinancialTransaction", "IncomeSource", "TransactionElement" })
            {
                Scalar("SELECT COUNT(*) FROM " + table);
            }
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SummaryData")));
            Assert.Equal((short)1, Scalar("SELECT Fileversion FROM SummaryData"));
            Assert.Equal((short)1, Scalar("SELECT LastSetupStepCompleted FROM SummaryData"));
            // The archive year starts as the year before the current one, and the last backup date
            // is today, so no backup is due at once.
            Assert.Equal((short)(DateTime.Today.Year - 1), Scalar("SELECT ArchiveYear FROM SummaryData"));
            Assert.Equal(DateTime.Today, SummaryData.GetData().LastBackup);

            List<BankAccount> accounts = BankAccount.GetAccounts(true, true);
            Assert.Equal(new[] { "Cash", "Checking Account" }, accounts.ConvertAll(a => a.AccountName));
            // The seeded rows carry the fixed IDs that DataManager exposes, which other tests use
            // as known accounts and categories.
            Assert.Equal(new[] { DataManager.CashAccountID, DataManager.PrimaryCheckingAccountID }, accounts.ConvertAll(a => a.AccountID));
            Assert.Equal(new short[] { 0, 1 }, accounts.ConvertAll(a => (short)a.AccountType));
            List<BudgetCategory> categories = BudgetCategory.GetCategories(true);
            Assert.Equal(new[] { "Income", "Unallocated funds" }, categories.ConvertAll(c => c.CategoryName));
            Assert.Equal(new[] { DataManager.IncomeCategoryID, DataManager.UnallocatedCategoryID }, categories.ConvertAll(c => c.CategoryID));
            // Income at 0 and Unallocated funds at 9999 bracket the sequence numbers given to user
            // categories.
            Assert.Equal(new short[] { 0, 9999 }, categories.ConvertAll(c => c.SequenceNumber));
            Assert.All(accounts, a => Assert.Equal(0m, a.Balance));
            Assert.All(categories, c => Assert.Equal(0m, c.Balance));

            // The file already exists under this name, so creating it again throws.
            Assert.ThrowsAny<Exception>(() => BudgetSetup.CreateNewDataFile(this.Name));
        }
    }

    /// <summary>
    /// Does not derive from BudgetFile, because string lookup needs no data file.
    /// </summary>
    public class StringManagerTests
    {
        [Fact]
        public void GivesTheTextOfAKnownIdAndNullForAnUnknownOne()
        {
            Assert.Equal("Income", StringManager.GetString("txtIncome"));
            // An unknown ID gives null rather than an empty string or an exception.
            Assert.Null(StringManager.GetString("txtNoSuchString"));
        }
    }
}
