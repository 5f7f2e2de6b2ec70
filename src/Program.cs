using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace IxreZa
{
    static class Program
    {
        /// <summary>
        /// Asks for login and password until the connection opens or the user cancels, then opens
        /// the main window; without a login its work area stays disabled.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (FormLogin F = new FormLogin(IxreZa.Properties.Settings.Default.Login))
            {
                while (Connection.ConnectionString().Length == 0 && F.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Connection.Open(F.Login, F.Password);
                    }
                    catch (SqlException ex)
                    {
                        MessageBox.Show("Anmeldung fehlgeschlagen: " + ex.Message, "Anmeldung");
                    }
                }
            }
            Application.Run(new FormIxreZa());
        }
    }
}
