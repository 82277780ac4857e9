/*
 * Tests year-end archiving. Three postings to cash and Income fall on either side of the 2024/2025
 * boundary. After ArchiveBackup and the four TruncateFile calls for 2024, the test checks three
 * things: the archive file exists, the 2024 lines collapse into one Balance Forward line, and the
 * balances survive FixBalances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    public class ArchiveTests : BudgetFile
    {
        [Fact]
        public void YearEndArchiveCarriesTheBalancesForward()
        {
            Guid cash = DataManager.CashAccountID;
            Guid income = DataManager.IncomeCategoryID;
            TransactionElement old = Post(new DateTime(2024, 6, 1), TransactionTypeEnum.Unknown, cash, income, 100m);
            // At 23:00 on 31 December the posting still falls in 2024, so this -30 folds into the
            // carried balance: 100 - 30 = 70.
            Post(new DateTime(2024, 12, 31, 23, 0, 0), TransactionTypeEnum.Unknown, cash, income, -30m);
            // Dated after the year end, this 5 stays as its own line and takes the balance to 75.
            Post(new DateTime(2025, 1, 2), TransactionTypeEnum.Unknown, cash, income, 5m);

            // The copy in Archives is made before the truncations change the file.
            DataManager.ArchiveBackup(2024);
            BankAccount.TruncateFile(2024);
            BudgetCategory.TruncateFile(2024);
            TransactionElement.TruncateFile(2024);
            FinancialTransaction.TruncateFile(2024);

            Assert.True(File.Exists(DataFolder + "Archives/" + this.Name + " 2024.sdf"));
            List<AccountTransactionElement> register = AccountTransactionElement.GetAccountTransactions(cash);
            Assert.Equal(new[] { "Balance Forward", "Shop" }, register.Select(e => e.Description));
            // The Balance Forward line is dated the first day of the kept year, 1 January 2025.
            Assert.Equal(new[] { new DateTime(2025, 1, 1), new DateTime(2025, 1, 2) }, register.Select(e => e.TransactionDate));
            Assert.Equal(new[] { 70m, 75m }, register.Select(e => e.BalanceAmount));
            Assert.Equal(TransactionTypeEnum.System, register[0].TransactionType);
            // Each posting went to both cash and Income, so the category shows the same 70 and 75.
            Assert.Equal(new[] { 70m, 75m }, CategoryTransactionElement.GetCategoryTransactions(income).Select(e => e.BalanceAmount));
            // Checking had no 2024 lines, yet it still ends up with one line, with nothing in.
            Assert.Equal(0m, Assert.Single(AccountTransactionElement.GetAccountTransactions(DataManager.PrimaryCheckingAccountID)).InAmount);
            // The archived transaction's row remains with its description blanked, while all its
            // elements are gone.
            Assert.Equal(string.Empty, FinancialTransaction.GetTransaction(old.TransactionID).Description);
            Assert.Empty(TransactionElement.GetElementsForTransaction(old.TransactionID));

            // Each balance is recomputed from the remaining lines, so 75 shows that the carried 70
            // plus the 5 is kept.
            BankAccount.FixBalances();
            BudgetCategory.FixBalances();
            Assert.Equal(75m, BankAccount.GetAccount(cash).Balance);
            Assert.Equal(75m, BudgetCategory.GetCategory(income).Balance);
        }
    }
}
