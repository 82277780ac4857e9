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
            List<BankAccount> accounts = BankAccount.GetAccounts(true, true);
            Assert.Equal(new[] { "Cash", "Checking Account" }, accounts.ConvertAll(a => a.AccountName));
            Assert.Equal(new short[] { 0, 1 }, accounts.ConvertAll(a => (short)a.AccountType));
            List<BudgetCategory> categories = BudgetCategory.GetCategories(true);
            Assert.Equal(new[] { "Income", "Unallocated funds" }, categories.ConvertAll(c => c.CategoryName));
            Assert.Equal(DataManager.UnallocatedCategoryID, categories[1].CategoryID);
            Assert.Equal(9999, categories[1].SequenceNumber);
            Assert.Equal(DateTime.Today, SummaryData.GetData().LastBackup);
            Assert.ThrowsAny<Exception>(() => BudgetSetup.CreateNewDataFile(this.Name));
        }
    }
}
