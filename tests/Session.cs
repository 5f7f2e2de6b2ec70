using System.Reflection;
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
            return (T)Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
        }

        public static object Call(object Owner, string Name, params object[] Arguments)
        {
            return Owner.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Owner, Arguments);
        }
    }
}
