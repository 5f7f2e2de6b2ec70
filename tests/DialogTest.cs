/*
 * Each test opens the main form, picks a project and searches, then calls a button handler by name
 * and checks the window it opens. The map form is found in Application.OpenForms, while the other
 * dialogs go through Session.WhileOpen. Its first delegate opens the dialog and its second reads
 * the dialog's controls while it is open. Grid tables captured there are asserted after the dialog
 * is gone. The reference test switches the shared connection to production and back in a finally
 * block, so a failing assert does not leave later tests on production.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxreZa.Tests
{
    /// <summary>
    /// The map, the literature reference, the exports and the maintenance dialog as the main
    /// window's buttons open them.
    /// </summary>
    public class DialogTest
    {
        [Fact]
        public void MapShowsTheQuadrantCellsWithSymbolAndColour()
        {
            using (FormIxreZa Form = Session.Start())
            {
                SearchTest.ChooseProject(Form, 1);
                SearchTest.Search(Form, "Salix alba");
                Session.Call(Form, "buttonSpreadsheetMap_Click", null, EventArgs.Empty);
                // Single requires exactly one open FormGeography, and the using block disposes it
                // before the next search.
                using (DiversityWorkbench.FormGeography Map = Application.OpenForms.OfType<DiversityWorkbench.FormGeography>().Single())
                {
                    // The cells are read from the map's private _GeoObjects field: two for Salix
                    // alba in project 1.
                    List<WpfSamplingPlotPage.GeoObject> Cells = Session.Get<List<WpfSamplingPlotPage.GeoObject>>(Map, "_GeoObjects");
                    Assert.Equal(2, Cells.Count);
                    WpfSamplingPlotPage.GeoObject Cell = Cells.Single(C => C.Text.Contains("1953"));
                    // Expected edges are degrees plus minutes over 60: 11°25′ is 11.416667 and
                    // 48°6′ is 48.1, compared to six decimal places.
                    Assert.Equal(11 + 25 / 60.0, Cell.West, 6);
                    Assert.Equal(48 + 6 / 60.0, Cell.North, 6);
                    Assert.Equal("Circle", Cell.Symbol);
                    Assert.Equal(System.Drawing.Color.LightSkyBlue.ToArgb(), Cell.Color.ToArgb());
                    Assert.Contains("Letzte Bestimmung des Taxon: Salix alba", Cell.Text);
                }
                SearchTest.Search(Form, "Salix repens");
                // DtMap is called directly to get the table behind the map without opening the map
                // window.
                DataTable dt = (DataTable)Session.Call(Form, "DtMap");
                Assert.Equal("Maier, Gertrud", dt.Rows.Cast<DataRow>().Single()["Kartierer"]);
            }
        }

        [Fact]
        public void MapLeavesOutAFindWithoutQuadrant()
        {
            using (FormIxreZa Form = Session.Start())
            {
                SearchTest.ChooseProject(Form, 2);
                SearchTest.Search(Form, "Anemone", SubTaxa: true);
                DataTable dt = (DataTable)Session.Call(Form, "DtMap");
                // This precondition ensures a row without quadrant is present; without one, the
                // count check below would prove nothing.
                Assert.Contains(dt.Rows.Cast<DataRow>(), R => R["TK25_Quad"] == DBNull.Value);
                Karte K = new Karte();
                K.Sheet().SetDT(dt);
                // The map is built from that same table through Karte, so the number of cells can
                // be compared with its rows.
                List<WpfSamplingPlotPage.GeoObject> Cells = K.Map().GeoObjectsFiltered(-1, 4, 11, 0, K.Sheet(), true, DiversityWorkbench.Spreadsheet.Map.MapType.Grid, new Dictionary<string, string>());
                // One cell fewer than rows means the find without quadrant yields no cell.
                Assert.Equal(dt.Rows.Count - 1, Cells.Count);
            }
        }

        [Fact]
        public void ReferenceOfAFindInTestAndProduction()
        {
            using (FormIxreZa Form = Session.Start())
            {
                SearchTest.ChooseProject(Form, 1);
                SearchTest.Search(Form, "Salix repens", SubTaxa: true);
                SearchTest.Show(Form, 205);
                // The handler opens the reference dialog for find 205, and the title is checked in
                // its text box while it is shown.
                Session.WhileOpen<DiversityWorkbench.FormRemoteQuery>(() => Session.Call(Form, "buttonSpecimenReference_Click", null, EventArgs.Empty),
                    Dialog => Assert.Contains("Titel: Salix repens subsp. dunensis im Alpenvorland", Session.Find<TextBox>(Dialog).Text));
                // This switches to production, where project 2 holds find 604 and a reference with
                // two authors.
                Session.Call(Form, "labelTest_Click", null, EventArgs.Empty);
                try
                {
                    SearchTest.ChooseProject(Form, 2);
                    SearchTest.Search(Form, "Anemone nemorosa");
                    SearchTest.Show(Form, 604);
                    Session.WhileOpen<DiversityWorkbench.FormRemoteQuery>(() => Session.Call(Form, "buttonSpecimenReference_Click", null, EventArgs.Empty),
                        Dialog => Assert.Contains("Autoren: Kartierer, K.; Admin, A.", Session.Find<TextBox>(Dialog).Text));
                }
                finally
                {
                    // Switching back in finally restores the test catalog even when an assert
                    // above throws.
                    Session.Call(Form, "labelTest_Click", null, EventArgs.Empty);
                }
            }
        }

        [Fact]
        public void ExportsOfTaxaPerQuadrantAndAsList()
        {
            using (FormIxreZa Form = Session.Start())
            {
                SearchTest.ChooseProject(Form, 1);
                DataTable Quadrants = null;
                Session.WhileOpen<Export.FormExport>(() => Session.Call(Form, "buttonSippen_Click", null, EventArgs.Empty),
                    Dialog => Quadrants = (DataTable)Session.Find<DataGridView>(Dialog).DataSource);
                // The quadrant export lists sheet/quadrant strings in ascending order, and the
                // first quadrant holds only Salix alba.
                Assert.Equal(new[] { "7934/2", "7934/3", "7935/1", "7935/4", "8034/2", "8034/4" }, Quadrants.Rows.Cast<DataRow>().Select(R => R["Quadrant"].ToString()));
                Assert.Equal("Salix alba", Quadrants.Rows[0]["Taxa"]);
                DataTable Taxa = null;
                Session.WhileOpen<Export.FormExportAnalogListe>(() => Session.Call(Form, "buttonExportTaxa_Click", null, EventArgs.Empty),
                    Dialog => Taxa = (DataTable)Session.Find<DataGridView>(Dialog).DataSource);
                Assert.Equal("Salix alba", Taxa.Rows[0]["Taxon"]);
                // The list export joins a taxon's quadrants with ", " into one cell.
                Assert.Equal("7934/2, 7934/3", Taxa.Rows[0]["Quadranten"]);
                string File = Path.GetTempFileName();
                Export.FormExport.Save(Taxa, File);
                Assert.Equal("Salix alba\t7934/2, 7934/3", System.IO.File.ReadAllLines(File)[1]);
            }
        }

        [Fact]
        public void MaintenanceSetsTheCacheSoTheLastIdentificationShows()
        {
            using (FormIxreZa Form = Session.Start())
            {
                SearchTest.ChooseProject(Form, 1);
                SearchTest.Search(Form, "Salix caprea");
                SearchTest.Show(Form, 209);
                // Before maintenance, find 209 still shows Salix alba as its last identification,
                // although the search was for Salix caprea.
                Assert.Equal("Salix alba", Session.Get<TextBox>(Form, "textBoxLastIdent").Text);
                Session.WhileOpen<Wartung.FormWartung>(() => Session.Call(Form, "buttonWartung_Click", null, EventArgs.Empty), Dialog =>
                {
                    DataGridView Grid = Session.Find<DataGridView>(Dialog);
                    // Find 209 is the first row the maintenance grid offers for correction.
                    Assert.Equal(209, Convert.ToInt32(((DataTable)Grid.DataSource).Rows[0]["IdentificationUnitID"]));
                    // The button is found by its caption among the dialog's direct controls and
                    // clicked in code.
                    Dialog.Controls.OfType<Button>().Single(B => B.Text == "Korrigieren").PerformClick();
                    // After the correction the grid has no rows left.
                    Assert.Equal(0, ((DataTable)Grid.DataSource).Rows.Count);
                });
                // Searching again reloads the find, which now shows Salix caprea.
                SearchTest.Search(Form, "Salix caprea");
                SearchTest.Show(Form, 209);
                Assert.Equal("Salix caprea", Session.Get<TextBox>(Form, "textBoxLastIdent").Text);
            }
        }
    }
}
