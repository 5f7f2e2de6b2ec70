/*
 * Finds identification units whose stored LastIdentificationCache is NULL or differs from the
 * taxonomic name of their newest identification, lists them in a read-only grid and rewrites that
 * cache on request. Loading the form runs Liste through Anzeigen, which binds the result, shows
 * the count and enables the button only when there are rows. The button collects the
 * IdentificationUnitID of every listed row, hands them to Korrigieren for a single UPDATE, and
 * then reloads the list so that corrected finds drop out. SQL errors from either step are shown in
 * a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace IxreZa.Wartung
{
    /// <summary>
    /// Lists the finds of the current catalog whose LastIdentificationCache is not the name of
    /// their newest identification, and corrects the cache.
    /// </summary>
    public class FormWartung : Form
    {
        #region Felder

        private DataGridView dataGridView = new DataGridView();
        private Label labelAnzahl = new Label();
        private Button buttonKorrigieren = new Button();

        #endregion

        #region Formular

        public FormWartung()
        {
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.labelAnzahl.Dock = DockStyle.Top;
            this.buttonKorrigieren.Text = "Korrigieren";
            this.buttonKorrigieren.Dock = DockStyle.Bottom;
            this.buttonKorrigieren.Click += this.buttonKorrigieren_Click;
            // The grid is added first so that WinForms docks it last, into the space that the top
            // label and the bottom button leave.
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.labelAnzahl);
            this.Controls.Add(this.buttonKorrigieren);
            this.ClientSize = new System.Drawing.Size(700, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Wartung - Letzte Bestimmung der Funde";
        }

        protected override void OnLoad(EventArgs e)
        {
            // The query runs when the form is first shown, not when it is constructed.
            base.OnLoad(e);
            this.Anzeigen();
        }

        private void Anzeigen()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                DataTable Table = Liste();
                this.dataGridView.DataSource = Table;
                // The label switches between singular and plural, for example "1 Fund" for one row
                // and "3 Funde" for three.
                this.labelAnzahl.Text = Table.Rows.Count.ToString() + (Table.Rows.Count == 1 ? " Fund" : " Funde") +
                    ", deren gespeicherte letzte Bestimmung nicht die neueste Bestimmung ist";
                // With no rows there is nothing to correct, so the button is disabled.
                this.buttonKorrigieren.Enabled = Table.Rows.Count > 0;
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
            this.Cursor = Cursors.Default;
        }

        private void buttonKorrigieren_Click(object sender, EventArgs e)
        {
            DataTable Table = this.dataGridView.DataSource as DataTable;
            // DataSource stays null when the first load failed before a table was bound, and the
            // button is then still enabled by default.
            if (Table == null)
            {
                return;
            }
            List<int> UnitIDs = new List<int>();
            foreach (DataRow R in Table.Rows)
            {
                UnitIDs.Add(Convert.ToInt32(R["IdentificationUnitID"]));
            }
            try
            {
                Korrigieren(UnitIDs);
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The list reloads whether or not the update failed. Corrected finds no longer match
            // the query and disappear from it. The count returned by Korrigieren is not used.
            this.Anzeigen();
        }

        #endregion

        #region Abfragen

        /// <summary>
        /// The finds whose cache is NULL or differs from the name of the newest identification
        /// (highest IdentificationSequence): IdentificationUnitID, LastIdentificationCache,
        /// NeuesteBestimmung.
        /// </summary>
        internal static DataTable Liste()
        {
            // The correlated MAX subquery joins only the newest identification of each unit: with
            // sequences 1, 2 and 3, only row 3 is joined. The IS NULL test is needed because
            // comparing a NULL cache with <> gives unknown, which would drop those rows. Units
            // whose newest identification has no name are left out, since there would be nothing
            // to write.
            return Connection.Select(Connection.Database(), "SELECT U.IdentificationUnitID, U.LastIdentificationCache, " +
                "I.TaxonomicName AS NeuesteBestimmung FROM IdentificationUnit AS U " +
                "INNER JOIN Identification AS I ON I.CollectionSpecimenID = U.CollectionSpecimenID AND I.IdentificationUnitID = U.IdentificationUnitID " +
                "AND I.IdentificationSequence = (SELECT MAX(X.IdentificationSequence) FROM Identification AS X " +
                "WHERE X.CollectionSpecimenID = U.CollectionSpecimenID AND X.IdentificationUnitID = U.IdentificationUnitID) " +
                "WHERE I.TaxonomicName IS NOT NULL AND (U.LastIdentificationCache IS NULL OR U.LastIdentificationCache <> I.TaxonomicName) " +
                "ORDER BY U.IdentificationUnitID");
        }

        /// <summary>
        /// Sets the cache of the finds to the name of their newest identification; returns the
        /// number of changed finds.
        /// </summary>
        internal static int Korrigieren(List<int> UnitIDs)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            // TOP 1 ordered by descending IdentificationSequence picks the same newest
            // identification that Liste finds with MAX. The IN list text comes from
            // Connection.InList, which is given the Parameters list; that same list is then passed
            // to Execute with the statement.
            return Connection.Execute("UPDATE IdentificationUnit SET LastIdentificationCache = " +
                "(SELECT TOP 1 I.TaxonomicName FROM Identification AS I " +
                "WHERE I.CollectionSpecimenID = IdentificationUnit.CollectionSpecimenID AND I.IdentificationUnitID = IdentificationUnit.IdentificationUnitID " +
                "ORDER BY I.IdentificationSequence DESC) " +
                "WHERE IdentificationUnitID IN (" + Connection.InList("@ID", UnitIDs, Parameters) + ")", Parameters.ToArray());
        }

        #endregion
    }
}
