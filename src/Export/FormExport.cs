/*
 * Shows a two-column table built by a query delegate that the constructor receives: by default one
 * row per TK25 quadrant listing its taxa, while subclasses pass other titles and queries. On load
 * it refuses to run without a chosen project, then fills a read-only grid. Group turns the sorted
 * quadrant-taxon pairs from Pairs into one row per key with a comma-separated list, and the save
 * button writes the grid's table to a tab-separated file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace IxreZa.Export
{
    /// <summary>
    /// The TK25 quadrants of the chosen project, each with the taxa of the last identifications
    /// found there; the rows can be saved as a tab-separated text file.
    /// </summary>
    public class FormExport : Form
    {
        #region Felder

        private DataGridView dataGridView = new DataGridView();
        /// <summary>
        /// The row query is called only once, in OnLoad, and its result becomes the grid's data
        /// source.
        /// </summary>
        private Func<DataTable> _Rows;

        #endregion

        #region Formular

        /// <summary>
        /// Passes the static Rows method as the query; subclasses use the protected constructor
        /// with their own.
        /// </summary>
        public FormExport() : this("Export - Sippen je Quadrant", Rows)
        {
        }

        /// <summary>
        /// The grid (Fill) is added before the button (Bottom). Docking starts from the control
        /// added last, so the button takes its strip first and the grid fills the rest without
        /// being covered.
        /// </summary>
        protected FormExport(string Title, Func<DataTable> Rows)
        {
            this._Rows = Rows;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            Button buttonSpeichern = new Button();
            buttonSpeichern.Text = "Speichern";
            buttonSpeichern.Dock = DockStyle.Bottom;
            buttonSpeichern.Click += this.buttonSpeichern_Click;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(buttonSpeichern);
            this.ClientSize = new System.Drawing.Size(700, 500);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Title;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The project id comes back as a string, so the unset value is tested as "-1".
            if (Connection.ProjectID() == "-1")
            {
                MessageBox.Show("Bitte ein Projekt auswählen");
                // Closing from OnLoad is followed by return so that the query never runs.
                this.Close();
                return;
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Only SqlExceptions are caught and shown.
                this.dataGridView.DataSource = this._Rows();
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The wait cursor is reset whether or not the query succeeded.
            this.Cursor = Cursors.Default;
        }

        #endregion

        #region Zeilen

        /// <summary>
        /// One row per quadrant, sorted, with its taxa: Quadrant, Taxa.
        /// </summary>
        public static DataTable Rows()
        {
            return Group("Quadrant", "Taxon", "Taxa");
        }

        /// <summary>
        /// One row per value of KeyColumn ("Quadrant" or "Taxon"), sorted, with the values of
        /// ValueColumn joined by ", " in the column ListColumn.
        /// </summary>
        protected static DataTable Group(string KeyColumn, string ValueColumn, string ListColumn)
        {
            // Equal keys must arrive next to each other, which the ORDER BY passed to Pairs
            // ensures. Each pair is compared only with the last result row, e.g. (1234/1, A),
            // (1234/1, B), (1234/2, A) give "1234/1" with "A, B" and "1234/2" with "A".
            DataTable Result = new DataTable();
            Result.Columns.Add(KeyColumn);
            Result.Columns.Add(ListColumn);
            DataRow Row = null;
            foreach (DataRow R in Pairs(KeyColumn + ", " + ValueColumn).Rows)
            {
                if (Row == null || Row[0].ToString() != R[KeyColumn].ToString())
                {
                    // Rows.Add returns the new row, which becomes the current group.
                    Row = Result.Rows.Add(R[KeyColumn], R[ValueColumn]);
                }
                else
                {
                    // Row[1] is an object holding text, so += concatenates the next value after ",
                    // ".
                    Row[1] += ", " + R[ValueColumn];
                }
            }
            return Result;
        }

        /// <summary>
        /// The distinct pairs of TK25 quadrant and taxon of the last identification (highest
        /// IdentificationSequence) of the project's finds; finds without a quadrant are left out.
        /// OrderBy is one of the fixed column lists of Group.
        /// </summary>
        private static DataTable Pairs(string OrderBy)
        {
            // The quadrant is the sheet, '/', and the first character of Location2; an empty
            // Location2 yields NULL, and such rows, as well as rows without a taxon, are dropped
            // by the outer WHERE. DISTINCT keeps one pair for several finds of the same taxon in
            // the same quadrant. The project id is parsed back from its string.
            return Connection.Select(Connection.Database(), "SELECT DISTINCT Q.Quadrant, Q.Taxon FROM (" +
                "SELECT CASE WHEN len(L.Location2) = 0 THEN NULL ELSE L.Location1 + '/' + substring(L.Location2, 1, 1) END AS Quadrant, " +
                "I.TaxonomicName AS Taxon " +
                "FROM CollectionEventLocalisation AS L " +
                "INNER JOIN CollectionSpecimen AS S ON S.CollectionEventID = L.CollectionEventID " +
                "INNER JOIN CollectionProject AS P ON P.CollectionSpecimenID = S.CollectionSpecimenID " +
                "INNER JOIN IdentificationUnit AS U ON U.CollectionSpecimenID = S.CollectionSpecimenID " +
                "INNER JOIN Identification AS I ON I.CollectionSpecimenID = U.CollectionSpecimenID AND I.IdentificationUnitID = U.IdentificationUnitID " +
                "AND I.IdentificationSequence = (SELECT MAX(X.IdentificationSequence) FROM Identification AS X " +
                "WHERE X.CollectionSpecimenID = U.CollectionSpecimenID AND X.IdentificationUnitID = U.IdentificationUnitID) " +
                "WHERE L.LocalisationSystemID = 3 AND P.ProjectID = @ProjectID) AS Q " +
                "WHERE Q.Quadrant IS NOT NULL AND Q.Taxon IS NOT NULL ORDER BY " + OrderBy,
                new SqlParameter("@ProjectID", int.Parse(Connection.ProjectID())));
        }

        #endregion

        #region Speichern

        private void buttonSpeichern_Click(object sender, EventArgs e)
        {
            // The data source is not a DataTable when loading failed, so there is nothing to save.
            DataTable Table = this.dataGridView.DataSource as DataTable;
            if (Table == null)
            {
                return;
            }
            using (SaveFileDialog Dialog = new SaveFileDialog())
            {
                Dialog.Filter = "Textdatei (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
                // The default file name follows the first column, e.g. "Export_Quadrant.txt".
                Dialog.FileName = "Export_" + Table.Columns[0].ColumnName + ".txt";
                if (Dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // Every exception, including file errors, is caught and shown so that the form
                    // stays open.
                    Save(Table, Dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Speichern fehlgeschlagen: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the table as tab-separated UTF-8 text, the column names in the first line.
        /// </summary>
        internal static void Save(DataTable Table, string Path)
        {
            // Cells are joined with tabs, with NULL values written as empty text. Encoding.UTF8
            // also writes a byte order mark at the start of the file.
            List<string> Lines = new List<string>();
            List<string> Names = new List<string>();
            foreach (DataColumn C in Table.Columns)
            {
                Names.Add(C.ColumnName);
            }
            Lines.Add(string.Join("\t", Names));
            foreach (DataRow R in Table.Rows)
            {
                Lines.Add(string.Join("\t", R.ItemArray));
            }
            File.WriteAllLines(Path, Lines, Encoding.UTF8);
        }

        #endregion
    }
}
