/*
 * The Bedienung helpers drive FormIxreZa as a user would: they set a combo box or list box, then
 * call the handler that the user's action would raise. Setting SelectedValue or SelectedIndex in
 * code raises neither SelectionChangeCommitted nor DropDown, so those handlers are called
 * directly. CatalogTest and DialogTest reuse ChooseProject, Search and Show. Search returns the
 * found IdentificationUnitIDs sorted, so tests compare them with fixed lists whatever order the
 * list box shows. The tests cover subtaxa and synonyms, sheet and status filters, the status list,
 * the details of a find, status numbering and new identifications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxreZa.Tests
{
    /// <summary>
    /// Search, details and the edits of FormIxreZa against the test catalog's sample data.
    /// </summary>
    public class SearchTest
    {
        #region Bedienung

        /// <summary>
        /// SelectedValue picks the project by its ID, and calling the committed handler loads it as
        /// a user's choice would.
        /// </summary>
        internal static void ChooseProject(FormIxreZa Form, int ProjectID)
        {
            ComboBox Box = Session.Get<ComboBox>(Form, "comboBoxProject");
            Box.SelectedValue = ProjectID;
            Session.Call(Form, "comboBoxProject_SelectionChangeCommitted", Box, EventArgs.Empty);
        }

        /// <summary>
        /// The DropDown handler fills the taxon list from the typed text, and the first entry is
        /// taken. The assert then requires that entry to be exactly the typed name. Empty TK and
        /// Status pick the entry shown as empty text, which is no filter.
        /// </summary>
        internal static List<int> Search(FormIxreZa Form, string Taxon, bool SubTaxa = false, bool Synonyms = false, string TK = "", string Status = "")
        {
            ComboBox Box = Session.Get<ComboBox>(Form, "comboBoxTaxon");
            Box.Text = Taxon;
            Session.Call(Form, "comboBoxTaxon_DropDown", Box, EventArgs.Empty);
            Box.SelectedIndex = 0;
            Assert.Equal(Taxon, Box.Text);
            // Both check boxes and both filters are set before the search button's handler runs.
            Session.Get<CheckBox>(Form, "checkBoxHierarchy").Checked = SubTaxa;
            Session.Get<CheckBox>(Form, "checkBoxSynonyms").Checked = Synonyms;
            Pick(Form, "comboBoxTK", TK);
            Pick(Form, "comboBoxStatus", Status);
            Session.Call(Form, "buttonSuche_Click", null, EventArgs.Empty);
            DataTable Funde = (DataTable)Session.Get<ListBox>(Form, "listBoxTaxa").DataSource;
            // IDs are sorted ascending so the result does not depend on the list's order.
            return Funde.Rows.Cast<DataRow>().Select(R => Convert.ToInt32(R["IdentificationUnitID"])).OrderBy(ID => ID).ToList();
        }

        /// <summary>
        /// When the text is not found, FindStringExact gives -1, which clears the selection, and
        /// the assert then fails with the missing text.
        /// </summary>
        private static void Pick(FormIxreZa Form, string Name, string Text)
        {
            ComboBox Box = Session.Get<ComboBox>(Form, Name);
            Session.Call(Form, Name + "_DropDown", Box, EventArgs.Empty);
            Box.SelectedIndex = Box.FindStringExact(Text);
            Assert.Equal(Text, Box.Text);
        }

        internal static void Show(FormIxreZa Form, int UnitID)
        {
            ListBox List = Session.Get<ListBox>(Form, "listBoxTaxa");
            // Clearing first makes the given find the only selected one. An ID not in the list
            // gives index -1 and leaves nothing selected.
            List.ClearSelected();
            List.SelectedIndex = ((DataTable)List.DataSource).Rows.Cast<DataRow>().ToList().FindIndex(R => Convert.ToInt32(R["IdentificationUnitID"]) == UnitID);
        }

        #endregion

        [Fact]
        public void SearchFindsSubTaxaAndTheSynonymsOfSubTaxa()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ChooseProject(Form, 1);
                // Synonyms alone add nothing to 204. Subtaxa add 205, and both together add 206,
                // which per the test's name is a synonym of a subtaxon.
                Assert.Equal(new List<int> { 204 }, Search(Form, "Salix repens", Synonyms: true));
                Assert.Equal(new List<int> { 204, 205 }, Search(Form, "Salix repens", SubTaxa: true));
                Assert.Equal(new List<int> { 204, 205, 206 }, Search(Form, "Salix repens", SubTaxa: true, Synonyms: true));
                // The label counts the finds of the last search, here 3.
                Assert.Equal("3 Funde", Session.Get<Label>(Form, "labelResult").Text);
            }
        }

        [Fact]
        public void SearchFiltersBySheetStatusAndMissingStatus()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ChooseProject(Form, 1);
                Assert.Equal(new List<int> { 201, 202, 203, 204, 205, 209 }, Search(Form, "Salix", SubTaxa: true));
                // TK narrows to sheet 7935. Status "3" keeps finds with that status, and MISSING
                // keeps only 204, which has none.
                Assert.Equal(new List<int> { 203, 204, 209 }, Search(Form, "Salix", SubTaxa: true, TK: "7935"));
                Assert.Equal(new List<int> { 201, 209 }, Search(Form, "Salix", SubTaxa: true, Status: "3"));
                Assert.Equal(new List<int> { 204 }, Search(Form, "Salix", SubTaxa: true, Status: "MISSING"));
            }
        }

        [Fact]
        public void StatusListStartsWithNoFilterThenMissingThenTheCodes()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ComboBox Box = Session.Get<ComboBox>(Form, "comboBoxStatus");
                Session.Call(Form, "comboBoxStatus_DropDown", Box, EventArgs.Empty);
                DataTable dt = (DataTable)Box.DataSource;
                // Row 0 is no filter and row 1 is MISSING, so 19 rows leave 17 status codes.
                Assert.Equal(DBNull.Value, dt.Rows[0]["DisplayText"]);
                Assert.Equal("MISSING", dt.Rows[1]["DisplayText"]);
                Assert.Equal(19, dt.Rows.Count);
            }
        }

        [Fact]
        public void DetailsOfTheSelectedFind()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ChooseProject(Form, 1);
                Search(Form, "Salix alba");
                Show(Form, 201);
                Assert.Equal("Würmufer nördlich Leutstetten", Session.Get<TextBox>(Form, "textBoxLocality").Text);
                // Dates show as year/month/day, and an end date with no parts shows as -/-/-.
                Assert.Equal("1953/6/14", Session.Get<TextBox>(Form, "textBoxDatumVon").Text);
                Assert.Equal("-/-/-", Session.Get<TextBox>(Form, "textBoxDatumBis").Text);
                Assert.Equal("1/4 Quadrant", Session.Get<TextBox>(Form, "textBoxLocationAccuracy").Text);
                Assert.Equal("Salix alba", Session.Get<TextBox>(Form, "textBoxIdent1").Text);
                Assert.Equal("Salix alba", Session.Get<TextBox>(Form, "textBoxLastIdent").Text);
                Assert.Equal("Josef Huber", Session.Get<TextBox>(Form, "textBoxLastIdentDet").Text);
                // The first status and the latest one are shown separately: "+" at first, "3" now,
                // with the latest status's note.
                Assert.Equal("+", Session.Get<TextBox>(Form, "textBoxStatus1").Text);
                Assert.Equal("3", Session.Get<TextBox>(Form, "textBoxLastStatus").Text);
                Assert.Equal("Bestand zurückgegangen", Session.Get<TextBox>(Form, "textBoxAnmerkAktStatus").Text);
                Assert.EndsWith("(taxnr: 7001)", Session.Get<GroupBox>(Form, "groupBoxDetails").Text);
                Assert.Equal(1, Session.Get<ListBox>(Form, "listBoxFinder").Items.Count);
            }
        }

        [Fact]
        public void NewStatusAfterNineIsA()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ChooseProject(Form, 1);
                Search(Form, "Salix repens subsp. dunensis");
                Show(Form, 205);
                // Per the test's name, find 205 already has statuses numbered up to 9, so the new
                // one gets the next number, A.
                Pick(Form, "comboBoxStatusNeu", "E");
                Session.Call(Form, "buttonStatusNeu_Click", null, EventArgs.Empty);
                Assert.Equal("E", Session.Get<TextBox>(Form, "textBoxLastStatus").Text);
                // The new status row is read from the form's typed DataSet, which also records who
                // edited it.
                DataRow Status = Session.Get<DataSetFund>(Form, "dataSetFund").IdentificationUnitAnalysis.Rows[0];
                Assert.Equal("A", Status["AnalysisNumber"]);
                Assert.StartsWith("Status bearbeitet durch", Status["Notes"].ToString());
            }
        }

        [Fact]
        public void NewIdentificationForTheShownAndForAllSelectedFinds()
        {
            using (FormIxreZa Form = Session.Start())
            {
                ChooseProject(Form, 2);
                Search(Form, "Anemone nemorosa");
                Show(Form, 207);
                ComboBox Box = Session.Get<ComboBox>(Form, "comboBoxNewIdent");
                Box.Text = "Anemone ranunculoides";
                Session.Call(Form, "comboBoxNewIdent_DropDown", Box, EventArgs.Empty);
                Box.SelectedIndex = 0;
                // The single-find handler changes only find 207, so 208 stays under Anemone
                // nemorosa.
                Session.Call(Form, "buttonNewIdent_Click", null, EventArgs.Empty);
                Assert.Equal(new List<int> { 208 }, Search(Form, "Anemone nemorosa"));
                Assert.Equal(new List<int> { 207 }, Search(Form, "Anemone ranunculoides"));
                Assert.Equal("Anemone ranunculoides", Session.Get<TextBox>(Form, "textBoxLastIdent").Text);

                Search(Form, "Anemone", SubTaxa: true);
                // Clearing and then selecting rows 0 and 1 gives the for-all handler two selected
                // finds.
                Session.Get<ListBox>(Form, "listBoxTaxa").SelectedIndex = -1;
                Session.Get<ListBox>(Form, "listBoxTaxa").SetSelected(0, true);
                Session.Get<ListBox>(Form, "listBoxTaxa").SetSelected(1, true);
                Box.Text = "Anemone nemorosa";
                Session.Call(Form, "comboBoxNewIdent_DropDown", Box, EventArgs.Empty);
                Box.SelectedIndex = 0;
                Session.Call(Form, "buttonNewIdentForAll_Click", null, EventArgs.Empty);
                // Both finds are under Anemone nemorosa again.
                Assert.Equal(new List<int> { 207, 208 }, Search(Form, "Anemone nemorosa"));
            }
        }
    }
}
