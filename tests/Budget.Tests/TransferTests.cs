/*
 * These tests drive the transfer dialog, either from the main window's buttons or by opening
 * AddTransferForm directly, and then read balances and stored transaction records back through the
 * data layer. Transfer shows the form in account or category mode, optionally over an existing
 * transaction, and hands the open dialog to a callback. The callback fills it in, usually through
 * Save, which picks both sides, types an amount and clicks save-and-close. OnlyTransactionOf then
 * fails the test unless exactly one transaction line exists for an account. The balance assertions
 * expect the accounts and categories involved to start at zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TeltaTec.DataAccess;
using TeltaTec.Views;
using Xunit;

namespace TeltaTec.Tests
{
    public class TransferTests : BudgetFile
    {
        /// <summary>
        /// Fixed account IDs, used to read balances back after the dialog has saved and closed.
        /// </summary>
        private static readonly Guid Checking = DataManager.PrimaryCheckingAccountID;
        private static readonly Guid Cash = DataManager.CashAccountID;

        [Fact]
        public void MainWindowTransfersBetweenAccounts()
        {
            using (Form1 mainWindow = new Form1())
            {
                mainWindow.Show();
                // Clicking the button opens the transfer dialog, and the callback fills it in and
                // saves. The window is disposed before the assertions run, so every check below
                // goes through the data layer.
                Dialogs.Answering(() => Dialogs.Click(mainWindow, "buttonAccountTransfer"), dialog =>
                {
                    Dialogs.Choose(dialog, "comboBoxFrom", "Checking Account");
                    Dialogs.Choose(dialog, "comboBoxTo", "Cash");
                    Dialogs.EnterAmount(dialog, "12.50");
                    Dialogs.Find<TextBox>(dialog, "textBoxComment").Text = "pocket money";
                    Dialogs.Click(dialog, "buttonSaveClose");
                });
            }
            // Worked example: 12.50 leaves checking and reaches cash, so from zero the balances
            // become -12.50 and 12.50.
            Assert.Equal(-12.50m, BankAccount.GetAccount(Checking).Balance);
            Assert.Equal(12.50m, BankAccount.GetAccount(Cash).Balance);
            FinancialTransaction transfer = OnlyTransactionOf(Cash);
            Assert.Equal("Transfer", transfer.Description);
            Assert.Equal("pocket money", transfer.Comment);
            Assert.Equal(TransactionTypeEnum.Transfer, transfer.TransactionType);
            List<TransactionElement> elements = TransactionElement.GetElementsForTransaction(transfer.TransactionID);
            // The two elements come back in order: the source account first, with sequence 1 and
            // the negative amount, then the destination with sequence 2.
            Assert.Equal(new[] { Checking, Cash }, elements.Select(e => e.AccountID));
            Assert.Equal(new[] { -12.50m, 12.50m }, elements.Select(e => e.Amount));
            Assert.Equal(new short[] { 1, 2 }, elements.Select(e => e.SequenceNumber));
        }

        [Fact]
        public void MainWindowTransfersBetweenCategories()
        {
            BudgetCategory groceries = AddCategory("Groceries", CategoryTypeEnum.Variable, 0m, false);
            using (Form1 mainWindow = new Form1())
            {
                mainWindow.Show();
                Dialogs.Answering(() => Dialogs.Click(mainWindow, "buttonCategoryTransfer"), dialog =>
                {
                    // The category button opens the same dialog in category mode, and it relabels
                    // the source side.
                    Assert.Equal("From category", Dialogs.Find<Label>(dialog, "labelFrom").Text);
                    Dialogs.Choose(dialog, "comboBoxFrom", "Income");
                    Dialogs.Choose(dialog, "comboBoxTo", "Groceries");
                    Dialogs.EnterAmount(dialog, "30");
                    Dialogs.Click(dialog, "buttonSaveClose");
                });
            }
            // Income gives up the 30 it sends to Groceries, so its balance goes from zero to -30.
            Assert.Equal(-30m, BudgetCategory.GetCategory(DataManager.IncomeCategoryID).Balance);
            Assert.Equal(30m, BudgetCategory.GetCategory(groceries.CategoryID).Balance);
            List<CategoryTransactionElement> lines = CategoryTransactionElement.GetCategoryTransactions(groceries.CategoryID);
            Assert.Equal(TransactionTypeEnum.Transfer, Assert.Single(lines).TransactionType);
        }

        [Fact]
        public void EditingReplacesTheTransferAndItsBalances()
        {
            // This creates the transfer to be edited, then reopens it by ID so the form starts
            // from the stored values.
            Transfer(true, null, dialog => Save(dialog, "Checking Account", "Cash", "12.50"));
            FinancialTransaction old = OnlyTransactionOf(Cash);
            Transfer(true, FinancialTransaction.GetTransaction(old.TransactionID), dialog =>
            {
                Assert.Equal("Checking Account", Dialogs.Find<ComboBox>(dialog, "comboBoxFrom").Text);
                Assert.Equal("Cash", Dialogs.Find<ComboBox>(dialog, "comboBoxTo").Text);
                // The amount is shown in the current culture's currency format, so the expected
                // text is built with ToString("C") rather than a literal.
                Assert.Equal(12.50m.ToString("C"), Dialogs.Find<TextBox>(dialog, "textBoxTotalAmount").Text);
                Assert.True(Dialogs.Find<Button>(dialog, "buttonSaveClose").Enabled);
                // When editing an existing transfer, only save-and-close is offered.
                Assert.False(Dialogs.Find<Button>(dialog, "buttonSaveContinue").Enabled);
                Dialogs.EnterAmount(dialog, "20");
                Dialogs.Click(dialog, "buttonSaveClose");
            });
            Assert.Equal(-20m, BankAccount.GetAccount(Checking).Balance);
            Assert.Equal(20m, BankAccount.GetAccount(Cash).Balance);
            // Editing writes a new transaction under a new ID and removes the old one's elements.
            // The balances reflect only the 20, not 12.50 plus 20.
            Assert.NotEqual(old.TransactionID, OnlyTransactionOf(Cash).TransactionID);
            Assert.Empty(TransactionElement.GetElementsForTransaction(old.TransactionID));
        }

        [Fact]
        public void CreditCardIsOnlyASourceAndMakesACashAdvance()
        {
            AddAccount("Visa", AccountTypeEnum.Credit, false, 0m);
            // This account has type Unknown and its third argument set. It shows up in neither
            // combo list checked below.
            AddAccount("Old savings", AccountTypeEnum.Unknown, true, 0m);
            Transfer(true, null, dialog =>
            {
                // The credit account is offered as a source only. It is absent from the
                // destination list.
                Assert.Equal(new[] { "Cash", "Checking Account", "Visa" }, Items(dialog, "comboBoxFrom"));
                Assert.Equal(new[] { "Cash", "Checking Account" }, Items(dialog, "comboBoxTo"));
                Save(dialog, "Visa", "Checking Account", "50");
            });
            // Both balances rise by 50: checking receives the money, and the card's balance grows
            // by the same amount. The transfer is recorded as a cash advance.
            Assert.Equal(50m, BankAccount.GetAccount(Checking).Balance);
            Assert.Equal(50m, BankAccount.GetAccounts(true, false).Single(a => a.AccountName == "Visa").Balance);
            Assert.Equal(TransactionTypeEnum.CashAdvance, OnlyTransactionOf(Checking).TransactionType);
        }

        [Fact]
        public void PersonalCategoryMakesASpecialTransfer()
        {
            BudgetCategory personal = AddCategory("Pocket", CategoryTypeEnum.Personal, 0m, false);
            // false opens the form in category mode. A Personal-type destination turns the
            // transfer into a SpecialTransfer.
            Transfer(false, null, dialog => Save(dialog, "Income", "Pocket", "5"));
            CategoryTransactionElement line = Assert.Single(CategoryTransactionElement.GetCategoryTransactions(personal.CategoryID));
            Assert.Equal(TransactionTypeEnum.SpecialTransfer, line.TransactionType);
            Assert.Equal(5m, BudgetCategory.GetCategory(personal.CategoryID).Balance);
        }

        [Fact]
        public void SavingWaitsForTwoAccountsAndAnAmountAndCancelWritesNothing()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is pinned so that "$" and "," parse and format predictably, and the
            // finally block restores it so other tests keep theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Transfer(true, null, dialog =>
                {
                    Button saveClose = Dialogs.Find<Button>(dialog, "buttonSaveClose");
                    Button saveContinue = Dialogs.Find<Button>(dialog, "buttonSaveContinue");
                    TextBox amount = Dialogs.Find<TextBox>(dialog, "textBoxTotalAmount");
                    Dialogs.Choose(dialog, "comboBoxFrom", "Cash");
                    Dialogs.EnterAmount(dialog, "12.50");
                    // With only the source chosen, saving stays disabled even though an amount is
                    // present.
                    Assert.False(saveClose.Enabled);
                    // Choosing the same account on both sides still leaves saving disabled.
                    Dialogs.Choose(dialog, "comboBoxTo", "Cash");
                    Assert.False(saveClose.Enabled);
                    Dialogs.Choose(dialog, "comboBoxTo", "Checking Account");
                    Assert.True(saveClose.Enabled && saveContinue.Enabled);
                    // Text that cannot be parsed is replaced by $0.00, and a zero amount disables
                    // both save buttons.
                    Dialogs.EnterAmount(dialog, "twelve");
                    Assert.Equal("$0.00", amount.Text);
                    Assert.False(saveClose.Enabled || saveContinue.Enabled);
                    Dialogs.EnterAmount(dialog, "$1,234.50");
                    Assert.Equal("$1,234.50", amount.Text);
                    Assert.Equal(Color.Black, amount.ForeColor);
                    // A negative amount is accepted and enables saving, but it is shown in red.
                    Dialogs.EnterAmount(dialog, "-5");
                    Assert.Equal(Color.Red, amount.ForeColor);
                    Assert.True(saveClose.Enabled);
                    // Cancel discards the entries, and the checks after the finally block confirm
                    // that nothing reached the cash account.
                    Dialogs.Click(dialog, "buttonCancel");
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Empty(AccountTransactionElement.GetAccountTransactions(Cash));
            Assert.Equal(0m, BankAccount.GetAccount(Cash).Balance);
        }

        [Fact]
        public void SaveAndContinueSavesAndClearsForTheNext()
        {
            Transfer(true, null, dialog =>
            {
                Dialogs.Choose(dialog, "comboBoxFrom", "Cash");
                Dialogs.Choose(dialog, "comboBoxTo", "Checking Account");
                Dialogs.EnterAmount(dialog, "7");
                Dialogs.Click(dialog, "buttonSaveContinue");
                // After save-and-continue, the source selection is cleared, the amount is blank,
                // and continue stays disabled until the form is filled again.
                Assert.Equal(-1, Dialogs.Find<ComboBox>(dialog, "comboBoxFrom").SelectedIndex);
                Assert.Equal(string.Empty, Dialogs.Find<TextBox>(dialog, "textBoxTotalAmount").Text);
                Assert.False(Dialogs.Find<Button>(dialog, "buttonSaveContinue").Enabled);
                Save(dialog, "Cash", "Checking Account", "3");
            });
            // Two separate transactions of 7 and 3 add up to a checking balance of 10.
            Assert.Equal(10m, BankAccount.GetAccount(Checking).Balance);
            Assert.Equal(2, AccountTransactionElement.GetAccountTransactions(Checking).Count);
        }

        [Fact]
        public void AFailedSaveIsToldAndLeavesTheDialogOpen()
        {
            Transfer(true, null, dialog =>
            {
                // An amount this large makes the save fail. A CTMessageForm appears and has to be
                // dismissed before Save returns.
                Dialogs.Answering(() => Save(dialog, "Checking Account", "Cash", "1000000000000000"), message =>
                {
                    Assert.IsType<CTMessageForm>(message);
                    Dialogs.Click(message, "buttonOK");
                });
                // After the failure the dialog stays open with its entries, and nothing is
                // written, as checked after the callback.
                Assert.True(dialog.Visible);
                Dialogs.Click(dialog, "buttonCancel");
            });
            Assert.Empty(AccountTransactionElement.GetAccountTransactions(Cash));
            Assert.Equal(0m, BankAccount.GetAccount(Checking).Balance);
        }

        /// <summary>
        /// isAccount chooses account or category mode, and toEdit is null for a new transfer. The
        /// form is disposed once the callback's actions have closed it.
        /// </summary>
        private static void Transfer(bool isAccount, FinancialTransaction toEdit, Action<Form> answer)
        {
            using (AddTransferForm form = new AddTransferForm(toEdit, isAccount))
            {
                Dialogs.Answering(() => form.ShowDialog(), answer);
            }
        }

        private static void Save(Form dialog, string from, string to, string amount)
        {
            Dialogs.Choose(dialog, "comboBoxFrom", from);
            Dialogs.Choose(dialog, "comboBoxTo", to);
            Dialogs.EnterAmount(dialog, amount);
            Dialogs.Click(dialog, "buttonSaveClose");
        }

        /// <summary>
        /// Returns the display text of each combo item in list order, for comparing whole lists.
        /// </summary>
        private static string[] Items(Form dialog, string comboName)
        {
            return Dialogs.Find<ComboBox>(dialog, comboName).Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        /// <summary>
        /// Assert.Single fails the test unless the account has exactly one transaction line, then
        /// the full transaction is loaded by its ID.
        /// </summary>
        private static FinancialTransaction OnlyTransactionOf(Guid accountID)
        {
            return FinancialTransaction.GetTransaction(Assert.Single(AccountTransactionElement.GetAccountTransactions(accountID)).TransactionID);
        }
    }
}
