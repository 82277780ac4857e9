/*
 * The main window's two buttons open the same modal transfer dialog, one for accounts and one for
 * categories, and each dialog is disposed once it closes.
 */
namespace TeltaTec.Views
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The main window; the transfer dialogs open over it.
    /// </summary>
    public class Form1 : Form
    {
        private Button buttonAccountTransfer;
        private Button buttonCategoryTransfer;

        public Form1()
        {
            this.InitializeComponent();
        }

        private void buttonAccountTransfer_Click(object sender, EventArgs e)
        {
            this.ShowTransferForm(true);
        }

        private void buttonCategoryTransfer_Click(object sender, EventArgs e)
        {
            this.ShowTransferForm(false);
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes. The using block then disposes it, because
        /// closing a modal form does not dispose it.
        /// </summary>
        private void ShowTransferForm(bool isAccount)
        {
            using (AddTransferForm transferForm = new AddTransferForm(null, isAccount))
            {
                transferForm.ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            this.buttonAccountTransfer = new Button();
            this.buttonCategoryTransfer = new Button();
            base.SuspendLayout();
            this.buttonAccountTransfer.Location = new Point(12, 12);
            this.buttonAccountTransfer.Name = "buttonAccountTransfer";
            this.buttonAccountTransfer.Size = new Size(200, 30);
            this.buttonAccountTransfer.Text = "Transfer between accounts";
            this.buttonAccountTransfer.Click += new EventHandler(this.buttonAccountTransfer_Click);
            this.buttonCategoryTransfer.Location = new Point(12, 52);
            this.buttonCategoryTransfer.Name = "buttonCategoryTransfer";
            this.buttonCategoryTransfer.Size = new Size(200, 30);
            this.buttonCategoryTransfer.Text = "Transfer between categories";
            this.buttonCategoryTransfer.Click += new EventHandler(this.buttonCategoryTransfer_Click);
            this.BackColor = Color.ForestGreen;
            base.ClientSize = new Size(480, 320);
            base.Controls.Add(this.buttonAccountTransfer);
            base.Controls.Add(this.buttonCategoryTransfer);
            base.Name = "Form1";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Budget";
            base.ResumeLayout(false);
        }
    }
}
