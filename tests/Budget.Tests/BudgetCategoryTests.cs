/*
 * Drives the category data layer against a real budget file and checks every change by reading the
 * row back with GetCategory, not by trusting the object in memory. The tests cover the default
 * values of a new row, each single-field update, the list queries, the sample set and the weekly
 * allocation maths. They also cover the allocation run over all categories and the rebuilding of
 * balances from transaction lines. Posting goes through BudgetFile.Post, so category balances move
 * the way the program moves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    /// <summary>
    /// Each test gets a new file from BudgetFile, so the only categories present at the start are
    /// Income and Unallocated funds.
    /// </summary>
    public class BudgetCategoryTests : BudgetFile
    {
        [Fact]
        public void CategoryRoundTripsAndEachFieldUpdates()
        {
            // The parameterless constructor and InsertNewCategory give the stored defaults that
            // the next assertion pins down.
            BudgetCategory fresh = new BudgetCategory();
            fresh.InsertNewCategory();
            BudgetCategory read = BudgetCategory.GetCategory(fresh.CategoryID);
            // An allocation limit of -1 is the "no limit" value; the allocation test later sets it
            // back to -1 to lift the cap.
            Assert.Equal(new object[] { "New Category", (short)1, 0m, 0m, (short)0, -1m, 0m, true },
                new object[] { read.CategoryName, read.SequenceNumber, read.Allocation, read.FixedAmount, read.TimesPerYear, read.AllocationLimit, read.EstimatedWeeklyAmount, read.ClearIfNegative });
            // The new row took sequence 1, so the next is 2; Unallocated funds at 9999 does not
            // push the number up.
            Assert.Equal(2, BudgetCategory.GetNextSequenceNumber());

            BudgetCategory full = new BudgetCategory("Rent", CategoryTypeEnum.Fixed, 2);
            full.Abbreviation = "RT";
            full.Allocation = 5m;
            full.FixedAmount = 100m;
            full.TimesPerYear = 12;
            full.AllocationLimit = 50m;
            full.Comment = "flat";
            full.ClearIfNegative = false;
            full.EstimatedWeeklyAmount = 20m;
            full.IsHidden = true;
            // Insert, unlike InsertNewCategory, stores every field that was set beforehand,
            // including the type given to the constructor.
            full.Insert();
            read = BudgetCategory.GetCategory(full.CategoryID);
            Assert.Equal(new object[] { "RT", 5m, 100m, (short)12, 50m, "flat", false, 20m, true, CategoryTypeEnum.Fixed },
                new object[] { read.Abbreviation, read.Allocation, read.FixedAmount, read.TimesPerYear, read.AllocationLimit, read.Comment, read.ClearIfNegative, read.EstimatedWeeklyAmount, read.IsHidden, read.CategoryType });

            fresh.CategoryName = "Food";
            fresh.Abbreviation = "FD";
            fresh.Comment = "weekly shop";
            fresh.IsHidden = true;
            fresh.FixedAmount = 60m;
            fresh.EstimatedWeeklyAmount = 15m;
            fresh.TimesPerYear = 4;
            // The balance is written directly and then moved by AddToBalance: 12.34 + (-2.34)
            // reads back as 10.
            fresh.Balance = 12.34m;
            fresh.UpdateCategoryName();
            fresh.UpdateAbbreviation();
            fresh.UpdateComment();
            fresh.UpdateIsHidden();
            fresh.UpdateFixedAmount();
            fresh.UpdateEstimatedWeeklyAmount();
            fresh.UpdateTimesPerYear();
            fresh.UpdateBalance();
            // UpdateSequenceNumber takes the new number as an argument rather than reading a
            // property.
            fresh.UpdateSequenceNumber(8);
            BudgetCategory.AddToBalance(fresh.CategoryID, -2.34m);
            read = BudgetCategory.GetCategory(fresh.CategoryID);
            Assert.Equal(new object[] { "Food", "FD", "weekly shop", true, 60m, 15m, (short)4, 10m, (short)8 },
                new object[] { read.CategoryName, read.Abbreviation, read.Comment, read.IsHidden, read.FixedAmount, read.EstimatedWeeklyAmount, read.TimesPerYear, read.Balance, read.SequenceNumber });

            fresh.FixedAmount = 70m;
            fresh.TimesPerYear = 2;
            // The fixed and variable allocation updates each write their own group of fields, so
            // changing FixedAmount and TimesPerYear before one call and EstimatedWeeklyAmount
            // before the other stores all three.
            fresh.UpdateFixedAllocationData();
            fresh.EstimatedWeeklyAmount = 16m;
            fresh.UpdateVariableAllocationData();
            read = BudgetCategory.GetCategory(fresh.CategoryID);
            Assert.Equal(new object[] { 70m, (short)2, 16m }, new object[] { read.FixedAmount, read.TimesPerYear, read.EstimatedWeeklyAmount });

            // The Clear methods reset the stored value to zero, and empty strings for abbreviation
            // and comment read back as empty.
            fresh.ClearFixedAmount();
            fresh.ClearTimesPerYear();
            fresh.Abbreviation = string.Empty;
            fresh.Comment = string.Empty;
            fresh.UpdateAbbreviation();
            fresh.UpdateComment();
            read = BudgetCategory.GetCategory(fresh.CategoryID);
            Assert.Equal(new object[] { 0m, (short)0, string.Empty, string.Empty }, new object[] { read.FixedAmount, read.TimesPerYear, read.Abbreviation, read.Comment });

            // Changing the type also rewrites ClearIfNegative: Personal turns it off and Variable
            // turns it back on.
            fresh.CategoryType = CategoryTypeEnum.Personal;
            fresh.UpdateCategoryType();
            Assert.False(BudgetCategory.GetCategory(fresh.CategoryID).ClearIfNegative);
            fresh.CategoryType = CategoryTypeEnum.Variable;
            fresh.UpdateCategoryType();
            read = BudgetCategory.GetCategory(fresh.CategoryID);
            Assert.True(read.ClearIfNegative);
            Assert.Equal(CategoryTypeEnum.Variable, read.CategoryType);

            fresh.Delete();
            // Reading a deleted or unknown ID gives an empty category rather than null or an
            // exception, so an empty name is the sign that the row is gone.
            Assert.Equal(string.Empty, BudgetCategory.GetCategory(fresh.CategoryID).CategoryName);
        }

        [Fact]
        public void ListsLeaveOutHiddenAndNegativeBalancesOnlyThoseToClear()
        {
            // AddCategory takes numbers in sequence, which fixes the list order between Income (0)
            // and Unallocated funds (9999).
            AddCategory("Food", CategoryTypeEnum.Variable, -10m, false);
            AddCategory("Old", CategoryTypeEnum.Variable, -10m, true);
            AddCategory("Pocket", CategoryTypeEnum.Personal, -10m, false);
            AddCategory("Rent", CategoryTypeEnum.Fixed, 10m, false);
            Assert.Equal(new[] { "Income", "Food", "Old", "Pocket", "Rent", "Unallocated funds" }, Names(BudgetCategory.GetCategories(true)));
            // Passing false leaves out the hidden category "Old".
            Assert.Equal(new[] { "Income", "Food", "Pocket", "Rent", "Unallocated funds" }, Names(BudgetCategory.GetCategories(false)));
            // "Old" is hidden, "Pocket" is Personal with ClearIfNegative off, and "Rent" is
            // positive, so Food is the only one that remains.
            Assert.Equal(new[] { "Food" }, Names(BudgetCategory.GetCategoriesWithNegativeBalances()));
        }

        [Fact]
        public void SampleCategoriesAreTheThirtyThreeNamedFromTheResources()
        {
            List<BudgetCategory> samples = BudgetCategory.GetSampleCategories();
            // The samples are numbered 1 to 33 with no gaps, and their names come from the string
            // resources, so none are empty.
            Assert.Equal(Enumerable.Range(1, 33).Select(i => (short)i), samples.Select(c => c.SequenceNumber));
            Assert.Equal("Mortgage / Rent", samples[0].CategoryName);
            Assert.Equal(CategoryTypeEnum.Fixed, samples[0].CategoryType);
            Assert.Equal("Professional", samples[32].CategoryName);
            Assert.All(samples, c => Assert.False(string.IsNullOrEmpty(c.CategoryName)));
        }

        [Fact]
        public void FixedAllocationSpreadsTheYearlyCostOverFiftyTwoWeeks()
        {
            BudgetCategory rent = new BudgetCategory("Rent", CategoryTypeEnum.Fixed, 1);
            rent.FixedAmount = 1200m;
            rent.TimesPerYear = 12;
            // For a fixed category, the amount times the number of payments per year is spread
            // over 52 weeks: 1200 × 12 / 52 ≈ 276.92.
            Assert.Equal(1200m * 12 / 52, rent.GetCalculatedWeeklyAllocation(DateTime.Today, DateTime.Today));
            // For a fixed category, the method also stores its result in both Allocation and
            // CalculatedAllocation.
            Assert.Equal(rent.Allocation, rent.CalculatedAllocation);
        }

        [Fact]
        public void VariableAllocationAddsTheYearsSpendingAndKeepsToItsLimit()
        {
            BudgetCategory food = AddCategory("Food", CategoryTypeEnum.Variable, 0m, false);
            food.EstimatedWeeklyAmount = 10m;
            food.AllocationLimit = 5m;
            DateTime updateDate = new DateTime(2026, 3, 2);
            // This line lies more than a year before the update date, so its -26 is kept out of
            // the yearly spending.
            TransactionElement beforeTheYear = Post(new DateTime(2024, 1, 1), TransactionTypeEnum.Unknown, Guid.Empty, food.CategoryID, -26m);
            // UpdateAllocationDate marks the lines present so far as included and stamps them with
            // the given date, as the check on the first transaction confirms.
            FinancialTransaction.UpdateAllocationDate(new DateTime(2024, 1, 1));
            Post(new DateTime(2025, 11, 1), TransactionTypeEnum.Unknown, Guid.Empty, food.CategoryID, -13m);
            FinancialTransaction.UpdateAllocationDate(new DateTime(2025, 12, 1));
            Post(new DateTime(2026, 2, 1), TransactionTypeEnum.Unknown, Guid.Empty, food.CategoryID, -39m);
            // The transfer's -1000 is not counted as spending.
            Post(new DateTime(2026, 2, 1), TransactionTypeEnum.Transfer, Guid.Empty, food.CategoryID, -1000m);

            // The raw weekly figure is above the limit of 5, so the returned allocation is capped
            // at 5.
            Assert.Equal(5m, food.GetCalculatedWeeklyAllocation(updateDate.AddDays(-100), updateDate));
            // The uncapped figure is the estimate of 10 a week for 37 weeks plus the actual
            // spending of 13 + 39 = 52, divided over 52 weeks.
            Assert.Equal((37 * 10m + 52m) / 52, food.CalculatedAllocation);
            FinancialTransaction first = FinancialTransaction.GetTransaction(beforeTheYear.TransactionID);
            Assert.True(first.IncludedInUpdate);
            Assert.Equal(new DateTime(2024, 1, 1), first.LastUpdate);

            BudgetCategory.UpdateAllocation(food.CategoryID, food.Allocation, food.AllocationLimit, food.CalculatedAllocation);
            BudgetCategory read = BudgetCategory.GetCategory(food.CategoryID);
            // The stored calculated allocation is rounded to four decimal places, so the
            // comparison rounds the in-memory value the same way.
            Assert.Equal(new object[] { 5m, 5m, Math.Round(food.CalculatedAllocation, 4) }, new object[] { read.Allocation, read.AllocationLimit, read.CalculatedAllocation });
            // A limit of -1 removes the cap, so the method returns the full calculated figure.
            food.AllocationLimit = -1m;
            Assert.Equal(food.CalculatedAllocation, food.GetCalculatedWeeklyAllocation(updateDate.AddDays(-100), updateDate));
        }

        [Fact]
        public void WeeklyAllocationFillsEachVisibleCategory()
        {
            BudgetCategory food = AddCategory("Food", CategoryTypeEnum.Variable, 1m, false);
            BudgetCategory old = AddCategory("Old", CategoryTypeEnum.Variable, 1m, true);
            BudgetCategory.UpdateAllocation(food.CategoryID, 20m, -1m, 20m);
            BudgetCategory.UpdateAllocation(old.CategoryID, 20m, -1m, 20m);
            // DoWeeklyAllocation adds each visible category's allocation to its balance: Food goes
            // from 1 to 21, hidden Old stays at 1, and the limit is left at -1.
            BudgetCategory.DoWeeklyAllocation();
            Assert.Equal(21m, BudgetCategory.GetCategory(food.CategoryID).Balance);
            Assert.Equal(1m, BudgetCategory.GetCategory(old.CategoryID).Balance);
            Assert.Equal(-1m, BudgetCategory.GetCategory(food.CategoryID).AllocationLimit);
        }

        [Fact]
        public void FixBalancesSumsEachCategorysLines()
        {
            BudgetCategory food = AddCategory("Food", CategoryTypeEnum.Variable, 0m, true);
            Post(DateTime.Today, TransactionTypeEnum.Unknown, Guid.Empty, food.CategoryID, 100m);
            Post(DateTime.Today, TransactionTypeEnum.Unknown, Guid.Empty, food.CategoryID, -30.5m);
            BudgetCategory.UpdateAllocation(food.CategoryID, 20m, -1m, 20m);
            BudgetCategory.DoWeeklyAllocation();
            BudgetCategory.AddToBalance(DataManager.IncomeCategoryID, 3m);
            // FixBalances sets each balance to the sum of that category's lines, whatever the
            // allocation and direct additions did. That gives 100 - 30.5 = 69.5 for Food, and 0
            // for Income, which has no lines.
            BudgetCategory.FixBalances();
            Assert.Equal(69.5m, BudgetCategory.GetCategory(food.CategoryID).Balance);
            Assert.Equal(0m, BudgetCategory.GetCategory(DataManager.IncomeCategoryID).Balance);
        }

        /// <summary>
        /// Projects the names so that whole lists can be compared in order.
        /// </summary>
        private static string[] Names(List<BudgetCategory> categories)
        {
            return categories.Select(c => c.CategoryName).ToArray();
        }
    }
}
