// Small replacement of the outside DiversityWorkbench library: a literature reference read from
// the references catalog through a server connection, and the dialog that shows it.
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DiversityWorkbench
{
    public class ServerConnection
    {
        public ServerConnection(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        public string ConnectionString { get; private set; }
    }

    public class Reference
    {
        private ServerConnection _ServerConnection;

        public Reference(ServerConnection ServerConnection)
        {
            this._ServerConnection = ServerConnection;
        }

        /// <summary>
        /// The fields of the reference that the URI names; its ID is the URI's last part.
        /// </summary>
        internal DataTable Values(string URI)
        {
            DataTable dt = new DataTable();
            int ID;
            if (int.TryParse(URI.Substring(URI.LastIndexOf('/') + 1), out ID))
            {
                using (SqlDataAdapter Adapter = new SqlDataAdapter("SELECT Title AS Titel, Authors AS Autoren, PublicationYear AS Jahr, " +
                    "Periodical AS Zeitschrift, Volume AS Band, Pages AS Seiten FROM Reference WHERE ReferenceID = @ID", this._ServerConnection.ConnectionString))
                {
                    Adapter.SelectCommand.Parameters.AddWithValue("@ID", ID);
                    Adapter.Fill(dt);
                }
            }
            return dt;
        }
    }

    public class FormRemoteQuery : Form
    {
        public FormRemoteQuery(string URI, Reference Reference)
        {
            DataTable dt = Reference.Values(URI);
            TextBox textBoxReference = new TextBox();
            textBoxReference.Multiline = true;
            textBoxReference.ReadOnly = true;
            textBoxReference.Dock = DockStyle.Fill;
            textBoxReference.Text = URI + "\r\n\r\n";
            if (dt.Rows.Count == 0)
            {
                textBoxReference.Text += "Keine Literaturangabe zu dieser URI gefunden.";
            }
            else
            {
                foreach (DataColumn C in dt.Columns)
                {
                    textBoxReference.Text += C.ColumnName + ": " + dt.Rows[0][C] + "\r\n";
                }
            }
            this.Controls.Add(textBoxReference);
            this.ClientSize = new System.Drawing.Size(480, 220);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Literatur";
        }
    }
}
