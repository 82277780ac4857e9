/*
 * Records a transfer between two bank accounts or between two budget categories, either as a new
 * entry or as a replacement for an existing transaction. The constructor stores the mode flag and
 * an optional transaction. The Load handler fills both combo boxes and, when a transaction was
 * passed in, reads its elements back into the controls, remembers its ID and swaps in a fresh
 * transaction object. Each input handler re-checks readiness to toggle the save buttons. Saving
 * inserts a new transaction with two elements, adjusts balances and deletes the replaced
 * transaction, all inside one database transaction, so an edit is a delete-and-reinsert that
 * succeeds or fails as a whole.
 */
namespace TeltaTec.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using TeltaTec.BusinessRules;
    using TeltaTec.DataAccess;

    public class AddTransferForm : Form
    {
        /// <summary>
        /// True works with bank accounts and false with budget categories; it is set once by the
        /// constructor.
        /// </summary>
        private readonly bool _isAccount = true;
        private BindingSource budgetCategoryBindingSource;
        private List<BankAccount> _accountList = new List<BankAccount>();
        private List<BudgetCategory> _categoryList = new List<BudgetCategory>();
        private List<CategoryTransactionElement> _elementList = new List<CategoryTransactionElement>();
        /// <summary>
        /// The parsed transfer amount. It is kept apart from the text box because the box shows
        /// currency text except while it has focus.
        /// </summary>
        private decimal _specifiedTransferAmount;
        /// <summary>
        /// The transaction that SaveData writes. Load replaces the edited transaction with a new
        /// object, so saving inserts a new record rather than updating the old one.
        /// </summary>
        private FinancialTransaction _transaction = new FinancialTransaction();
        /// <summary>
        /// ID of the transaction being edited, or Guid.Empty for a new transfer. A non-empty value
        /// makes SaveData delete that transaction and keeps Save &amp; Continue disabled.
        /// </summary>
        private Guid _transactionToDelete = Guid.Empty;
        private IContainer components;
        private Button buttonSaveClose;
        private Button buttonSaveContinue;
        private Button buttonCancel;
        private Label label5;
        private TextBox textBoxComment;
        private Label labelTo;
        private ComboBox comboBoxTo;
        private Label labelTotalAmount;
        private Label labelFrom;
        private Label labelDate;
        private DateTimePicker dateTimePicker1;
        private TextBox textBoxTotalAmount;
        private ComboBox comboBoxFrom;

        /// <summary>
        /// Pass null as transactionToEdit to start a new transfer; isAccount chooses accounts or
        /// categories.
        /// </summary>
        public AddTransferForm(FinancialTransaction transactionToEdit, bool isAccount)
        {
            this.InitializeComponent();
            this._transaction = transactionToEdit;
            this._isAccount = isAccount;
        }

        private void AddAccountTransferForm_Load(object sender, EventArgs e)
        {
            // The combo boxes must be filled before the edited transaction's items can be selected
            // in them below.
            this.FillCombos();
            if (this._isAccount)
            {
                this.labelFrom.Text = StringManager.GetString("txtFromAccount");
                this.labelTo.Text = StringManager.GetString("txtToAccount");
                this._accountList = BankAccount.GetAccounts(true, false);
            }
            else
            {
                this.labelFrom.Text = StringManager.GetString("txtFromCategory");
                this.labelTo.Text = StringManager.GetString("txtToCategory");
                this._categoryList = BudgetCategory.GetCategories(false);
            }
            if (this._transaction == null)
            {
                this.dateTimePicker1.Value = DateTime.Now;
            }
            else if (this._isAccount)
            {
                List<AccountTransactionElement> elementsForTransaction = AccountTransactionElement.GetElementsForTransaction(this._transaction.TransactionID);
                BankAccount accountFrom = null;
                BankAccount accountTo = null;
                decimal amount = decimal.Zero;
                foreach (AccountTransactionElement element in elementsForTransaction)
                {
                    BankAccount account = BankAccount.GetAccount(element.AccountID);
                    // In a cash advance the credit account is the source and the other account the
                    // destination, whose InAmount gives the amount. Other transfers decide
                    // direction by which of InAmount or OutAmount is positive.
                    if (this._transaction.TransactionType == TransactionTypeEnum.CashAdvance)
                    {
                        if (account.AccountType == AccountTypeEnum.Credit)
                        {
                            accountFrom = account;
                        }
                        else
                        {
                            accountTo = account;
                            amount = element.InAmount;
                        }
                    }
                    else if (element.InAmount > decimal.Zero)
                    {
                        accountTo = account;
                        amount = element.InAmount;
                    }
                    else
                    {
                        // An element with neither a positive in nor out amount sets neither side.
                        if (element.OutAmount <= decimal.Zero)
                        {
                            continue;
                        }
                        accountFrom = account;
                    }
                }
                this.comboBoxFrom.SelectedItem = accountFrom;
                this.comboBoxFrom.Text = accountFrom.AccountName;
                this.comboBoxTo.SelectedItem = accountTo;
                this.comboBoxTo.Text = accountTo.AccountName;
                this.dateTimePicker1.Value = this._transaction.TransactionDate;
                // "C" uses the current culture's currency format, so 25.5 shows as $25.50 under
                // en-US.
                this.textBoxTotalAmount.Text = amount.ToString("C");
                this._specifiedTransferAmount = amount;
                // A negative amount is shown in red, the same rule textBoxTotalAmount_Leave
                // applies.
                if (this._specifiedTransferAmount < decimal.Zero)
                {
                    this.textBoxTotalAmount.ForeColor = Color.Red;
                }
                else
                {
                    this.textBoxTotalAmount.ForeColor = Color.Black;
                }
                this.textBoxComment.Text = this._transaction.Comment;
                this._transactionToDelete = this._transaction.TransactionID;
            }
            else
            {
                // Same reading as the account branch but with no cash advance case; category IDs
                // are collected first and looked up once after the loop.
                List<CategoryTransactionElement> elementsForTransaction = CategoryTransactionElement.GetElementsForTransaction(this._transaction.TransactionID);
                Guid categoryFromID = Guid.Empty;
                Guid categoryToID = Guid.Empty;
                decimal amount = decimal.Zero;
                foreach (CategoryTransactionElement element in elementsForTransaction)
                {
                    if (element.InAmount > decimal.Zero)
                    {
                        categoryToID = element.CategoryID;
                        amount = element.InAmount;
                    }
                    else
                    {
                        if (element.OutAmount <= decimal.Zero)
                        {
                            continue;
                        }
                        categoryFromID = element.CategoryID;
                    }
                }
                BudgetCategory categoryFrom = BudgetCategory.GetCategory(categoryFromID);
                BudgetCategory categoryTo = BudgetCategory.GetCategory(categoryToID);
                this.comboBoxFrom.SelectedItem = categoryFrom;
                this.comboBoxFrom.Text = categoryFrom.CategoryName;
                this.comboBoxTo.SelectedItem = categoryTo;
                this.comboBoxTo.Text = categoryTo.CategoryName;
                this.dateTimePicker1.Value = this._transaction.TransactionDate;
                this.textBoxTotalAmount.Text = amount.ToString("C");
                this._specifiedTransferAmount = amount;
                this.textBoxComment.Text = this._transaction.Comment;
                this._transactionToDelete = this._transaction.TransactionID;
            }
            // The old ID is kept in _transactionToDelete, and this new object is what SaveData
            // inserts.
            this._transaction = new FinancialTransaction();
            // Sets the buttons' initial state from the values just loaded.
            this.TestForEnableSave();
        }

        private void buttonSaveClose_Click(object sender, EventArgs e)
        {
            if (this.SaveData())
            {
                // The form closes only on a successful save; on failure it stays open with the
                // entries intact.
                this.CloseForm();
            }
        }

        private void buttonSaveContinue_Click(object sender, EventArgs e)
        {
            if (this.SaveData())
            {
                // Clears the form for the next transfer. Editing never reaches this because Save &
                // Continue is disabled while _transactionToDelete is set.
                this.ClearData();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.CloseForm();
        }

        private void CloseForm()
        {
            base.Close();
        }

        /// <summary>
        /// Returns false when the save failed and was rolled back; the error is shown and the
        /// entries stay in the form.
        /// </summary>
        private bool SaveData()
        {
            // Every insert, balance change and delete below runs in this database transaction, so
            // an exception at any step rolls all of them back.
            DataManager.BeginTransaction();
            // The two elements get sequence numbers 1 (source) and 2 (destination).
            short idx = 1;
            bool personalTransfer = false;
            try
            {
                this._transaction.Description = "Transfer";
                this._transaction.TransactionDate = this.dateTimePicker1.Value;
                // Transfer is the default type; it becomes CashAdvance for a credit source account
                // or SpecialTransfer when a personal category is involved.
                this._transaction.TransactionType = TransactionTypeEnum.Transfer;
                this._transaction.Comment = this.textBoxComment.Text;
                TransactionElement element = new TransactionElement();
                element.TransactionID = this._transaction.TransactionID;
                if (this._isAccount)
                {
                    BankAccount accountFrom = (BankAccount) this.comboBoxFrom.SelectedItem;
                    element.AccountID = accountFrom.AccountID;
                    // A credit source account makes this a cash advance, which flips the sign of
                    // the source element below.
                    if (accountFrom.AccountType == AccountTypeEnum.Credit)
                    {
                        this._transaction.TransactionType = TransactionTypeEnum.CashAdvance;
                    }
                }
                else
                {
                    BudgetCategory categoryFrom = (BudgetCategory) this.comboBoxFrom.SelectedItem;
                    element.CategoryID = categoryFrom.CategoryID;
                    if (categoryFrom.CategoryType == CategoryTypeEnum.Personal)
                    {
                        personalTransfer = true;
                    }
                }
                // For a normal transfer of 100 the source gets -100 and the destination +100. For
                // a cash advance of 100 both elements get +100.
                if (this._transaction.TransactionType == TransactionTypeEnum.CashAdvance)
                {
                    element.Amount = this._specifiedTransferAmount;
                }
                else
                {
                    element.Amount = -this._specifiedTransferAmount;
                }
                element.SequenceNumber = idx++;
                // The transaction row is inserted before its elements.
                this._transaction.InsertIntoDatabase();
                element.InsertIntoDatabase();
                if (this._isAccount)
                {
                    // Each side's balance changes by exactly its element's amount, keeping
                    // balances in step with the stored elements.
                    BankAccount.AddToBalance(element.AccountID, element.Amount);
                }
                else
                {
                    BudgetCategory.AddToBalance(element.CategoryID, element.Amount);
                }
                element = new TransactionElement();
                element.TransactionID = this._transaction.TransactionID;
                if (this._isAccount)
                {
                    BankAccount accountTo = (BankAccount) this.comboBoxTo.SelectedItem;
                    element.AccountID = accountTo.AccountID;
                }
                else
                {
                    BudgetCategory categoryTo = (BudgetCategory) this.comboBoxTo.SelectedItem;
                    element.CategoryID = categoryTo.CategoryID;
                    if (categoryTo.CategoryType == CategoryTypeEnum.Personal)
                    {
                        personalTransfer = true;
                    }
                }
                // The destination always receives the positive amount.
                element.Amount = this._specifiedTransferAmount;
                element.SequenceNumber = idx++;
                element.InsertIntoDatabase();
                if (this._isAccount)
                {
                    BankAccount.AddToBalance(element.AccountID, element.Amount);
                }
                else
                {
                    BudgetCategory.AddToBalance(element.CategoryID, element.Amount);
                }
                if (personalTransfer)
                {
                    // The transaction was already inserted as Transfer, so the new type has to be
                    // written with a separate update.
                    this._transaction.TransactionType = TransactionTypeEnum.SpecialTransfer;
                    this._transaction.UpdateTransactionType();
                }
                if (this._transactionToDelete != Guid.Empty)
                {
                    // Deleting the replaced transaction inside the same database transaction means
                    // an edit never leaves both the old and new copies, nor neither.
                    FinancialTransaction.DeleteTransaction(this._transactionToDelete);
                }
                DataManager.CommitTransaction();
            }
            catch (Exception ex)
            {
                // The rollback comes before the message, so nothing is left half-written while the
                // dialog is open.
                DataManager.RollbackTransaction();
                CTMessageForm msg = new CTMessageForm(ex.Message, false);
                msg.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the fields for another entry but keeps the chosen date. A new transaction object
        /// is used so the next save does not reuse the one just written.
        /// </summary>
        private void ClearData()
        {
            this._transaction = new FinancialTransaction();
            this._specifiedTransferAmount = decimal.Zero;
            // Changing the selection to -1 raises SelectedIndexChanged, which disables the save
            // buttons again.
            this.comboBoxFrom.SelectedIndex = -1;
            this.comboBoxTo.SelectedIndex = -1;
            this.textBoxComment.Text = string.Empty;
            this.textBoxTotalAmount.Text = string.Empty;
        }

        private void dateTimePicker1_Leave(object sender, EventArgs e)
        {
            // The date does not affect readiness, but re-checking here keeps the button state
            // current after any field is left.
            this.TestForEnableSave();
        }

        private void comboBoxFrom_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.TestForEnableSave();
        }

        private void comboBoxTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.TestForEnableSave();
        }

        private void textBoxTotalAmount_Enter(object sender, EventArgs e)
        {
            // While focused the box shows a plain two-decimal number for editing, so 1234.5
            // appears as 1234.50.
            this.textBoxTotalAmount.Text = this._specifiedTransferAmount.ToString("f2");
            this.textBoxTotalAmount.ForeColor = Color.Black;
        }

        private void textBoxTotalAmount_Leave(object sender, EventArgs e)
        {
            decimal number;
            // The first parse accepts plain numbers such as 1234.50 or -20. The currency-style
            // parse then accepts the culture's currency text such as $1,234.50 or ($20.00).
            // Anything else becomes zero, which disables saving.
            if (decimal.TryParse(this.textBoxTotalAmount.Text, out number))
            {
                this._specifiedTransferAmount = number;
            }
            else if (decimal.TryParse(this.textBoxTotalAmount.Text, NumberStyles.Currency, NumberFormatInfo.CurrentInfo, out number))
            {
                this._specifiedTransferAmount = number;
            }
            else
            {
                this._specifiedTransferAmount = decimal.Zero;
            }
            this.textBoxTotalAmount.Text = this._specifiedTransferAmount.ToString("C");
            if (this._specifiedTransferAmount < decimal.Zero)
            {
                this.textBoxTotalAmount.ForeColor = Color.Red;
            }
            else
            {
                this.textBoxTotalAmount.ForeColor = Color.Black;
            }
            this.TestForEnableSave();
        }

        /// <summary>
        /// Ready only when both sides are chosen, differ and the amount is non-zero; a negative
        /// amount is allowed.
        /// </summary>
        private bool IsReadyToSave()
        {
            if (this.comboBoxFrom.SelectedIndex < 0)
            {
                return false;
            }
            if (this.comboBoxTo.SelectedIndex < 0)
            {
                return false;
            }
            // This compares item references. It works because Load selects items taken from the
            // same lists that fill the boxes.
            if (this.comboBoxFrom.SelectedItem == this.comboBoxTo.SelectedItem)
            {
                return false;
            }
            return this._specifiedTransferAmount != decimal.Zero;
        }

        private void TestForEnableSave()
        {
            this.buttonSaveClose.Enabled = this.IsReadyToSave();
            // Save & Continue is offered only for a new transfer, because continuing after an edit
            // would have no transaction left to replace.
            this.buttonSaveContinue.Enabled = this.IsReadyToSave() && (this._transactionToDelete == Guid.Empty);
        }

        /// <summary>
        /// Credit accounts go only into the source list, so they can be transferred from (a cash
        /// advance) but never into. Categories appear in both lists.
        /// </summary>
        private void FillCombos()
        {
            if (this._isAccount)
            {
                List<BankAccount> accounts = BankAccount.GetAccounts(true, false);
                foreach (BankAccount account in accounts)
                {
                    this.comboBoxFrom.Items.Add(account);
                    if (account.AccountType != AccountTypeEnum.Credit)
                    {
                        this.comboBoxTo.Items.Add(account);
                    }
                }
            }
            else
            {
                List<BudgetCategory> categories = BudgetCategory.GetCategories(false);
                foreach (BudgetCategory category in categories)
                {
                    this.comboBoxFrom.Items.Add(category);
                    this.comboBoxTo.Items.Add(category);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container created in InitializeComponent along with the
            // form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies localized resources and wires the handlers, including Load.
        /// CancelButton lets the Escape key trigger buttonCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(AddTransferForm));

            this.buttonSaveClose = new Button();
            this.buttonSaveContinue = new Button();
            this.buttonCancel = new Button();
            this.label5 = new Label();
            this.textBoxComment = new TextBox();
            this.labelTo = new Label();
            this.comboBoxTo = new ComboBox();
            this.labelTotalAmount = new Label();
            this.labelFrom = new Label();
            this.labelDate = new Label();
            this.dateTimePicker1 = new DateTimePicker();
            this.textBoxTotalAmount = new TextBox();
            this.comboBoxFrom = new ComboBox();
            this.budgetCategoryBindingSource = new BindingSource(this.components);
            ((ISupportInitialize) this.budgetCategoryBindingSource).BeginInit();
            base.SuspendLayout();
            manager.ApplyResources(this.buttonSaveClose, "buttonSaveClose");
            this.buttonSaveClose.ForeColor = Color.White;
            this.buttonSaveClose.Name = "buttonSaveClose";
            this.buttonSaveClose.UseVisualStyleBackColor = true;
            this.buttonSaveClose.Click += new EventHandler(this.buttonSaveClose_Click);
            manager.ApplyResources(this.buttonSaveContinue, "buttonSaveContinue");
            this.buttonSaveContinue.ForeColor = Color.White;
            this.buttonSaveContinue.Name = "buttonSaveContinue";
            this.buttonSaveContinue.UseVisualStyleBackColor = true;
            this.buttonSaveContinue.Click += new EventHandler(this.buttonSaveContinue_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            manager.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.ForeColor = Color.White;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            manager.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = Color.White;
            this.label5.Name = "label5";
            this.textBoxComment.BackColor = Color.LightGreen;
            manager.ApplyResources(this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            manager.ApplyResources(this.labelTo, "labelTo");
            this.labelTo.ForeColor = Color.White;
            this.labelTo.Name = "labelTo";
            this.comboBoxTo.AutoCompleteMode = AutoCompleteMode.Append;
            this.comboBoxTo.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.comboBoxTo.FormattingEnabled = true;
            manager.ApplyResources(this.comboBoxTo, "comboBoxTo");
            this.comboBoxTo.Name = "comboBoxTo";
            this.comboBoxTo.SelectedIndexChanged += new EventHandler(this.comboBoxTo_SelectedIndexChanged);
            manager.ApplyResources(this.labelTotalAmount, "labelTotalAmount");
            this.labelTotalAmount.ForeColor = Color.White;
            this.labelTotalAmount.Name = "labelTotalAmount";
            manager.ApplyResources(this.labelFrom, "labelFrom");
            this.labelFrom.ForeColor = Color.White;
            this.labelFrom.Name = "labelFrom";
            manager.ApplyResources(this.labelDate, "labelDate");
            this.labelDate.ForeColor = Color.White;
            this.labelDate.Name = "labelDate";
            this.dateTimePicker1.Format = DateTimePickerFormat.Short;
            manager.ApplyResources(this.dateTimePicker1, "dateTimePicker1");
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Leave += new EventHandler(this.dateTimePicker1_Leave);
            manager.ApplyResources(this.textBoxTotalAmount, "textBoxTotalAmount");
            this.textBoxTotalAmount.Name = "textBoxTotalAmount";
            this.textBoxTotalAmount.Enter += new EventHandler(this.textBoxTotalAmount_Enter);
            this.textBoxTotalAmount.Leave += new EventHandler(this.textBoxTotalAmount_Leave);
            this.comboBoxFrom.AutoCompleteMode = AutoCompleteMode.Append;
            this.comboBoxFrom.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.comboBoxFrom.FormattingEnabled = true;
            manager.ApplyResources(this.comboBoxFrom, "comboBoxFrom");
            this.comboBoxFrom.Name = "comboBoxFrom";
            this.comboBoxFrom.SelectedIndexChanged += new EventHandler(this.comboBoxFrom_SelectedIndexChanged);
            this.budgetCategoryBindingSource.DataSource = typeof(BudgetCategory);
            this.budgetCategoryBindingSource.Filter = "IsHidden=false";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.ForestGreen;
            base.CancelButton = this.buttonCancel;
            base.ControlBox = false;
            base.Controls.Add(this.comboBoxFrom);
            base.Controls.Add(this.dateTimePicker1);
            base.Controls.Add(this.labelDate);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.textBoxComment);
            base.Controls.Add(this.labelTo);
            base.Controls.Add(this.comboBoxTo);
            base.Controls.Add(this.labelTotalAmount);
            base.Controls.Add(this.textBoxTotalAmount);
            base.Controls.Add(this.labelFrom);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonSaveContinue);
            base.Controls.Add(this.buttonSaveClose);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "AddTransferForm";
            base.ShowInTaskbar = false;
            base.Load += new EventHandler(this.AddAccountTransferForm_Load);
            ((ISupportInitialize) this.budgetCategoryBindingSource).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
