/*
 * A dialog whose two text lines and three button captions are all set by the caller through
 * properties. From left to right the buttons return Yes, No and OK, and LicenseKey exposes
 * whatever was typed in the box.
 */
namespace TeltaTec.Views
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Tells the state of the licence and closes with Yes, No or OK from its three buttons; OK
    /// goes with the licence key typed into it.
    /// </summary>
    public class LicenseCheckForm : Form
    {
        private Label labelText1;
        private Label labelText2;
        private TextBox textBoxLicenseKey;
        private Button button1;
        private Button button2;
        private Button button3;

        public LicenseCheckForm()
        {
            this.InitializeComponent();
        }

        public string Text1
        {
            get { return this.labelText1.Text; }
            set { this.labelText1.Text = value; }
        }

        public string Text2
        {
            get { return this.labelText2.Text; }
            set { this.labelText2.Text = value; }
        }

        /// <summary>
        /// InitializeComponent gives the buttons no text, so they show blank until the caller sets
        /// Button1Text, Button2Text and Button3Text.
        /// </summary>
        public string Button1Text
        {
            get { return this.button1.Text; }
            set { this.button1.Text = value; }
        }

        public string Button2Text
        {
            get { return this.button2.Text; }
            set { this.button2.Text = value; }
        }

        public string Button3Text
        {
            get { return this.button3.Text; }
            set { this.button3.Text = value; }
        }

        /// <summary>
        /// This property is read-only, so only the user fills the box. Closing a modal form does
        /// not dispose its controls, so the typed key can still be read after ShowDialog returns.
        /// </summary>
        public string LicenseKey
        {
            get { return this.textBoxLicenseKey.Text; }
        }

        /// <summary>
        /// CenterParent centres the dialog on the owner passed to ShowDialog, unlike the message
        /// form, which centres on the screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelText1 = new Label();
            this.labelText2 = new Label();
            this.textBoxLicenseKey = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            base.SuspendLayout();
            this.labelText1.ForeColor = Color.White;
            this.labelText1.Location = new Point(12, 12);
            this.labelText1.Name = "labelText1";
            this.labelText1.Size = new Size(400, 60);
            this.labelText2.ForeColor = Color.White;
            this.labelText2.Location = new Point(12, 78);
            this.labelText2.Name = "labelText2";
            this.labelText2.Size = new Size(400, 60);
            this.textBoxLicenseKey.BackColor = Color.LightGreen;
            this.textBoxLicenseKey.Location = new Point(12, 146);
            this.textBoxLicenseKey.Name = "textBoxLicenseKey";
            this.textBoxLicenseKey.Size = new Size(400, 20);
            this.button1.DialogResult = DialogResult.Yes;
            this.button1.Location = new Point(12, 180);
            this.button1.Name = "button1";
            this.button1.Size = new Size(124, 30);
            this.button2.DialogResult = DialogResult.No;
            this.button2.Location = new Point(150, 180);
            this.button2.Name = "button2";
            this.button2.Size = new Size(124, 30);
            this.button3.DialogResult = DialogResult.OK;
            this.button3.Location = new Point(288, 180);
            this.button3.Name = "button3";
            this.button3.Size = new Size(124, 30);
            this.BackColor = Color.ForestGreen;
            base.ClientSize = new Size(424, 222);
            base.Controls.Add(this.labelText1);
            base.Controls.Add(this.labelText2);
            base.Controls.Add(this.textBoxLicenseKey);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button3);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "LicenseCheckForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Budget";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
