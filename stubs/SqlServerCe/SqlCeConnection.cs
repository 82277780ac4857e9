// Stand-in for SQL Server Compact's SqlCeConnection: a connection to the SQLite file.
namespace System.Data.SqlServerCe
{
    using Mono.Data.Sqlite;

    public class SqlCeConnection
    {
        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            // Like SQL Server Compact, opening a file that is not there fails rather than making it.
            this.Inner = new SqliteConnection("Data Source=\"" + SqlCeEngine.GetFilePath(connectionString) + "\";FailIfMissing=True");
        }

        public ConnectionState State
        {
            get { return this.Inner.State; }
        }

        public void Open()
        {
            this.Inner.Open();
        }

        public void Close()
        {
            this.Inner.Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(this.Inner.BeginTransaction());
        }
    }
}
