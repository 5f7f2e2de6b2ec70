/*
 * Opens a connection with the login as both user name and password, switches to the test catalog
 * if another one is current, sets the project and unit IDs to -1 and shows a new main window. The
 * other helpers work on that window through reflection. Get and Call reach private instance fields
 * and methods by name, and Find searches a control tree. WhileOpen polls the open forms with a
 * Windows Forms timer so that a dialog can be inspected and closed while Open is still running.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxreZa.Tests
{
    /// <summary>
    /// Logs in to the stand-in's test catalog and reaches the main window's private members as
    /// its own events do.
    /// </summary>
    internal static class Session
    {
        public static FormIxreZa Start(string Login = "admin")
        {
            Connection.Open(Login, Login);
            if (Connection.Database() != Connection.TestDatabase)
            {
                Connection.ChangeDatabase();
            }
            Connection.setProjectID(-1);
            Connection.setUnitID(-1);
            FormIxreZa Form = new FormIxreZa();
            Form.Show();
            return Form;
        }

        public static T Get<T>(object Owner, string Name)
        {
            // Only non-public instance fields that GetField finds on the runtime type are reached.
            // An unknown name makes GetField return null, so GetValue then throws.
            return (T)Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
        }

        /// <summary>
        /// Runs the action that opens a dialog, inspects the dialog once it is open and closes it.
        /// </summary>
        public static void WhileOpen<T>(Action Open, Action<T> Inspect) where T : Form
        {
            Exception Failure = null;
            bool Seen = false;
            using (Timer Timer = new Timer())
            {
                Timer.Interval = 200;
                Timer.Tick += (Sender, e) =>
                {
                    T Dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (Dialog != null)
                    {
                        // Stopping first keeps a later tick from handling the same dialog while
                        // Inspect runs.
                        Timer.Stop();
                        Seen = true;
                        try
                        {
                            Inspect(Dialog);
                        }
                        catch (Exception ex)
                        {
                            // The failure is kept instead of thrown inside Tick, so it is raised
                            // after Open returns.
                            Failure = ex;
                        }
                        // Closing even after a failure lets Open return.
                        Dialog.Close();
                    }
                };
                Timer.Start();
                Open();
            }
            // Seen stays false if Open returned before a tick found the dialog.
            Assert.True(Seen, typeof(T).Name + " did not open");
            if (Failure != null)
            {
                throw new Exception(Failure.Message, Failure);
            }
        }

        public static T Find<T>(Control Parent) where T : Control
        {
            // Direct children are checked before any grandchild, then each child's subtree is
            // searched in order. The result is null if nothing matches.
            return Parent.Controls.OfType<T>().FirstOrDefault() ?? Parent.Controls.Cast<Control>().Select(C => Find<T>(C)).FirstOrDefault(C => C != null);
        }

        public static object Call(object Owner, string Name, params object[] Arguments)
        {
            // Invoke wraps exceptions from the target method in TargetInvocationException.
            return Owner.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Owner, Arguments);
        }
    }
}
