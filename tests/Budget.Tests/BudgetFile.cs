using System;
using System.IO;
using TeltaTec.BusinessRules;
using TeltaTec.DataAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeltaTec.Tests
{
    /// <summary>
    /// Gives each test a budget file of its own, made by BudgetSetup in the data folder, and removes
    /// it with its backups and archives afterwards.
    /// </summary>
    public abstract class BudgetFile : IDisposable
    {
        protected static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Fernvale Works/Budget Prime/";
        protected readonly string Name = "test " + Guid.NewGuid().ToString("N");

        protected BudgetFile()
        {
            Directory.CreateDirectory(DataFolder + "Backups");
            Directory.CreateDirectory(DataFolder + "Archives");
            BudgetSetup.CreateNewDataFile(this.Name);
            BudgetSetup.CreateDBTables();
        }

        public void Dispose()
        {
            if (DataManager.ActiveConnection != null)
            {
                DataManager.ActiveConnection.Close();
            }
            DataManager.ClearConnectionString();
            foreach (string file in Directory.GetFiles(DataFolder, this.Name + "*.sdf", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }
    }
}
