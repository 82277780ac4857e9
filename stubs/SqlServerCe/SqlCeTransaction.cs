// Stand-in for SQL Server Compact's SqlCeTransaction: a SQLite transaction.
namespace System.Data.SqlServerCe
{
    using Mono.Data.Sqlite;

    /// <summary>
    /// Unlike SqlCeTransaction, this class is not IDisposable, so it has no Dispose that would roll
    /// back an uncommitted transaction.
    /// </summary>
    public class SqlCeTransaction
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            this.Inner = inner;
        }

        public void Commit()
        {
            this.Inner.Commit();
        }

        public void Rollback()
        {
            this.Inner.Rollback();
        }
    }
}
