/*
 * Tests check a login through Session.Start: the window title, the enabled work area and the
 * project list. They also cover a failed login, a font size that persists between starts, and the
 * version in the about box. The tests share the connection and the application settings, which is
 * why parallel runs are turned off in the Session file.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

namespace IxreZa.Tests
{
    public class StartTest
    {
        [Fact]
        public void LoginOpensTheTestCatalogWithTitleAndProjects()
        {
            using (FormIxreZa Form = Session.Start())
            {
                Assert.Contains("DB: DiversityCollection_IxreZaTest", Form.Text);
                Assert.Contains("Benutzer: Anna Admin", Form.Text);
                Assert.Contains("Version: " + Application.ProductVersion, Form.Text);
                Assert.True(Session.Get<SplitContainer>(Form, "splitContainerMain").Enabled);
                // The test catalog yields exactly two projects.
                Assert.Equal(2, ((DataTable)Session.Get<ComboBox>(Form, "comboBoxProject").DataSource).Rows.Count);
            }
        }

        [Fact]
        public void WrongPasswordLeavesTheWorkAreaDisabled()
        {
            SqlException ex = Assert.Throws<SqlException>(() => Connection.Open("admin", "falsch"));
            Assert.Contains("Login failed", ex.Message);
            // A failed Open leaves the connection string empty.
            Assert.Equal("", Connection.ConnectionString());
            // The window is only constructed, never shown.
            using (FormIxreZa Form = new FormIxreZa())
            {
                Assert.False(Session.Get<SplitContainer>(Form, "splitContainerMain").Enabled);
            }
        }

        [Fact]
        public void FontSizeIsSavedOnCloseAndAppliedAtTheNextStart()
        {
            using (FormIxreZa Form = Session.Start())
            {
                Session.Get<NumericUpDown>(Form, "numericUpDownFontSize").Value = 10;
                Form.Close();
            }
            // Reload rereads the stored settings, so the second start sees what closing the window
            // saved.
            IxreZa.Properties.Settings.Default.Reload();
            try
            {
                using (FormIxreZa Form = Session.Start())
                {
                    Assert.Equal(10F, Session.Get<Label>(Form, "labelTaxon").Font.Size);
                }
            }
            finally
            {
                // Writing 8 back in finally keeps the stored size from affecting later tests, even
                // when the assertion fails.
                IxreZa.Properties.Settings.Default.FontSize = 8;
                IxreZa.Properties.Settings.Default.Save();
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            using (FormAbout Form = new FormAbout())
            {
                // The version is read from the first control of the about box.
                Assert.Contains(Application.ProductVersion, Form.Controls[0].Text);
            }
        }
    }
}
