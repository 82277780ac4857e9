/*
 * Holds the program's single shared connection to a SQL Server Compact data file, together with at
 * most one active transaction and file-level backup, archive and restore. GetConnection opens the
 * connection on first use and caches it. GetCommand binds new commands to that connection and to
 * any transaction begun through BeginTransaction, until Commit or Rollback clears it.
 * SetConnectionString switches files by dropping the cached connection. The copy methods close the
 * shared connection so the file can be copied, then reopen it in a finally block. They do nothing
 * when no connection has been opened yet.
 */
namespace TeltaTec.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Text;

    public static class DataManager
    {
        /// <summary>
        /// Fixed identifiers kept in code rather than read from the data file, shared with the rest
        /// of the program.
        /// </summary>
        public static Guid IncomeCategoryID = new Guid("5AD7BD95-7432-49F8-85DC-1021E7A1C89C");
        public static Guid UnallocatedCategoryID = new Guid("9980590E-0095-4A1E-837D-324ADC13AA11");
        public static Guid CashAccountID = new Guid("852d5de1-1d7a-46bb-a138-93ca39ee9315");
        public static Guid PrimaryCheckingAccountID = new Guid("758a10c6-8cd7-4cc5-a340-d9463f03c293");

        public static SqlCeEngine Engine;
        /// <summary>
        /// Until SetConnectionString runs, this names default.sdf relative to the process working
        /// directory.
        /// </summary>
        public static string ConnectionString = "Data Source=\"default.sdf\"";
        private static SqlCeTransaction _activeTransaction = null;
        private static SqlCeConnection _activeConnection = null;
        /// <summary>
        /// Holds the bare file name without folder or extension. The copy methods and the payee
        /// cache build on it.
        /// </summary>
        public static string _dbName = string.Empty;

        public static SqlCeTransaction ActiveTransaction
        {
            get { return _activeTransaction; }
        }

        public static SqlCeConnection ActiveConnection
        {
            get { return _activeConnection; }
        }

        /// <summary>
        /// Switching files closes and drops the cached connection, so the next GetConnection
        /// opens the newly named file under the user's Documents folder.
        /// </summary>
        public static void SetConnectionString(string filename)
        {
            if (_activeConnection != null)
            {
                _activeConnection.Close();
            }
            _activeConnection = null;
            _dbName = filename;
            // A name such as Home resolves to Home.sdf in a fixed subfolder of the user's
            // Documents folder. The bare name is kept in _dbName first, before the path is added.
            filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\" + filename;
            ConnectionString = "Data Source=\"" + filename + ".sdf\"";
        }

        /// <summary>
        /// Goes back to the default file and empties the name, which also makes PayeeList reload on
        /// its next access. The cached connection reference is dropped here without a Close call.
        /// </summary>
        public static void ClearConnectionString()
        {
            ConnectionString = "Data Source=\"default.sdf\"";
            _activeConnection = null;
            _dbName = string.Empty;
        }

        public static string GetDatabaseName()
        {
            return _dbName;
        }

        /// <summary>
        /// Every caller gets the same connection object until SetConnectionString or
        /// ClearConnectionString drops it. Only the first call after that opens a new one against
        /// the current ConnectionString.
        /// </summary>
        public static SqlCeConnection GetConnection()
        {
            if (_activeConnection != null)
            {
                return _activeConnection;
            }
            SqlCeConnection tempConn = new SqlCeConnection(ConnectionString);

            // A freshly built connection starts closed, so this branch always opens it before it
            // is cached.
            if (tempConn.State != System.Data.ConnectionState.Open)
            {
                tempConn.Open();
            }
            _activeConnection = tempConn;
            return tempConn;
        }

        /// <summary>
        /// The transaction stays in ActiveTransaction until CommitTransaction or
        /// RollbackTransaction clears it. Every command built through GetCommand in the meantime
        /// joins it.
        /// </summary>
        public static void BeginTransaction()
        {
            _activeConnection = GetConnection();
            _activeTransaction = _activeConnection.BeginTransaction();
        }

        public static void CommitTransaction()
        {
            // With no transaction begun, commit and rollback both do nothing, so calling either
            // twice is harmless.
            if (_activeTransaction != null)
            {
                _activeTransaction.Commit();
                _activeTransaction = null;
            }
        }

        public static void RollbackTransaction()
        {
            if (_activeTransaction != null)
            {
                _activeTransaction.Rollback();
                _activeTransaction = null;
            }
        }

        public static SqlCeCommand GetCommand()
        {
            SqlCeConnection conn = GetConnection();
            // When no transaction is active this is null, and the command runs on its own.
            SqlCeTransaction trans = ActiveTransaction;
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            cmd.Transaction = trans;
            return cmd;
        }

        /// <summary>
        /// Copies the open data file into the Backups folder at most once per calendar month. The
        /// month and year of the last recorded backup are compared with dateOfBackup, and the day
        /// is ignored.
        /// </summary>
        public static void BackupFileIfDue(DateTime dateOfBackup)
        {
            if (_activeConnection == null)
            {
                return;
            }

            // The summary is read while the connection is still open, before the file is closed
            // for copying.
            SummaryData theData = SummaryData.GetData();
            if (theData.LastBackup.Month == dateOfBackup.Month && theData.LastBackup.Year == dateOfBackup.Year)
            {
                // already done this
                return;
            }

            _activeConnection.Close();
            // The suffix is the year followed by a zero-padded month and day, so day 7 of month 3
            // appends 0307 after the year.
            StringBuilder workDate = new StringBuilder();
            workDate.Append(dateOfBackup.Year.ToString());

            if (dateOfBackup.Month < 10)
            {
                workDate.Append("0" + dateOfBackup.Month.ToString());
            }
            else
            {
                workDate.Append(dateOfBackup.Month.ToString());
            }

            if (dateOfBackup.Day < 10)
            {
                workDate.Append("0" + dateOfBackup.Day.ToString());
            }
            else
            {
                workDate.Append(dateOfBackup.Day.ToString());
            }

            string fromFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\" + _dbName + ".sdf";
            string toFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\Backups\\" + _dbName + " " + workDate.ToString() + ".sdf";

            // An existing backup of the same name is overwritten. The file is reopened whether or
            // not the copy succeeds, and LastBackup is recorded only after a good copy, so a
            // failed copy is retried on a later run.
            try
            {
                File.Copy(fromFile, toFile, true);
            }
            finally
            {
                // Reopening the same connection object means that references handed out earlier by
                // GetConnection remain usable afterwards.
                _activeConnection.Open();
            }
            SummaryData.UpdateLastBackup(dateOfBackup);
        }

        /// <summary>
        /// Copies the open data file into the Archives folder as the name plus the year, replacing
        /// any earlier archive for that year.
        /// </summary>
        public static void ArchiveBackup(Int16 backupYear)
        {
            if (_activeConnection == null)
            {
                return;
            }
            _activeConnection.Close();
            string fromFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\" + _dbName + ".sdf";
            string toFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\Archives\\" + _dbName + " " + backupYear.ToString() + ".sdf";

            try
            {
                File.Copy(fromFile, toFile, true);
            }
            finally
            {
                _activeConnection.Open();
            }
        }

        /// <summary>
        /// Overwrites the open data file with a saved copy while the connection is closed. fromFile
        /// is a bare name with no extension, taken from Archives or, when restoreFromBackup is
        /// true, from Backups.
        /// </summary>
        public static void RestoreFile(string fromFile, bool restoreFromBackup)
        {
            if (_activeConnection == null)
            {
                return;
            }
            _activeConnection.Close();

            string sourceFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\Archives\\" + fromFile + ".sdf";
            if (restoreFromBackup)
            {
                sourceFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\Backups\\" + fromFile + ".sdf";
            }

            string toFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\" + _dbName + ".sdf";

            try
            {
                File.Copy(sourceFile, toFile, true);
            }
            finally
            {
                // The connection reopens on the restored contents. If the copy throws, the
                // exception still propagates after the reopen.
                _activeConnection.Open();
            }
        }
    }
}
