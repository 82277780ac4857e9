/*
 * Exercises the connection and file management in DataManager. The tests cover transactions that
 * roll back or commit, switching between files and clearing the connection, and the backup,
 * restore and archive copies in the data folder. The tests depend on the backup date kept in the
 * summary row: a backup is made only when it is due, and the date moves only when the copy
 * succeeds.
 */
using System;
using System.IO;
using TeltaTec.BusinessRules;
using TeltaTec.DataAccess;
using Xunit;

namespace TeltaTec.Tests
{
    public class DataManagerTests : BudgetFile
    {
        [Fact]
        public void SwitchesFilesAndKeepsOnlyCommittedWork()
        {
            // The balance change inside a rolled-back transaction is discarded, so Cash reads 0
            // afterwards.
            DataManager.BeginTransaction();
            BankAccount.AddToBalance(DataManager.CashAccountID, 100m);
            DataManager.RollbackTransaction();
            Assert.Equal(0m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);
            DataManager.BeginTransaction();
            BankAccount.AddToBalance(DataManager.CashAccountID, 100m);
            DataManager.CommitTransaction();
            // Committing keeps the 100 and clears the active transaction.
            Assert.Null(DataManager.ActiveTransaction);

            string other = this.Name + " other";
            // Creating a file switches the active connection to it, so the next reads see its own
            // fresh zero balance.
            BudgetSetup.CreateNewDataFile(other);
            BudgetSetup.CreateDBTables();
            Assert.Equal(other, DataManager.GetDatabaseName());
            Assert.Equal(0m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);
            // Setting the connection string back to the test's name reopens the first file, where
            // the committed 100 is still present.
            DataManager.SetConnectionString(this.Name);
            Assert.Equal(this.Name, DataManager.GetDatabaseName());
            Assert.Equal(100m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);

            DataManager.ClearConnectionString();
            Assert.Equal(string.Empty, DataManager.GetDatabaseName());
            // With no file set, the database name is empty and the connection string falls back to
            // the default file name.
            Assert.Equal("Data Source=\"default.sdf\"", DataManager.ConnectionString);
        }

        [Fact]
        public void BacksUpOnceAMonthAndRestoresTheBackup()
        {
            DateTime nextMonth = DateTime.Today.AddMonths(1);
            // The backup file is named after the data file plus the date of the backup in yyyyMMdd
            // form.
            string backup = this.Name + " " + nextMonth.ToString("yyyyMMdd");
            // The file was created today with today as its last backup, so no backup is due yet.
            DataManager.BackupFileIfDue(DateTime.Today);
            Assert.Empty(Directory.GetFiles(DataFolder + "Backups", this.Name + "*"));

            DataManager.BackupFileIfDue(nextMonth);
            Assert.True(File.Exists(DataFolder + "Backups/" + backup + ".sdf"));
            // A successful backup records the date passed in as the new last-backup date.
            Assert.Equal(nextMonth, SummaryData.GetData().LastBackup);
            BankAccount.AddToBalance(DataManager.CashAccountID, 40m);
            // One day after the last backup, nothing is due, so the backup folder still holds one
            // file.
            DataManager.BackupFileIfDue(nextMonth.AddDays(1));
            Assert.Single(Directory.GetFiles(DataFolder + "Backups", this.Name + "*"));

            // Passing true restores from the Backups folder. The 40 added after the backup is
            // gone, so Cash reads 0.
            DataManager.RestoreFile(backup, true);
            Assert.Equal(0m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);

            DataManager.SetConnectionString(this.Name);
            DataManager.BackupFileIfDue(nextMonth.AddMonths(1));
            Assert.Single(Directory.GetFiles(DataFolder + "Backups", this.Name + "*"));
        }

        [Fact]
        public void AFailedCopyLeavesTheFileOpenAndTheBackupDue()
        {
            DateTime nextMonth = DateTime.Today.AddMonths(1);
            // Passing false looks in the Archives folder; a missing file throws an IOException,
            // and the open file can still be read.
            Assert.ThrowsAny<IOException>(() => DataManager.RestoreFile(this.Name + " 2024", false));
            Assert.Equal(0m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);
            // Moving the Backups folder away makes the backup copy fail; the finally block moves
            // it back so the rest of the test and later tests still have it.
            Directory.Move(DataFolder + "Backups", DataFolder + this.Name);
            try
            {
                Assert.ThrowsAny<IOException>(() => DataManager.BackupFileIfDue(nextMonth));
                // The failed copy leaves the last-backup date unchanged, so the backup is still
                // due when the folder returns.
                Assert.Equal(DateTime.Today, SummaryData.GetData().LastBackup);
            }
            finally
            {
                Directory.Move(DataFolder + this.Name, DataFolder + "Backups");
            }
            DataManager.BackupFileIfDue(nextMonth);
            Assert.Equal(nextMonth, SummaryData.GetData().LastBackup);
        }

        [Fact]
        public void ArchivesAndRestoresFromTheArchive()
        {
            BankAccount.AddToBalance(DataManager.CashAccountID, 25m);
            // The archive is written to the Archives folder under the file name plus the given
            // year.
            DataManager.ArchiveBackup(2025);
            Assert.True(File.Exists(DataFolder + "Archives/" + this.Name + " 2025.sdf"));
            BankAccount.AddToBalance(DataManager.CashAccountID, 25m);
            DataManager.RestoreFile(this.Name + " 2025", false);
            // Restoring the archive brings back the 25 it held, dropping the second 25 added after
            // it.
            Assert.Equal(25m, BankAccount.GetAccount(DataManager.CashAccountID).Balance);
        }
    }
}
