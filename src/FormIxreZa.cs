/*
 * Drives the find editor: the user picks a project and a taxon, optionally widened by subordinate
 * taxa and synonyms and narrowed by TK and status, and Suchen lists the matching finds. Selecting
 * a find stores its unit ID in Connection, and FillFund loads that find into the typed dataset
 * tables that the read-only detail fields are bound to. The edit panels insert new identification
 * or status rows by SQL, either for the current find or for each selected one, then re-run
 * Suchen(true) to refresh the list and reselect the edited find. Connection holds the current
 * project and unit ID, and _TaxaURIs, filled by Suchen, is reused by DtMap when a map is built.
 * Every filter change goes through ResetFund, which empties the dataset and the list and enables
 * searching only when both a project and a taxon are chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;

namespace IxreZa
{
    public partial class FormIxreZa : Form
    {

        /// <summary>
        /// initForm must run after InitializeComponent because it sets data sources and states on
        /// the controls created there.
        /// </summary>
        public FormIxreZa()
        {
            InitializeComponent();
            this.initForm();
        }

        /// <summary>
        /// Connection.ChangeDatabase reports whether the switch happened; only then is the form
        /// rebuilt for the new database. The label then shows which one is active: a catalog name
        /// ending in "Test" gives the red-on-pink test look, any other gives green. The tooltip
        /// offers a switch to the other database.
        /// </summary>
        private void labelTest_Click(object sender, EventArgs e)
        {
            if (Connection.ChangeDatabase())
            {
                this.initForm();
                if (Connection.Database().EndsWith("Test"))
                {
                    this.labelTest.Text = "Test-Datenbank";
                    this.labelTest.ForeColor = System.Drawing.Color.Red;
                    this.labelTest.BackColor = System.Drawing.Color.Pink;
                    this.toolTip.SetToolTip(this.labelTest, "Auf Produktiv-Datenbank wechseln");
                }
                else
                {
                    this.labelTest.Text = "IxreZa";
                    this.labelTest.ForeColor = System.Drawing.Color.DarkGreen;
                    this.labelTest.BackColor = System.Drawing.Color.LightGreen;
                    this.toolTip.SetToolTip(this.labelTest, "Auf Test-Datenbank wechseln");
                }
            }
        }

        /// <summary>
        /// Prepares the form for the current connection; it runs at construction and again after
        /// each database switch.
        /// </summary>
        private void initForm()
        {
            // With no connection string the whole split container is disabled and nothing else is
            // set up, so the form stays inert.
            if (Connection.ConnectionString().Length == 0)
            {
                this.splitContainerMain.Enabled = false;
                return;
            }
            List<string> WorkbenchFiles = new List<string>();
            DiversityWorkbench.Settings.ModuleName = "IxreZa";
            WorkbenchFiles.Add("Karten");
            // The list passed to the directory copy holds the single entry "Karten".
            DiversityWorkbench.WorkbenchResources.WorkbenchDirectory.CopyWorkbenchDirectory(WorkbenchFiles);
            this.setTitle();

            // Projects are bound by ID, and comboBoxProject_SelectionChangeCommitted reads
            // ProjectID from the selected row.
            this.comboBoxProject.DataSource = Connection.dtProjectList();
            this.comboBoxProject.DisplayMember = "Project";
            this.comboBoxProject.ValueMember = "ProjectID";

            // The two edit panels follow Connection.IsReadOnly; the same check is repeated on
            // project change and on each find selection.
            this.groupBoxNeueBestimmung.Enabled = !Connection.IsReadOnly();
            this.groupBoxNeuerStatus.Enabled = !Connection.IsReadOnly();

            // The maintenance button is shown only to holders of the Administrator or db_owner
            // role.
            if (Connection.DatabaseRoles().Contains("Administrator") || Connection.DatabaseRoles().Contains("db_owner"))
            {
                this.buttonWartung.Visible = true;
            }
            else
            {
                this.buttonWartung.Visible = false;
            }
            // The designer starts every control at size 8, so fonts are reapplied only for another
            // stored size. The stored size must lie within the spinner's 8 to 12 range, because
            // Value rejects anything outside it. Setting Value raises ValueChanged, which stores
            // the same size and walks the controls a second time.
            if (IxreZa.Properties.Settings.Default.FontSize != 8)
            {
                this.initFontSize(null);
                this.numericUpDownFontSize.Value = IxreZa.Properties.Settings.Default.FontSize;
            }

        }

        /// <summary>
        /// The title shows database, user, project and product version; it is rebuilt on project
        /// change so the shown project stays current.
        /// </summary>
        private void setTitle()
        {
            this.Text = "IxreZa-Editor   DB: " + Connection.Database() + "   Benutzer: " + Connection.UserName() + "   Projekt: " + Connection.Project() + "   Version: " + Application.ProductVersion;
        }

        private void FormIxreZa_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The login is stored only when it is non-empty and differs from the saved one. Save runs
        /// on every close, so the font size chosen by the spinner is persisted too.
        /// </summary>
        private void FormIxreZa_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (IxreZa.Properties.Settings.Default.Login != Connection.Login() && Connection.Login().Length > 0)
            {
                IxreZa.Properties.Settings.Default.Login = Connection.Login();
            }
            IxreZa.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Only the first row of CollectionSpecimenReference is used, and only when its
        /// ReferenceURI is not NULL. The references connection is made by swapping the Initial
        /// Catalog in the current connection string. Both the test catalog and the productive
        /// catalog map to the same references catalog; a string naming neither is passed on
        /// unchanged. An empty URI string shows nothing.
        /// </summary>
        private void buttonSpecimenReference_Click(object sender, EventArgs e)
        {
            if (this.dataSetFund.CollectionSpecimenReference.Rows.Count > 0 && 
                !this.dataSetFund.CollectionSpecimenReference.Rows[0]["ReferenceURI"].Equals(DBNull.Value))
            {
                this.Cursor = Cursors.WaitCursor;
                DiversityWorkbench.Reference R = new DiversityWorkbench.Reference(new DiversityWorkbench.ServerConnection(Connection.ConnectionString().Replace("Initial Catalog=DiversityCollection_IxreZaTest;", "Initial Catalog=DiversityReferences_IxreZa;").Replace("Initial Catalog=DiversityCollection_IxreZa;", "Initial Catalog=DiversityReferences_IxreZa;")));
                string URI = this.dataSetFund.CollectionSpecimenReference.Rows[0]["ReferenceURI"].ToString();
                this.Cursor = Cursors.Default;
                if (URI.Length > 0)
                {
                    DiversityWorkbench.FormRemoteQuery F = new DiversityWorkbench.FormRemoteQuery(URI, R);
                    F.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The spinner is read-only for typing, so only its arrows change the value within 8 to 12;
        /// the value is stored before the walk because initFontSize reads it from the settings.
        /// </summary>
        private void numericUpDownFontSize_ValueChanged(object sender, EventArgs e)
        {
            IxreZa.Properties.Settings.Default.FontSize = (int)this.numericUpDownFontSize.Value;
            this.initFontSize();
        }

        /// <summary>
        /// Walks the control tree recursively; a null argument starts at the form's direct
        /// children. Each control gets a new font with its own family and style but the stored
        /// size, so bold group box captions stay bold. For example, size 10 turns the bold 8.25
        /// "Fund" caption into bold 10.
        /// </summary>
        private void initFontSize(Control C = null)
        {
            if (C != null)
            {
                try
                {
                    System.Drawing.Font F = C.Font;
                    float FontSize = IxreZa.Properties.Settings.Default.FontSize;
                    // The designer fonts are 8.25 points, so size 8 is mapped to 8.25 and choosing
                    // 8 restores the original look.
                    if (FontSize == 8F)
                        FontSize = 8.25F;
                    C.Font = new System.Drawing.Font(F.FontFamily, FontSize, F.Style);
                }
                catch (Exception)
                {
                }
                // Children are visited even when setting the parent's font failed, because the
                // empty catch swallows the error.
                foreach (Control C1 in C.Controls)
                {
                    this.initFontSize(C1);
                }
            }
            else
            {
                foreach (Control C1 in this.Controls)
                {
                    this.initFontSize(C1);
                }
            }
        }

        #region Suche

        #region Auswahllisten

        /// <summary>
        /// The typed text is passed to Connection.Taxa as the search pattern. The list is replaced
        /// only when rows come back, so a pattern with no match keeps the previous choices. The
        /// value member NameURI is what Suchen expands into _TaxaURIs.
        /// </summary>
        private void comboBoxTaxon_DropDown(object sender, EventArgs e)
        {
            DataTable dt = Connection.Taxa(this.comboBoxTaxon.Text);
            if (dt.Rows.Count > 0)
            {
                this.comboBoxTaxon.DataSource = dt;
                this.comboBoxTaxon.DisplayMember = "TaxonName";
                this.comboBoxTaxon.ValueMember = "NameURI";
            }
        }

        private void comboBoxTK_DropDown(object sender, EventArgs e)
        {
            // ProjectID is compared as a string, and "-1" means no project has been chosen yet.
            if (Connection.ProjectID() == "-1")
            {
                MessageBox.Show("Bitte ein Projekt auswählen");
                return;
            }
            // The TK list is loaded once; a project change sets DataSource to null so the next
            // drop-down reloads it.
            if (this.comboBoxTK.DataSource == null)
            {
                this.Cursor = Cursors.WaitCursor;
                this.comboBoxTK.DataSource = Connection.dtTkList();
                this.comboBoxTK.DisplayMember = "TK";
                this.comboBoxTK.ValueMember = "TK";
                this.Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Vorauswahl

        /// <summary>
        /// Each filter handler below only calls ResetFund, so the old result list never stays
        /// visible under changed filters.
        /// </summary>
        private void comboBoxTaxon_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.ResetFund();
        }

        private void comboBoxProject_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int ProjectID;
            // The ProjectID of the chosen row is parsed; a value that is not numeric leaves the
            // project, title and lists unchanged.
            if (int.TryParse(((DataRowView)this.comboBoxProject.SelectedItem)["ProjectID"].ToString(), out ProjectID))
            {
                Connection.setProjectID(ProjectID);
                this.groupBoxNeueBestimmung.Enabled = !Connection.IsReadOnly();
                this.groupBoxNeuerStatus.Enabled = !Connection.IsReadOnly();
                this.setTitle();
                // The TK list is dropped so that the next comboBoxTK_DropDown loads it again for
                // the new project.
                this.comboBoxTK.DataSource = null;
                this.ResetFund();
            }
        }

        private void comboBoxTK_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.ResetFund();
        }

        private void checkBoxSynonyms_CheckedChanged(object sender, EventArgs e)
        {
            this.ResetFund();
        }

        private void checkBoxHierarchy_CheckedChanged(object sender, EventArgs e)
        {
            this.ResetFund();
        }

        #endregion

        private void comboBoxStatus_DropDown(object sender, EventArgs e)
        {
            // The status list is loaded once. The UNION adds a row with NULL result and NULL text,
            // which shows as a blank entry, and a row with NULL result and the text "MISSING".
            // Ordering by AnalysisResult puts the NULL rows first in SQL Server. The shown text is
            // what Suchen and DtMap use as the filter: blank applies none, and "MISSING" becomes
            // an IS NULL test in DtMap.
            if (this.comboBoxStatus.DataSource == null)
            {
                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter("SELECT NULL AS AnalysisResult, NULL AS DisplayText UNION SELECT  AnalysisResult, DisplayText FROM AnalysisResult WHERE(AnalysisID = 2) UNION SELECT NULL AS AnalysisResult, 'MISSING' AS DisplayText ORDER BY AnalysisResult", Connection.ConnectionString());
                da.Fill(dt);
                this.comboBoxStatus.DataSource = dt;
                this.comboBoxStatus.DisplayMember = "DisplayText";
                this.comboBoxStatus.ValueMember = "AnalysisResult";
            }
        }

        private void comboBoxStatus_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.ResetFund();
        }

        /// <summary>
        /// Puts the search side back to its empty state after any filter change. Searching is
        /// allowed only when both a project and a taxon are selected; Suchen disables the button
        /// again after each run.
        /// </summary>
        private void ResetFund()
        {
            this.dataSetFund.Clear();
            this.listBoxTaxa.DataSource = null;
            this.groupBoxDetails.Text = "Fund";
            if (this.comboBoxProject.SelectedIndex > -1 && this.comboBoxTaxon.SelectedIndex > -1)
            {
                this.buttonSuche.Enabled = true;
            }
            else
            {
                this.buttonSuche.Enabled = false;
            }
            this.labelResult.Text = "";
        }

        /// <summary>
        /// Without a taxon chosen from the list Suchen has no NameURI to expand, so the user is
        /// stopped here.
        /// </summary>
        private void buttonSuche_Click(object sender, EventArgs e)
        {
            if (this.comboBoxTaxon.SelectedItem == null)
            {
                MessageBox.Show("Bitte ein Taxon aus der Liste wählen");
                return;
            }
            this.Suchen(false);
        }

        /// <summary>
        /// Runs the search and rebinds the find list. FundAnzeigen is true after an edit: the
        /// previously selected find is then looked up in the new results and reselected. Exceptions
        /// are shown as a message, and the cursor is reset after the catch in both cases.
        /// </summary>
        private void Suchen(bool FundAnzeigen = false)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                int UnitID = -1;
                if (FundAnzeigen)
                {
                    // The selected find's ID is read before the list is rebound, because rebinding
                    // replaces the selected item.
                    int.TryParse(((DataRowView)this.listBoxTaxa.SelectedItem)["IdentificationUnitID"].ToString(), out UnitID);
                }
                this.dataSetFund.Clear();
                this.groupBoxDetails.Text = "Fund";
                DataRowView drv = (DataRowView)this.comboBoxTaxon.SelectedItem;
                // The old index serves as the fallback selection when the edited find can't be
                // found again.
                int selectedIndex = this.listBoxTaxa.SelectedIndex;
                _TaxaURIs = new List<string>();
                _TaxaURIs.Add(drv["NameURI"].ToString());
                // The selected taxon is always included; subordinate taxa are added only when the
                // hierarchy box is checked, and Contains keeps every URI unique.
                if (this.checkBoxHierarchy.Checked)
                {
                    foreach (KeyValuePair<string, string> pair in IxreZa.Taxon.SubTaxa(drv["NameURI"].ToString()))
                    {
                        if (!_TaxaURIs.Contains(pair.Key))
                        {
                            _TaxaURIs.Add(pair.Key);
                        }
                    }
                }
                // Synonyms are collected after the hierarchy step, so synonyms of subordinate taxa
                // are included as well. With taxon A and subtaxon B, the list becomes A, B, then
                // the synonyms of A and of B that are not already present.
                if (this.checkBoxSynonyms.Checked)
                {
                    List<string> SynonymURIs = new List<string>();
                    foreach (string taxonURI in _TaxaURIs)
                    {
                        foreach (KeyValuePair<string, string> pair in IxreZa.Taxon.Synonyms(taxonURI))
                        {
                            if (!SynonymURIs.Contains(pair.Key))
                            {
                                SynonymURIs.Add(pair.Key);
                            }
                        }
                    }
                    foreach (string URI in SynonymURIs)
                    {
                        if (!_TaxaURIs.Contains(URI))
                        {
                            _TaxaURIs.Add(URI);
                        }
                    }
                }
                // The TK and status filters are passed as the combo boxes' shown text, not as
                // their value members.
                DataTable dtFunde = Connection.Funde(_TaxaURIs, this.comboBoxTK.Text, this.comboBoxStatus.Text);
                // The map button is enabled only when a table with columns comes back, which
                // guarantees that _TaxaURIs is set before DtMap reads it.
                if (dtFunde != null && dtFunde.Columns.Count > 0)
                {
                    this.listBoxTaxa.DataSource = dtFunde;
                    this.listBoxTaxa.DisplayMember = "DisplayText";
                    this.listBoxTaxa.ValueMember = "IdentificationUnitID";
                    this.labelResult.Text = dtFunde.Rows.Count.ToString() + " Fund";
                    // Gives the German plural: 1 gives "1 Fund", while 0 or 3 give "0 Funde" and
                    // "3 Funde".
                    if (dtFunde.Rows.Count != 1)
                    {
                        this.labelResult.Text += "e"; 
                    }
                    this.buttonSpreadsheetMap.Enabled = true;
                }
                else
                {
                    this.buttonSpreadsheetMap.Enabled = false;
                }
                // Searching is disabled until the next ResetFund, so an unchanged query is not run
                // twice.
                this.buttonSuche.Enabled = false;
                bool selectedIDfound = false;
                if (FundAnzeigen)
                {
                    // Clearing the selection first turns the next assignment into a real change.
                    // SelectedIndexChanged then fires and reloads the details, even when the match
                    // sits at the index already selected.
                    this.listBoxTaxa.SelectedIndex = -1;
                    for (int i = 0; i < dtFunde.Rows.Count; i++)
                    {
                        if (dtFunde.Rows[i]["IdentificationUnitID"].ToString() == UnitID.ToString())
                        {
                            this.listBoxTaxa.SelectedIndex = i;
                            selectedIDfound = true;
                            break;
                        }
                    }
                    if (!selectedIDfound)
                    {
                        // The old position is kept when the previously shown find is no longer
                        // among the results.
                        this.listBoxTaxa.SelectedIndex = selectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Loads the details of the current find into the dataset tables, and the bound fields
        /// refresh through their binding sources. Every query reads the IDs from Connection, so
        /// setUnitID must have been called first. Each table gets at most one row (TOP 1), except
        /// CollectionAgent, which lists every collector.
        /// </summary>
        private void FillFund()
        {
            this.Cursor = Cursors.WaitCursor;
            // VON and BIS join year, month and day with '/' and put '-' for each missing part; a
            // year with no month or day gives "YYYY/-/-".
            Connection.FillTable("SELECT TOP 1 CollectionEventID" +
", LocalityDescription, HabitatDescription" +
", CASE WHEN CollectionYear IS NULL THEN '-' ELSE CAST(CollectionYear AS varchar) END + '/' + CASE WHEN CollectionMonth IS NULL THEN '-' ELSE CAST(CollectionMonth AS varchar) END + '/' + CASE WHEN CollectionDay IS NULL THEN '-' ELSE CAST(CollectionDay AS varchar) END AS VON" +
", CASE WHEN CollectionEndYear IS NULL THEN '-' ELSE CAST(CollectionEndYear AS varchar) END + '/' + CASE WHEN CollectionEndMonth IS NULL THEN '-' ELSE CAST(CollectionEndMonth AS varchar) END + '/' + CASE WHEN CollectionEndDay IS NULL THEN '-' ELSE CAST(CollectionEndDay AS varchar) END AS BIS" +
", CollectorsEventNumber " +
"FROM CollectionEvent " +
"WHERE CollectionEventID = " + Connection.CollectionEventID()
, this.dataSetFund.CollectionEvent, false);
            // Only localisation rows with LocalisationSystemID 3 are read; their LocationAccuracy
            // feeds the accuracy box.
            Connection.FillTable("SELECT TOP 1 CollectionEventID, LocalisationSystemID, Location1, Location2, LocationAccuracy" +
" FROM CollectionEventLocalisation" +
" WHERE LocalisationSystemID = 3 AND CollectionEventID = " + Connection.CollectionEventID()
, this.dataSetFund.CollectionEventLocalisation, false);
            Connection.FillTable("SELECT TOP 1 C.CollectionName, U.CollectionSpecimenID" +
", U.IdentificationUnitID, U.SpecimenPartID " +
"FROM CollectionSpecimenPart AS P INNER JOIN IdentificationUnitInPart AS U ON P.CollectionSpecimenID = U.CollectionSpecimenID AND P.SpecimenPartID = U.SpecimenPartID INNER JOIN Collection AS C ON P.CollectionID = C.CollectionID " + 
"WHERE U.IdentificationUnitID = " + Connection.IdentificationUnitID()
, this.dataSetFund.Collection, false);
            // This query and the next read the same status analysis (AnalysisID 2) in opposite
            // order. Descending AnalysisNumber gives the latest status and its notes; ascending
            // gives the first one for IdentificationUnitAnalysis1. AnalysisNumber is text, so the
            // order is textual, which matches the one-character numbering in NeuerStatus.
            Connection.FillTable("SELECT TOP 1 " +
" CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber, AnalysisResult, Notes " +
" FROM IdentificationUnitAnalysis " +
" WHERE(AnalysisID = 2) AND IdentificationUnitID = " + Connection.IdentificationUnitID() + " ORDER BY AnalysisNumber DESC"
, this.dataSetFund.IdentificationUnitAnalysis, false);
            Connection.FillTable("SELECT TOP 1 " +
" CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber, AnalysisResult " +
" FROM IdentificationUnitAnalysis " +
" WHERE(AnalysisID = 2) AND IdentificationUnitID = " + Connection.IdentificationUnitID() + " ORDER BY AnalysisNumber"
, this.dataSetFund.IdentificationUnitAnalysis1, false);
            // Ascending IdentificationSequence gives the first identification of the unit.
            Connection.FillTable("SELECT TOP 1 " +
"CollectionSpecimenID, IdentificationUnitID, IdentificationSequence, TaxonomicName, ResponsibleName " +
"FROM Identification AS I " +
"WHERE IdentificationUnitID = " + Connection.IdentificationUnitID()
+ " ORDER BY IdentificationSequence"
, this.dataSetFund.Identification, false);
            // The last identification is the highest sequence among rows whose name matches the
            // unit's LastIdentificationCache. LinkToBIB rewrites the NameURI prefix into a web
            // link, and the text after its last '=' is shown as taxnr in the caption.
            Connection.FillTable("SELECT TOP 1 I.TaxonomicName AS Taxon, I.CollectionSpecimenID, I.IdentificationUnitID" +
", I.IdentificationSequence, U.Notes, I.Notes AS IdentificationNotes, ResponsibleName " +
" ,replace(I.[NameURI], 'http://tnt.diversityworkbench.de/TaxonNames_Plants/', 'http://daten.pflanzenportal.example/de/info_pflanzen.php?taxnr=') AS LinkToBIB " +
"FROM Identification AS I INNER JOIN " +
" IdentificationUnit AS U ON I.CollectionSpecimenID = U.CollectionSpecimenID AND I.IdentificationUnitID = U.IdentificationUnitID AND I.TaxonomicName = U.LastIdentificationCache " +
" WHERE I.IdentificationUnitID = " + Connection.IdentificationUnitID()
+ " ORDER BY IdentificationSequence DESC"
, this.dataSetFund.LastIdentification, false);
            // The LEFT OUTER JOIN still yields a row, with a NULL source name, for a specimen that
            // has no external data source.
            Connection.FillTable("SELECT TOP 1 S.ReferenceTitle, E.ExternalDatasourceName, S.CollectionSpecimenID, S.CollectionEventID " +
"FROM CollectionSpecimen AS S INNER JOIN " +
" IdentificationUnit AS U ON S.CollectionSpecimenID = U.CollectionSpecimenID LEFT OUTER JOIN " +
" CollectionExternalDatasource AS E ON S.ExternalDatasourceID = E.ExternalDatasourceID " + 
"WHERE U.IdentificationUnitID = " + Connection.IdentificationUnitID()
, this.dataSetFund.CollectionSpecimen, false);
            // No TOP limit here, so the finder list box shows all collectors in CollectorsSequence
            // order.
            Connection.FillTable(
                "SELECT /*TOP 1*/ CollectionAgent.CollectionSpecimenID, CollectionAgent.CollectorsName" +
                ", CollectionAgent.CollectorsSequence " +
                " FROM CollectionAgent INNER JOIN" +
                " IdentificationUnit AS U ON CollectionAgent.CollectionSpecimenID = U.CollectionSpecimenID" +
                " WHERE U.IdentificationUnitID =  " + Connection.IdentificationUnitID()
                + " ORDER BY CollectionAgent.CollectorsSequence"
                , this.dataSetFund.CollectionAgent, false);
            // The lowest ReferenceID comes first, and buttonSpecimenReference_Click reads exactly
            // that row.
            Connection.FillTable("SELECT TOP 1 CollectionSpecimenReference.CollectionSpecimenID" +
", CollectionSpecimenReference.ReferenceID, CollectionSpecimenReference.ReferenceTitle" +
", CollectionSpecimenReference.ReferenceURI " +
"FROM CollectionSpecimenReference INNER JOIN " +
" IdentificationUnit AS U ON CollectionSpecimenReference.CollectionSpecimenID = U.CollectionSpecimenID " +
" WHERE U.IdentificationUnitID =  " + Connection.IdentificationUnitID()
+ " ORDER BY CollectionSpecimenReference.ReferenceID"
, this.dataSetFund.CollectionSpecimenReference, false);
            this.Cursor = Cursors.Default;
        }

        private void listBoxTaxa_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listBoxTaxa.SelectedItem != null)
            {
                DataRowView drv = (DataRowView)this.listBoxTaxa.SelectedItem;
                int UnitID = -1;
                if (int.TryParse(drv["IdentificationUnitID"].ToString(), out UnitID))
                {
                    // Details are reloaded only for a different find, or when the dataset was
                    // emptied by Suchen or ResetFund; a repeated event for the same find does no
                    // database work.
                    if (UnitID.ToString() != Connection.IdentificationUnitID() || this.dataSetFund.CollectionSpecimen.Rows.Count == 0)
                    {
                        // The unit ID is stored before FillFund because all of its queries read it
                        // from Connection.
                        Connection.setUnitID(UnitID);
                        this.FillFund();
                        // The caption is the list's DisplayText with each '|' replaced by two
                        // spaces.
                        this.groupBoxDetails.Text = drv["DisplayText"].ToString().Replace("|", "  ");
                        if (this.lastIdentificationBindingSource.Current != null)
                        {
                            DataRowView dv = (DataRowView)this.lastIdentificationBindingSource.Current;
                            if (!dv["LinkToBIB"].Equals(DBNull.Value) && dv["LinkToBIB"].ToString().Length > 0)
                            {
                                string taxnr = dv["LinkToBIB"].ToString();
                                // Takes the text after the last '='; a link ending in "taxnr=1234"
                                // adds "  (taxnr: 1234)" to the caption.
                                taxnr = taxnr.Substring(taxnr.LastIndexOf("=") + 1);
                                this.groupBoxDetails.Text += "  (taxnr: " + taxnr +")";
                            }
                        }
                    }
                }
                // The edit panels are re-enabled on every selection, even when the details were
                // not reloaded.
                this.groupBoxNeueBestimmung.Enabled = !Connection.IsReadOnly();
                this.groupBoxNeuerStatus.Enabled = !Connection.IsReadOnly();
            }
        }

        #endregion

        private void linkLabelLinkToBiB_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link text comes from the bound LinkToBIB column; any failure to start it is
                // silently ignored.
                Process.Start(this.linkLabelLinkToBiB.Text);
            }
            catch (Exception)
            {
            }
        }

        private void buttonInfo_Click(object sender, EventArgs e)
        {
            // Shows the program information as a modal dialog.
            FormAbout f = new FormAbout();
            f.ShowDialog();

        }

        #region Sippen

        private void buttonSippen_Click(object sender, EventArgs e)
        {
            // Both export buttons open their dialogs modally, and the dialogs take no state from
            // this form.
            IxreZa.Export.FormExport f = new IxreZa.Export.FormExport();
            f.ShowDialog();

        }

        private void buttonExportTaxa_Click(object sender, EventArgs e)
        {
            IxreZa.Export.FormExportAnalogListe f = new IxreZa.Export.FormExportAnalogListe();
            f.ShowDialog();
        }

        #endregion

        #region Export

        #region Neue Bestimmung

        private void comboBoxNewIdent_DropDown(object sender, EventArgs e)
        {
            // Unlike the taxon search box, this list is replaced even when the pattern finds
            // nothing.
            this.comboBoxNewIdent.DataSource = Connection.Taxa(this.comboBoxNewIdent.Text);
            this.comboBoxNewIdent.DisplayMember = "TaxonName";
            this.comboBoxNewIdent.ValueMember = "NameURI";
        }

        private void buttonNewIdent_Click(object sender, EventArgs e)
        {
            if (this.comboBoxNewIdent.SelectedItem == null)
            {
                MessageBox.Show("Bitte ein Taxon aus der Liste wählen");
                return;

            }

            // Targets the find last loaded by FillFund, not the list's current selection;
            // Suchen(true) then refreshes the list and reselects that find.
            this.NeueBestimmung(Connection.IdentificationUnitID());
            this.Suchen(true);
        }

        private void buttonNewIdentForAll_Click(object sender, EventArgs e)
        {
            if (this.comboBoxNewIdent.SelectedItem == null)
            {
                MessageBox.Show("Bitte ein Taxon aus der Liste wählen");
                return;

            }
            // Stops when no search result is bound or the bound table is empty.
            if (this.listBoxTaxa.DataSource == null || (this.listBoxTaxa.DataSource != null && ((DataTable)this.listBoxTaxa.DataSource).Rows.Count == 0))
            {
                MessageBox.Show("Keine Funde ausgewählt");
                return;
            }

            // Each selected find gets its own insert, and a single Suchen(true) refreshes the list
            // afterwards.
            foreach (DataRowView drv in this.listBoxTaxa.SelectedItems)
            {
                this.NeueBestimmung(drv["IdentificationUnitID"].ToString());
            }
            this.Suchen(true);
        }

        /// <summary>
        /// Appends an identification to one unit; UnitID goes into the SQL unquoted, so it must be
        /// a numeric ID.
        /// </summary>
        private void NeueBestimmung(string UnitID)
        {
            DataRowView drv = (DataRowView)this.comboBoxNewIdent.SelectedItem;
            // Single quotes are doubled so that each value stays inside its SQL string literal.
            string NewTaxon = drv["TaxonName"].ToString().Replace("'", "''");
            string NewTaxonURI = drv["NameURI"].ToString().Replace("'", "''");
            string BestimmungsNote = this.BestimmungsNotes.Replace("'", "''");
            if (this.textBoxNewIdentNotes.Text.Length > 0)
            {
                // The fixed note always comes first, and a user note is added after "; ".
                BestimmungsNote += "; " + this.textBoxNewIdentNotes.Text.Replace("'", "''");
            }
            // The batch finds the unit's specimen, sets the next sequence to the current highest
            // plus one, and inserts the new row. With sequences 1 and 2 present, the new row gets
            // 3. Today's date is stored both whole and split into day, month and year; the
            // category is "expert assignment", and the current user is recorded as responsible.
            Connection.ExecuteSQL("DECLARE @UnitID int; set @UnitID =" + UnitID + " " +
"; DECLARE @ID int; set @ID = (select TOP 1 CollectionSpecimenID from IdentificationUnit U where IdentificationUnitID = @UnitID) " +
"; DECLARE @Sequence smallint; set @Sequence = (select TOP 1 IdentificationSequence + 1 from Identification U where IdentificationUnitID = @UnitID order by IdentificationSequence desc) " +
"; INSERT INTO Identification " +
"(CollectionSpecimenID, IdentificationUnitID, IdentificationSequence, IdentificationDate, IdentificationDay, IdentificationMonth, IdentificationYear, TaxonomicName, NameURI, IdentificationCategory, Notes, ResponsibleName) " +
"VALUES" +
"(@ID, @UnitID, @Sequence, GETDATE(), DAY(GETDATE()), MONTH(GETDATE()), YEAR(GETDATE())" +
", '" + NewTaxon + "'" +
", '" + NewTaxonURI + "'" +
", 'expert assignment'" +
", '" + BestimmungsNote + "'" +
", '" + Connection.UserName().Replace("'", "''") + "') ");
        }


        #endregion

        #region Neuer Status

        private void comboBoxStatusNeu_DropDown(object sender, EventArgs e)
        {
            // Loaded once, limited to a fixed set of result codes for AnalysisID 2; the same query
            // feeds the correction panel's status list.
            if (this.comboBoxStatusNeu.DataSource == null)
            {
                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter("SELECT  AnalysisResult, DisplayText FROM AnalysisResult WHERE(AnalysisID = 2) AND AnalysisResult IN('-', '+', '2', '3', '4', '5', '6', '7', '8', '9', '99', 'D', 'E', 'I', 'K', 'U', 'Z') ORDER BY AnalysisResult", Connection.ConnectionString());
                da.Fill(dt);
                this.comboBoxStatusNeu.DataSource = dt;
                this.comboBoxStatusNeu.DisplayMember = "DisplayText";
                this.comboBoxStatusNeu.ValueMember = "AnalysisResult";
            }
        }

        private void buttonStatusNeu_Click(object sender, EventArgs e)
        {
            if (this.comboBoxStatusNeu.SelectedItem == null)
            {
                MessageBox.Show("Bitte einen Status aus der Liste auswählen");
                return;

            }

            // Like buttonNewIdent_Click, this targets the find last loaded into the details.
            this.NeuerStatus(Connection.IdentificationUnitID());
            this.Suchen(true);
        }

        private void buttonStatusNeuAlle_Click(object sender, EventArgs e)
        {
            if (this.comboBoxStatusNeu.SelectedItem == null)
            {
                MessageBox.Show("Bitte einen Status aus der Liste auswählen");
                return;

            }
            if (this.listBoxTaxa.DataSource == null || (this.listBoxTaxa.DataSource != null && ((DataTable)this.listBoxTaxa.DataSource).Rows.Count == 0))
            {
                MessageBox.Show("Keine Funde ausgewählt");
                return;
            }

            // One status row per selected find, then a single refresh.
            foreach (DataRowView drv in this.listBoxTaxa.SelectedItems)
            {
                this.NeuerStatus(drv["IdentificationUnitID"].ToString());
            }
            this.Suchen(true);

        }

        /// <summary>
        /// Appends a status analysis (AnalysisID 2) to one unit; UnitID goes into the SQL unquoted,
        /// so it must be numeric.
        /// </summary>
        private void NeuerStatus(string UnitID)
        {
            string StatusNote = this.StatusNotes;
            if (this.textBoxStatusNeuNotes.Text.Length > 0)
            {
                StatusNote += "; " + this.textBoxStatusNeuNotes.Text;
            }
            // @Nr takes the first character of the textually highest existing AnalysisNumber. A
            // unit without any gets '1', which the following increment turns into '2'. Otherwise
            // '9' becomes 'A' and any other character moves one ASCII step on: '5' gives '6', and
            // 'A' gives 'B'. The stored AnalysisResult is the combo's shown text, its DisplayText
            // column, and the date is stored as text in style 23, yyyy-mm-dd.
            Connection.ExecuteSQL("DECLARE @UnitID int; set @UnitID = " + UnitID + "; " +
  "DECLARE @ID int; set @ID = (select TOP 1 CollectionSpecimenID from IdentificationUnit U where IdentificationUnitID = @UnitID); " +
   "DECLARE @Nr varchar(10); set @Nr = (select TOP 1 SUBSTRING(AnalysisNumber, 1, 1) from IdentificationUnitAnalysis where IdentificationUnitID = @UnitID and AnalysisID = 2 order by AnalysisNumber desc);  " +
   "if (@Nr is null) begin set @Nr = '1'; end; " +
   "if (@Nr = '9') begin set @Nr = 'A'; end else begin set @Nr = char(ascii(@Nr) + 1); end ; " +
    "INSERT INTO IdentificationUnitAnalysis " +
    "(CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber, AnalysisResult, ResponsibleName, AnalysisDate, Notes) " +
    "VALUES" +
     "(@ID, @UnitID, 2, @Nr" +
     ", N'" + this.comboBoxStatusNeu.Text.Replace("'", "''") + "'" +
     ", '" + Connection.UserName().Replace("'", "''") + "', " +
     "convert(nvarchar(10), GETDATE(), 23)" +
     ", N'" + StatusNote.Replace("'", "''") + "'" +
     ") ");
        }

        #endregion

    #region Falsche Bestimmung

    private void comboBoxFalscheBestimmungKorrigierenBestimmung_DropDown(object sender, EventArgs e)
    {
        // Rebuilt on every drop-down from the typed pattern, with NameURI as the value member.
        this.comboBoxFalscheBestimmungKorrigierenBestimmung.DataSource = Connection.Taxa(this.comboBoxFalscheBestimmungKorrigierenBestimmung.Text);
        this.comboBoxFalscheBestimmungKorrigierenBestimmung.DisplayMember = "TaxonName";
        this.comboBoxFalscheBestimmungKorrigierenBestimmung.ValueMember = "NameURI";
    }

    private void comboBoxFalscheBestimmungKorrigierenStatus_DropDown(object sender, EventArgs e)
    {
        // Loaded once, from the same restricted status query as comboBoxStatusNeu.
        if (this.comboBoxFalscheBestimmungKorrigierenStatus.DataSource == null)
        {
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter("SELECT  AnalysisResult, DisplayText FROM AnalysisResult WHERE(AnalysisID = 2) AND AnalysisResult IN('-', '+', '2', '3', '4', '5', '6', '7', '8', '9', '99', 'D', 'E', 'I', 'K', 'U', 'Z') ORDER BY AnalysisResult", Connection.ConnectionString());
            da.Fill(dt);
            this.comboBoxFalscheBestimmungKorrigierenStatus.DataSource = dt;
            this.comboBoxFalscheBestimmungKorrigierenStatus.DisplayMember = "DisplayText";
            this.comboBoxFalscheBestimmungKorrigierenStatus.ValueMember = "AnalysisResult";
        }
    }

    private void buttonFalscheBestimmungKorrigierenEintragen_Click(object sender, EventArgs e)
    {
        if (this.comboBoxFalscheBestimmungKorrigierenBestimmung.SelectedItem == null)
        {
            MessageBox.Show("Bitte ein Taxon aus der Liste wählen");
            return;

        }
        if (this.comboBoxFalscheBestimmungKorrigierenStatus.SelectedItem == null)
        {
            MessageBox.Show("Bitte einen Status aus der Liste auswählen");
            return;
        }

        // The list is refreshed only when the correction reports success.
        if (this.FalscheBestimmungKorrigieren(Connection.IdentificationUnitID()))
        {
            this.Suchen(true);
        }
    }

    private void buttonFalscheBestimmungKorrigierenFuerAusgewaehlte_Click(object sender, EventArgs e)
    {
        if (this.comboBoxFalscheBestimmungKorrigierenBestimmung.SelectedItem == null)
        {
            MessageBox.Show("Bitte ein Taxon aus der Liste wählen");
            return;

        }
        if (this.comboBoxFalscheBestimmungKorrigierenStatus.SelectedItem == null)
        {
            MessageBox.Show("Bitte einen Status aus der Liste auswählen");
            return;
        }
        if (this.listBoxTaxa.DataSource == null || (this.listBoxTaxa.DataSource != null && ((DataTable)this.listBoxTaxa.DataSource).Rows.Count == 0))
        {
            MessageBox.Show("Keine Funde ausgewählt");
            return;
        }

        // The list is refreshed only if every selected find reported success; a single failure
        // leaves the list as it was.
        bool allDone = true;
        foreach (DataRowView drv in this.listBoxTaxa.SelectedItems)
        {
            if (!this.FalscheBestimmungKorrigieren(drv["IdentificationUnitID"].ToString()))
            {
                allDone = false;
            }
        }
        if (allDone)
        {
            this.Suchen(true);
        }
    }

    private bool FalscheBestimmungKorrigieren(string UnitID)
        {
            MessageBox.Show("available in upcoming version");
            return false;
        }

        #endregion

        #region Wartung

        private void buttonWartung_Click(object sender, EventArgs e)
        {
            // Opens the maintenance dialog modally; initForm shows this button only to the admin
            // roles.
            IxreZa.Wartung.FormWartung f = new IxreZa.Wartung.FormWartung();
            f.ShowDialog();

        }

        #endregion

        /// <summary>
        /// Filled anew by each DtMap call and returned from it.
        /// </summary>
        private DataTable _DtMap;
        /// <summary>
        /// Builds the table for the map from the last search: the same taxon URIs, the current
        /// project, and the TK and status filters. _TaxaURIs must already be filled by Suchen. The
        /// column order matters, because buttonSpreadsheetMap_Click addresses the columns by index.
        /// </summary>
        private DataTable DtMap()
        {
            this._DtMap = new DataTable();
            string TaxaURIs = "";
            // Joins the URIs into a quoted SQL list: a and b give "'a', 'b'". Suchen always puts
            // at least the selected taxon into the list.
            foreach (string URI in this._TaxaURIs)
            {
                if (TaxaURIs.Length > 0)
                    TaxaURIs += ", ";
                TaxaURIs += "'" + URI.Replace("'", "''") + "'";
            }

            // AverageYear is (start + end) / 2 in integer arithmetic, or whichever single year is
            // present. TK25_Quad is Location1, a '/', and the first character of Location2, or
            // NULL when Location2 is empty; "6035" with "23" gives "6035/2". The joins pick the
            // first collector by sequence and then name, the identification with the highest
            // sequence, and the status analysis with the highest AnalysisNumber.
            string SQL = "SELECT  DISTINCT" +
 " cast(cast(case when [A1_E].[CollectionEndYear] is null then [A1_E].[CollectionYear] else case when [A1_E].[CollectionYear] is null then [A1_E].[CollectionEndYear] else ([A1_E].[CollectionYear] + [A1_E].[CollectionEndYear] )/2 end end as int) as varchar(4)) AS [AverageYear]" +
", cast([A1_E].[CollectionYear] as varchar(4)) AS [CollectionYear]" +
", cast([A1_E].[CollectionEndYear] as varchar(4)) AS [CollectionEndYear]" +
", [A1_E].[LocalityDescription]" +
", case when len([A2_EL].[Location2]) = 0 then NULL" +
" else [A2_EL].Location1 + '/' + substring([A2_EL].[Location2], 1, 1) end AS [TK25_Quad]" +
", C0_S.CollectionSpecimenID AS [SpecimenID]" +
", C2_E.ExternalDatasourceName AS [Projekt]" +
", D1_A.CollectorsName AS [Kartierer]" +
", E0_U.Notes AS [Bemerkung]" +
", E1_IL.TaxonomicName AS [letzte_Bestimmung]" +
", E1_IL.NameURI " +
", E2_UA.AnalysisResult AS [letzter_Status] " +
"FROM" +
"[CollectionEvent] AS A1_E" +
" INNER JOIN" +
"[CollectionEventLocalisation] AS A2_EL ON A2_EL.CollectionEventID = A1_E.CollectionEventID AND A2_EL.LocalisationSystemID = '3' " +
" INNER JOIN" +
"[CollectionSpecimen] AS C0_S ON C0_S.CollectionEventID = A1_E.CollectionEventID" +
" INNER JOIN" +
"[CollectionProject] AS C1_P ON C1_P.CollectionSpecimenID = C0_S.CollectionSpecimenID" +
" LEFT OUTER JOIN" +
"[CollectionExternalDatasource] AS C2_E ON C2_E.ExternalDatasourceID = C0_S.ExternalDatasourceID " +
" LEFT OUTER JOIN" +
"[CollectionAgent] AS D1_A ON D1_A.CollectionSpecimenID = C0_S.CollectionSpecimenID AND " +
" D1_A.CollectorsName = (select top 1 F.CollectorsName from [CollectionAgent] F where F.CollectionSpecimenID = D1_A.CollectionSpecimenID order by F.CollectorsSequence, F.CollectorsName) " +
" INNER JOIN" +
"[IdentificationUnit] AS E0_U ON E0_U.CollectionSpecimenID = C0_S.CollectionSpecimenID LEFT OUTER JOIN" +
" [Identification] AS E1_IL ON E1_IL.CollectionSpecimenID = E0_U.CollectionSpecimenID AND E1_IL.IdentificationUnitID = E0_U.IdentificationUnitID AND " +
" exists (select* from [dbo].[Identification] L where E1_IL.CollectionSpecimenID = L.CollectionSpecimenID and E1_IL.IdentificationUnitID = L.IdentificationUnitID group by L.CollectionSpecimenID, L.IdentificationUnitID having E1_IL.IdentificationSequence = max(L.IdentificationSequence))" +
" LEFT OUTER JOIN" +
"[IdentificationUnitAnalysis] AS E2_UA ON E2_UA.CollectionSpecimenID = E0_U.CollectionSpecimenID AND E2_UA.IdentificationUnitID = E0_U.IdentificationUnitID AND " +
" exists(select* from [dbo].[IdentificationUnitAnalysis] L where E2_UA.CollectionSpecimenID = L.CollectionSpecimenID and E2_UA.IdentificationUnitID = L.IdentificationUnitID and E2_UA.AnalysisID = L.AnalysisID group by L.CollectionSpecimenID, L.IdentificationUnitID, L.AnalysisID having E2_UA.AnalysisNumber = max(L.AnalysisNumber)) " +
"  AND E2_UA.AnalysisID = '2' " +
"WHERE C1_P.ProjectID = " + Connection.ProjectID() + " " +
"AND E1_IL.[NameURI] IN (" + TaxaURIs + ") ";
            // The TK filter compares with Location1 of the localisation row.
            if (this.comboBoxTK.Text != null && this.comboBoxTK.Text.Length > 0)
            {
                SQL += " AND A2_EL.Location1 = '" + this.comboBoxTK.Text.Replace("'", "''") + "' ";
            }
            // A blank status applies no filter, "MISSING" selects finds without a status, and any
            // other text must match the latest status exactly.
            if (this.comboBoxStatus.Text != null && this.comboBoxStatus.Text.Length > 0)
            {
                if (this.comboBoxStatus.Text == "MISSING")
                {
                    SQL += " AND E2_UA.AnalysisResult IS NULL ";
                }
                else
                {
                    SQL += " AND E2_UA.AnalysisResult = '" + this.comboBoxStatus.Text.Replace("'", "''") + "' ";
                }
            }
            // DISTINCT output sorted by specimen ID.
            SQL += "ORDER BY [SpecimenID]";
            Connection.FillTableWithDefaultConnection(SQL, 0, this._DtMap);
            return this._DtMap;
        }

        #region Karte
        /// <summary>
        /// Builds the grid map for the current search and shows it as a separate window; any
        /// exception goes to the error log file and nothing is shown.
        /// </summary>
        private void buttonSpreadsheetMap_Click(object sender, EventArgs e)
        {
            try
            {
                Karte K = new Karte();


                // These indexes follow DtMap's column order: 0 is AverageYear, 4 is TK25_Quad and
                // 11 is letzter_Status; the ID column is passed as -1.
                int ID_Column = -1;
                int TK25Column = 4;
                int StatusColumn = 11;
                int AverageColumn = 0;

                K.Sheet().SetDT(this.DtMap());
                Dictionary<string, string> Table2 = new Dictionary<string, string>();
                // Maps result column names to the captions passed on to GeoObjectsFiltered.
                Table2.Add("letzte_Bestimmung", "Letzte Bestimmung des Taxon       ");
                Table2.Add("letzter_Status", "Status");
                Table2.Add("CollectionYear" , "von ");
                Table2.Add("CollectionEndYear" , "bis ");
                Table2.Add( "LocalityDescription", "Fundort                      ");
                Table2.Add("Kartierer", "Kartierer            ");
                Table2.Add("Projekt", "Projekt                           ");
                Table2.Add("Bemerkung", "Bemerkung                             ");

                List<WpfSamplingPlotPage.GeoObject> GeoObjects = K.Map().GeoObjectsFiltered(ID_Column, TK25Column, StatusColumn, AverageColumn, K.Sheet(), true, DiversityWorkbench.Spreadsheet.Map.MapType.Grid, Table2);
                if (GeoObjects.Count == 0)
                {
                    MessageBox.Show("No objects for display in a map are defined so far");
                    return;
                }
                // Answering Yes to either question returns without a map; answering No goes on and
                // shows it.
                if (K.Sheet().GeographyColorColumn.Length == 0 || K.Sheet().GeographyColorTableAlias.Length == 0)
                {
                    if (MessageBox.Show("No colors have been defined so far. Do you want to define colors for the symbols?", "Missing colors", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        return;
                    }
                }
                if (K.Sheet().GeographySymbolColumn.Length == 0 || K.Sheet().GeographySymbolTableAlias.Length == 0)
                {
                    if (MessageBox.Show("No symbols have been defined so far. Do you want to define symbols shown in the map?", "Missing symbols", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        return;
                    }
                }
                DiversityWorkbench.FormGeography FormMap = new DiversityWorkbench.FormGeography(GeoObjects, K.Sheet().GeographyMap);
                // The map window is non-modal and appears in the taskbar.
                FormMap.ShowFrame(false);
                FormMap.ShowInTaskbar = true;
                FormMap.Show();
            }
            catch (Exception ex)
            {
                DiversityWorkbench.ExceptionHandling.WriteToErrorLogFile(ex);
            }
        }

        private void buttonMapColor_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the symbol dialog modally on a fresh Karte's sheet and setting, and
                // disposes it afterwards; errors go to the error log.
                Karte K = new Karte();
                DiversityWorkbench.Spreadsheet.FormMapSymbols FormMapSymbols = new DiversityWorkbench.Spreadsheet.FormMapSymbols(K.Sheet(), K.Setting(), true);
                FormMapSymbols.ShowDialog();
                FormMapSymbols.Dispose();
            }
            catch (Exception ex)
            {
                DiversityWorkbench.ExceptionHandling.WriteToErrorLogFile(ex);
            }
        }

        private void buttonMapLegende_Click(object sender, EventArgs e)
        {
            // Sorts the symbols first, then shows a non-modal legend of status symbols and year
            // colours; unlike the other map buttons, this one has no try/catch.
            Karte K = new Karte();
            K.SortMapSymbols();
            DiversityWorkbench.Spreadsheet.FormMapLegend FormMapLegend = new DiversityWorkbench.Spreadsheet.FormMapLegend("Status", K.Sheet().MapSymbols(), "Jahr", K.Sheet().MapColors());
            FormMapLegend.Show();
        }

        #endregion

        #endregion
    }


}
