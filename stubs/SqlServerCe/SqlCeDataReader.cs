// Stand-in for SQL Server Compact's SqlCeDataReader: reads a SQLite result by its columns' declared types.
namespace System.Data.SqlServerCe
{
    using Mono.Data.Sqlite;

    /// <summary>
    /// Unlike SqlCeDataReader, which is a DbDataReader and so disposable, this reader is not
    /// IDisposable; its SQLite reader is released only through Close.
    /// </summary>
    public class SqlCeDataReader
    {
        private readonly SqliteDataReader _reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this._reader = reader;
        }

        public bool Read()
        {
            return this._reader.Read();
        }

        public void Close()
        {
            this._reader.Close();
        }

        public int GetOrdinal(string name)
        {
            return this._reader.GetOrdinal(name);
        }

        public bool IsDBNull(int ordinal)
        {
            return this._reader.IsDBNull(ordinal);
        }

        public Guid GetGuid(int ordinal)
        {
            return this._reader.GetGuid(ordinal);
        }

        public decimal GetDecimal(int ordinal)
        {
            return this._reader.GetDecimal(ordinal);
        }

        public string GetString(int ordinal)
        {
            return this._reader.GetString(ordinal);
        }

        public short GetInt16(int ordinal)
        {
            return this._reader.GetInt16(ordinal);
        }

        public bool GetBoolean(int ordinal)
        {
            return this._reader.GetBoolean(ordinal);
        }

        public DateTime GetDateTime(int ordinal)
        {
            return this._reader.GetDateTime(ordinal);
        }
    }
}
