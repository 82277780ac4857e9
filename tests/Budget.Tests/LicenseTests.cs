/*
 * Runs the licence flows of the program with real forms, answering each dialog through
 * Dialogs.Answering, which runs the call and clicks the buttons a user would. In these tests the
 * licence server refuses every request, so each flow ends at a refusal message or at a question
 * that the test answers "No". The flows checked are start-up, buying, entering a key and
 * deactivating. A direct test of the licence check form confirms which dialog result each of its
 * buttons returns and that it keeps the typed key.
 */
using System.Windows.Forms;
using LicenseSpring;
using TeltaTec.BusinessRules;
using TeltaTec.Views;
using Xunit;

namespace TeltaTec.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void StartShowsTheRefusalAndEnds()
        {
            // Start-up asks for a trial key, shows the one refusal message and returns, because
            // Answering fails if an answer is left unused.
            Dialogs.Answering(() => Program.Main(new string[0]), RefusalOf("trial key"));
        }

        [Fact]
        public void BuyShowsTheStoreThenChecksAgain()
        {
            // The flag starts as true, so the assertion proves that the call set it to false.
            bool bought = true;
            using (Form1 mainWindow = new Form1())
            {
                // Buying first opens the store form; once that is closed, the licence is checked
                // again, which produces the second dialog, a refusal.
                Dialogs.Answering(() => bought = LicenseChecker.BuyLicense(mainWindow), order =>
                {
                    Assert.Equal("https://store.example/budget-prime", ((OrderForm1)order).Url);
                    Dialogs.Click(order, "buttonClose");
                }, RefusalOf("trial key"));
            }
            Assert.False(bought);
        }

        [Fact]
        public void EnteredKeyIsRefusedAndTheLicenceStays()
        {
            bool registered = true;
            Dialogs.Answering(() => registered = LicenseChecker.RegisterLicense("ABCD-1234"), RefusalOf("activation"));
            Assert.False(registered);
            // A refused key leaves no current licence in the licence manager.
            Assert.Null(LicenseManager.GetInstance().CurrentLicense);
        }

        [Fact]
        public void DeactivationAsksFirstAndNoCancels()
        {
            bool deactivated = true;
            // Deactivation asks for confirmation in the message form's question layout, with Yes
            // and No in place of OK. Answering No returns false without deactivating anything.
            Dialogs.Answering(() => deactivated = LicenseChecker.DeactivateLicense(), question =>
            {
                Assert.Equal(StringManager.GetString("msgConfirmDeactivate"), Dialogs.Find<Label>(question, "labelMessage").Text);
                Assert.False(Dialogs.Find<Button>(question, "buttonOK").Visible);
                Assert.True(Dialogs.Find<Button>(question, "buttonYes").Visible);
                Dialogs.Click(question, "buttonNo");
            });
            Assert.False(deactivated);
        }

        [Fact]
        public void LicenseCheckFormClosesWithItsButtonsAndTheTypedKey()
        {
            // Each of the three buttons is tried on a new form so that every close path is
            // checked.
            foreach (string button in new[] { "button1", "button2", "button3" })
            {
                using (LicenseCheckForm form = new LicenseCheckForm())
                {
                    form.Text1 = "Trial";
                    form.Button3Text = "Enter key";
                    DialogResult result = DialogResult.None;
                    Dialogs.Answering(() => result = form.ShowDialog(), shown =>
                    {
                        Assert.Equal("Trial", Dialogs.Find<Label>(shown, "labelText1").Text);
                        Assert.Equal("Enter key", Dialogs.Find<Button>(shown, "button3").Text);
                        Dialogs.Find<TextBox>(shown, "textBoxLicenseKey").Text = "KEY-1";
                        Dialogs.Click(shown, button);
                    });
                    // button1 closes with Yes, button2 with No and button3 with OK.
                    Assert.Equal(button == "button1" ? DialogResult.Yes : button == "button2" ? DialogResult.No : DialogResult.OK, result);
                    // The typed key is still readable after the form closes, whichever button
                    // closed it.
                    Assert.Equal("KEY-1", form.LicenseKey);
                }
            }
        }

        /// <summary>
        /// Builds an answer that expects the message form, checks the refusal text for the named
        /// request and clicks OK.
        /// </summary>
        private static System.Action<Form> RefusalOf(string request)
        {
            return message =>
            {
                Assert.IsType<CTMessageForm>(message);
                Assert.Equal("The licence server refused the " + request + " request.", Dialogs.Find<Label>(message, "labelMessage").Text);
                Dialogs.Click(message, "buttonOK");
            };
        }
    }
}
