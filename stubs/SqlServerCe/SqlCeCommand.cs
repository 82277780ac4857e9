// Stand-in for SQL Server Compact's SqlCeCommand: runs the SQL on SQLite, bridging where the two differ.
namespace System.Data.SqlServerCe
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public class SqlCeCommand : IDisposable
    {
        public SqlCeCommand()
        {
            this.Parameters = new SqlCeParameterCollection();
        }

        public SqlCeConnection Connection { get; set; }

        public SqlCeTransaction Transaction { get; set; }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = this.Prepare(this.CommandText))
            {
                return command.ExecuteNonQuery();
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(this.Prepare(this.CommandText).ExecuteReader());
        }

        /// <summary>
        /// SQLite gives an aggregate no declared type, so SUM over a money column comes back as a
        /// Double and MAX over a smallint as an Int64. SQL Server Compact gives the column's own
        /// type, which is learnt here by reading that column alone from the same query.
        /// </summary>
        public object ExecuteScalar()
        {
            object value;
            using (SqliteCommand command = this.Prepare(this.CommandText))
            {
                value = command.ExecuteScalar();
            }
            Match aggregate = Regex.Match(this.CommandText, @"^\s*SELECT\s+(?:SUM|MIN|MAX)\s*\(\s*([\w.]+)\s*\)", RegexOptions.IgnoreCase);
            if (value == null || value == DBNull.Value || !aggregate.Success)
            {
                return value;
            }
            string columnQuery = "SELECT " + aggregate.Groups[1].Value + this.CommandText.Substring(aggregate.Length);
            using (SqliteCommand command = this.Prepare(columnQuery))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                return Convert.ChangeType(value, reader.GetFieldType(0), CultureInfo.InvariantCulture);
            }
        }

        public void Dispose()
        {
        }

        private SqliteCommand Prepare(string sql)
        {
            // Text compares, sorts and is made distinct without regard to case, as SQL Server
            // Compact's default collation does.
            sql = Regex.Replace(sql, @"\bnvarchar\(\d+\)", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
            SqliteCommand command = new SqliteCommand(ResolveOrderBy(sql), this.Connection.Inner);
            if (this.Transaction != null)
            {
                command.Transaction = this.Transaction.Inner;
            }
            foreach (SqlCeParameter parameter in this.Parameters.Items)
            {
                object value = parameter.Value;
                // An enum goes in as its number, as SQL Server Compact converts it.
                if (value is Enum)
                {
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                }
                // An amount keeps four decimal places, as SQL Server Compact rounds it to money, and
                // one past money's range is refused as it refuses it.
                else if (value is decimal)
                {
                    if (Math.Abs((decimal)value) > 922337203685477.5807m)
                    {
                        throw new OverflowException("The amount " + value + " is outside the range of money.");
                    }
                    value = Math.Round((decimal)value, 4, MidpointRounding.AwayFromZero);
                }
                command.Parameters.Add(new SqliteParameter(parameter.Name, value));
            }
            return command;
        }

        /// <summary>
        /// SQL Server Compact resolves a bare name in ORDER BY against the select list first; SQLite
        /// looks it up in the joined tables, where a name such as SequenceNumber is ambiguous. Each
        /// such name is given the table of its column in the select list.
        /// </summary>
        private static string ResolveOrderBy(string sql)
        {
            Match query = Regex.Match(sql, @"^\s*SELECT\s+(?<columns>.*?)\s+FROM\s.*\sORDER\s+BY\s+(?<order>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!query.Success)
            {
                return sql;
            }
            string order = query.Groups["order"].Value;
            foreach (string column in query.Groups["columns"].Value.Split(','))
            {
                Match qualified = Regex.Match(column, @"^\s*(\w+\.(\w+))\s*$");
                if (qualified.Success)
                {
                    order = Regex.Replace(order, @"(?<![\w.])" + qualified.Groups[2].Value + @"\b", qualified.Groups[1].Value);
                }
            }
            return sql.Substring(0, query.Groups["order"].Index) + order;
        }
    }
}
