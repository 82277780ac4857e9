// Stand-in for SQL Server Compact's SqlCeParameter and its collection.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;

    public class SqlCeParameter
    {
        internal readonly string Name;

        internal SqlCeParameter(string name)
        {
            this.Name = name;
        }

        public object Value { get; set; }
    }

    /// <summary>
    /// The declared type is not kept: SQL Server Compact converts each value to it and then to its
    /// column's type, and SQLite stores the value by the column's type alike.
    /// </summary>
    public class SqlCeParameterCollection
    {
        internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

        public SqlCeParameter Add(string parameterName, SqlDbType type)
        {
            SqlCeParameter parameter = new SqlCeParameter(parameterName);
            this.Items.Add(parameter);
            return parameter;
        }

        public SqlCeParameter Add(string parameterName, SqlDbType type, int size)
        {
            return this.Add(parameterName, type);
        }

        public void Clear()
        {
            this.Items.Clear();
        }
    }
}
