// Stand-in for SQL Server Compact's SqlCeEngine: the .sdf file it creates is a SQLite database.
namespace System.Data.SqlServerCe
{
    using System.IO;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString)
        {
            this.LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        /// <summary>
        /// Makes the empty file; like SQL Server Compact it refuses to replace one that is there.
        /// </summary>
        public void CreateDatabase()
        {
            string path = GetFilePath(this.LocalConnectionString);
            if (File.Exists(path))
            {
                throw new IOException("The database file already exists: " + path);
            }
            SqliteConnection.CreateFile(path);
        }

        /// <summary>
        /// The stand-in holds nothing open between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The file that Data Source="..." names, its Windows separators turned into this system's.
        /// </summary>
        internal static string GetFilePath(string connectionString)
        {
            Match dataSource = Regex.Match(connectionString, "Data Source\\s*=\\s*\"?([^\";]*)", RegexOptions.IgnoreCase);
            return dataSource.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
