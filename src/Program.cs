namespace TeltaTec
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using TeltaTec.BusinessRules;
    using TeltaTec.DataAccess;
    using TeltaTec.Views;

    public static class Program
    {
        /// <summary>
        /// Checks the licence with the main window as owner and ends when it is refused; then opens
        /// the budget file named by the first argument, or creates it, takes the monthly backup and
        /// runs the main window.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form1 mainWindow = new Form1();
            if (!LicenseChecker.Initialize() || !LicenseChecker.CheckLicense(mainWindow, false))
            {
                return;
            }

            // The data folder that DataManager names, with its Backups and Archives.
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Fernvale Works\\Budget Prime\\";
            Directory.CreateDirectory(dataFolder + "Backups");
            Directory.CreateDirectory(dataFolder + "Archives");
            string fileName = args.Length > 0 ? args[0] : "Budget";
            if (File.Exists(dataFolder + fileName + ".sdf"))
            {
                DataManager.SetConnectionString(fileName);
                DataManager.GetConnection();
            }
            else
            {
                BudgetSetup.CreateNewDataFile(fileName);
                BudgetSetup.CreateDBTables();
            }
            DataManager.BackupFileIfDue(DateTime.Today);
            Application.Run(mainWindow);
        }
    }
}
