/*
 * A small dialog that shows a store address as a link, with a Close button that returns OK. The
 * text set through Url is both what the link shows and what Process.Start is given.
 */
namespace TeltaTec.Views
{
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the address of the store page, which a click opens in the browser.
    /// </summary>
    public class OrderForm1 : Form
    {
        private LinkLabel linkLabelStore;
        private Button buttonClose;

        public OrderForm1()
        {
            this.InitializeComponent();
        }

        public string Url
        {
            get { return this.linkLabelStore.Text; }
            set { this.linkLabelStore.Text = value; }
        }

        private void linkLabelStore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's text is handed to Process.Start exactly as it stands, so the address
            // shown is exactly what gets opened.
            Process.Start(this.Url);
        }

        private void InitializeComponent()
        {
            this.linkLabelStore = new LinkLabel();
            this.buttonClose = new Button();
            base.SuspendLayout();
            this.linkLabelStore.LinkColor = Color.White;
            this.linkLabelStore.Location = new Point(12, 20);
            this.linkLabelStore.Name = "linkLabelStore";
            this.linkLabelStore.Size = new Size(360, 40);
            this.linkLabelStore.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelStore_LinkClicked);
            this.buttonClose.DialogResult = DialogResult.OK;
            this.buttonClose.Location = new Point(152, 75);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(80, 30);
            this.buttonClose.Text = "Close";
            this.BackColor = Color.ForestGreen;
            base.ClientSize = new Size(384, 117);
            base.Controls.Add(this.linkLabelStore);
            base.Controls.Add(this.buttonClose);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "OrderForm1";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Budget";
            base.ResumeLayout(false);
        }
    }
}
