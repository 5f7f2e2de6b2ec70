/*
 * A dialog that asks for a login and password and exposes both as read-only properties after it
 * closes. The buttons close it through their DialogResult, and a login passed in is shown already
 * filled in.
 */
using System.Windows.Forms;

namespace IxreZa
{
    /// <summary>
    /// Asks for the login and the password of the database server.
    /// </summary>
    public class FormLogin : Form
    {
        private TextBox textBoxLogin = new TextBox();
        private TextBox textBoxPassword = new TextBox();

        /// <summary>
        /// The login is prefilled, e.g. from the saved setting, and the caller reads Login and
        /// Password after ShowDialog returns OK.
        /// </summary>
        public FormLogin(string Login)
        {
            TableLayoutPanel Panel = new TableLayoutPanel();
            Panel.Dock = DockStyle.Fill;
            Panel.ColumnCount = 2;
            Panel.Padding = new Padding(6);
            Button buttonOK = new Button();
            buttonOK.Text = "Anmelden";
            // The DialogResult values make both buttons close the modal dialog without a click
            // handler.
            buttonOK.DialogResult = DialogResult.OK;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Abbrechen";
            buttonCancel.DialogResult = DialogResult.Cancel;
            this.textBoxLogin.Text = Login;
            this.textBoxLogin.Width = 180;
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.Width = 180;
            Panel.Controls.Add(new Label { Text = "Login:", AutoSize = true }, 0, 0);
            Panel.Controls.Add(this.textBoxLogin, 1, 0);
            Panel.Controls.Add(new Label { Text = "Passwort:", AutoSize = true }, 0, 1);
            Panel.Controls.Add(this.textBoxPassword, 1, 1);
            Panel.Controls.Add(buttonOK, 0, 2);
            Panel.Controls.Add(buttonCancel, 1, 2);
            this.Controls.Add(Panel);
            // Enter presses Anmelden and Escape presses Abbrechen.
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(290, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "IxreZa - Anmeldung";
            // When a login is already filled in, the focus starts in the password box.
            if (Login.Length > 0)
            {
                this.ActiveControl = this.textBoxPassword;
            }
        }

        /// <summary>
        /// Read straight from the text box, so it still holds the text after the dialog is hidden;
        /// Program shows the same form again after a failed login.
        /// </summary>
        public string Login
        {
            get { return this.textBoxLogin.Text; }
        }

        public string Password
        {
            get { return this.textBoxPassword.Text; }
        }
    }
}
