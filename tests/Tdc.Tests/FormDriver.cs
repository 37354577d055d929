using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// Drives forms as a user would: finds their controls by name, clicks them, and acts on a
    /// modal window once it is open.
    /// </summary>
    internal static class FormDriver
    {
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static void Click(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        /// <summary>
        /// Runs the modal call; once a form of the type is open, acts on it.
        /// </summary>
        public static void WhenOpen<T>(Action<T> act, Action modal) where T : Form
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T && form.Visible)
                    {
                        timer.Stop();
                        act((T)form);
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                modal();
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Clicks the button of the form that is shown.
        /// </summary>
        public static void Click(Form form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }
    }

    /// <summary>
    /// Closes every message box, with the button of the given text where it has one, and cancels
    /// every file or folder dialog, that opens while it lives; counts them and keeps their titles.
    /// </summary>
    internal sealed class MessageBoxCloser : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };

        public MessageBoxCloser(string button = null)
        {
            Button = button;
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Visible && (open.GetType().Name.Contains("MessageBox") || open.GetType().Name == "DialogForm"))
                    {
                        Button answer = open.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", string.Empty) == Button);
                        if (answer != null) answer.PerformClick(); else open.Close();
                        Closed++;
                        Titles.Add(open.Text);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>The text of the button to click where a window has one.</summary>
        public string Button { get; set; }

        public int Closed { get; private set; }

        public System.Collections.Generic.List<string> Titles { get; } = new System.Collections.Generic.List<string>();

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
