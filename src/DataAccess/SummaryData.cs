/*
 * Reads and writes the last-backup date in the SummaryData table. Each method gets a command from
 * DataManager.GetCommand and runs one statement on it.
 */
namespace TeltaTec.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;

    /// <summary>
    /// The file's one SummaryData row, written when BudgetSetup creates the file.
    /// </summary>
    public class SummaryData
    {
        public DateTime LastBackup { get; set; }

        public static SummaryData GetData()
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            cmd.CommandText = "SELECT LastBackup FROM SummaryData";
            SummaryData theData = new SummaryData();
            // With no row, ExecuteScalar gives null, and with a NULL column it gives DBNull;
            // either one makes this cast throw.
            theData.LastBackup = (DateTime)cmd.ExecuteScalar();
            return theData;
        }

        public static void UpdateLastBackup(DateTime newValue)
        {
            SqlCeCommand cmd = DataManager.GetCommand();
            // There is no WHERE clause, so every row in the table gets the new date.
            cmd.CommandText = "UPDATE SummaryData SET LastBackup = @LastBackup";
            cmd.Parameters.Add("@LastBackup", SqlDbType.DateTime).Value = newValue;
            cmd.ExecuteNonQuery();
        }
    }
}
