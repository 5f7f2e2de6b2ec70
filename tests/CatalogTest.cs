/*
 * These tests open the main form through Session.Start, with or without a login name, then reach
 * its private controls and handlers by name through Session.Get and Session.Call. Their asserts
 * read the caption, labels, combo box data and button visibility. Clicking labelTest moves the
 * shared Connection between the test and the production catalog, so the first test clicks twice.
 * The last test sends statements straight through Connection to check how a failing query surfaces
 * and that the next query still runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

namespace IxreZa.Tests
{
    /// <summary>
    /// Catalogs, roles and projects of the login, and the stand-in's answer to a faulty statement.
    /// </summary>
    public class CatalogTest
    {
        [Fact]
        public void LabelTestSwitchesBetweenTestAndProduction()
        {
            using (FormIxreZa Form = Session.Start())
            {
                Label labelTest = Session.Get<Label>(Form, "labelTest");
                // The first click switches to production: Connection.Database, the label and the
                // caption all change, and the project list is reloaded from that catalog.
                Session.Call(Form, "labelTest_Click", labelTest, EventArgs.Empty);
                Assert.Equal(Connection.ProductionDatabase, Connection.Database());
                Assert.Equal("IxreZa", labelTest.Text);
                Assert.Contains("DB: DiversityCollection_IxreZa ", Form.Text);
                DataTable Projects = (DataTable)Session.Get<ComboBox>(Form, "comboBoxProject").DataSource;
                Assert.Equal("Auwaldmonitoring", Projects.Rows[0]["Project"]);
                // The second click returns to the test catalog, which is where the other tests
                // expect the shared connection to be.
                Session.Call(Form, "labelTest_Click", labelTest, EventArgs.Empty);
                Assert.Equal(Connection.TestDatabase, Connection.Database());
                Assert.Equal("Test-Datenbank", labelTest.Text);
            }
        }

        [Fact]
        public void MaintenanceButtonOnlyForAdministrators()
        {
            using (FormIxreZa Form = Session.Start("admin"))
            {
                Assert.True(Session.Get<Button>(Form, "buttonWartung").Visible);
            }
            // The maintenance button is visible only for the admin login, so a second session as
            // kartierer checks the hidden case.
            using (FormIxreZa Form = Session.Start("kartierer"))
            {
                Assert.False(Session.Get<Button>(Form, "buttonWartung").Visible);
            }
        }

        [Fact]
        public void ReadOnlyProjectKeepsTheEditGroupsDisabled()
        {
            using (FormIxreZa Form = Session.Start("kartierer"))
            {
                // Project 1 leaves the status group enabled for this login. Project 2, captioned
                // with "(Test)", disables both edit groups even after a find is shown.
                SearchTest.ChooseProject(Form, 1);
                Assert.True(Session.Get<GroupBox>(Form, "groupBoxNeuerStatus").Enabled);
                SearchTest.ChooseProject(Form, 2);
                Assert.Contains("Projekt: Auwaldmonitoring (Test)", Form.Text);
                SearchTest.Search(Form, "Anemone", SubTaxa: true);
                SearchTest.Show(Form, 208);
                Assert.False(Session.Get<GroupBox>(Form, "groupBoxNeueBestimmung").Enabled);
                Assert.False(Session.Get<GroupBox>(Form, "groupBoxNeuerStatus").Enabled);
            }
        }

        [Fact]
        public void LoginIsKeptOnClose()
        {
            // Clearing the stored login first means a passing assert can only come from the close
            // below.
            IxreZa.Properties.Settings.Default.Login = "";
            using (FormIxreZa Form = Session.Start("kartierer"))
            {
                Form.Close();
            }
            // Reload rereads the persisted settings, so the assert checks what Close saved rather
            // than a value still held in memory.
            IxreZa.Properties.Settings.Default.Reload();
            Assert.Equal("kartierer", IxreZa.Properties.Settings.Default.Login);
        }

        [Fact]
        public void FaultyStatementComesBackAsSqlExceptionAndTheConnectionGoesOn()
        {
            Session.Start().Dispose();
            DataTable dt = new DataTable();
            // The query names a table that does not exist and must fail with SqlException.
            SqlException ex = Assert.Throws<SqlException>(() => Connection.FillTableWithDefaultConnection("SELECT Nichts FROM Nirgends", 0, dt));
            // The message holds the table name in lower case because PostgreSQL folds unquoted
            // identifiers.
            Assert.Contains("nirgends", ex.Message);
            // The same connection then runs TOP, bracketed names and a dbo prefix, which the T-SQL
            // rewriting has to turn into a query that returns two rows.
            Connection.FillTableWithDefaultConnection("SELECT TOP 2 [ProjectID] FROM [dbo].[Project] ORDER BY ProjectID", 0, dt);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("ProjectID", dt.Columns[0].ColumnName);
        }
    }
}
