/*
 * A fixed-size dialog showing the program name with Application.ProductVersion and one OK button.
 */
using System.Windows.Forms;

namespace IxreZa
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout()
        {
            Label labelAbout = new Label();
            labelAbout.Dock = DockStyle.Fill;
            labelAbout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelAbout.Text = "IxreZa-Editor\r\nVersion " + Application.ProductVersion;
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.Dock = DockStyle.Bottom;
            // Shown with ShowDialog, this result closes the dialog, and AcceptButton makes Enter
            // press it.
            buttonOK.DialogResult = DialogResult.OK;
            this.Controls.Add(labelAbout);
            this.Controls.Add(buttonOK);
            this.AcceptButton = buttonOK;
            this.ClientSize = new System.Drawing.Size(260, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Info";
        }
    }
}
