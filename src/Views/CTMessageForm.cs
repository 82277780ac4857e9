/*
 * A fixed-size dialog centred on the screen that shows a message. Each button carries a
 * DialogResult, so a click closes a modal ShowDialog call and returns OK, Yes or No.
 */
namespace TeltaTec.Views
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a message with OK, or with Yes and No when it asks a question.
    /// </summary>
    public class CTMessageForm : Form
    {
        private Label labelMessage;
        private Button buttonOK;
        private Button buttonYes;
        private Button buttonNo;

        public CTMessageForm(string message, bool isQuestion)
        {
            this.InitializeComponent();
            this.labelMessage.Text = message;
            // OK is never shown with Yes and No; it sits at x 152, between Yes at 106 and No at
            // 198, in the same row.
            this.buttonOK.Visible = !isQuestion;
            this.buttonYes.Visible = isQuestion;
            this.buttonNo.Visible = isQuestion;
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.buttonOK = new Button();
            this.buttonYes = new Button();
            this.buttonNo = new Button();
            base.SuspendLayout();
            this.labelMessage.ForeColor = Color.White;
            this.labelMessage.Location = new Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(360, 110);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(152, 135);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(80, 30);
            this.buttonOK.Text = "OK";
            this.buttonYes.DialogResult = DialogResult.Yes;
            this.buttonYes.Location = new Point(106, 135);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new Size(80, 30);
            this.buttonYes.Text = "Yes";
            this.buttonNo.DialogResult = DialogResult.No;
            this.buttonNo.Location = new Point(198, 135);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new Size(80, 30);
            this.buttonNo.Text = "No";
            this.BackColor = Color.ForestGreen;
            base.ClientSize = new Size(384, 177);
            base.Controls.Add(this.labelMessage);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonYes);
            base.Controls.Add(this.buttonNo);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "CTMessageForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Budget";
            base.ResumeLayout(false);
        }
    }
}
