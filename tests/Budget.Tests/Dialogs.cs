using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TeltaTec.Tests
{
    /// <summary>
    /// Answers the dialogs that the program opens, the way a user would, while it waits for them.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Runs the call and hands each modal dialog that it opens, in turn, to the next answer;
        /// a form that was open before is none of them.
        /// </summary>
        public static void Answering(Action call, params Action<Form>[] answers)
        {
            Queue<Action<Form>> waiting = new Queue<Action<Form>>(answers);
            HashSet<Form> answered = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                    if (dialog != null && waiting.Count > 0)
                    {
                        answered.Add(dialog);
                        waiting.Dequeue()(dialog);
                    }
                };
                timer.Start();
                call();
            }
            Assert.Empty(waiting);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }

        public static void Choose(Form form, string comboName, string item)
        {
            ComboBox combo = Find<ComboBox>(form, comboName);
            combo.SelectedIndex = combo.FindStringExact(item);
        }

        /// <summary>
        /// Types the amount and moves on to the comment, so that the amount box is left.
        /// </summary>
        public static void EnterAmount(Form form, string text)
        {
            TextBox amount = Find<TextBox>(form, "textBoxTotalAmount");
            amount.Focus();
            amount.Text = text;
            Find<TextBox>(form, "textBoxComment").Focus();
        }
    }
}
