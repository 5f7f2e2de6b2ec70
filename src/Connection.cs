/*
 * Keeps the login, the current catalog, the chosen project and the chosen find as static state
 * shared by the whole program, and runs every query with a fresh connection built from the server
 * setting and that login. Open has to succeed first: until then ConnectionString() returns an
 * empty string, which Program uses to decide whether to ask for the login again. The project and
 * find queries read _ProjectID and _UnitID, so setProjectID and setUnitID must come before them,
 * and ChangeDatabase resets both because the ids belong to the old catalog. Select, Scalar and
 * Execute pass SQL parameters and let errors propagate, while FillTable and ExecuteSQL show
 * SqlExceptions in a message box instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace IxreZa
{
    /// <summary>
    /// The connection to the catalogs: the login, the current collection catalog, the chosen
    /// project and the shown find.
    /// </summary>
    internal static class Connection
    {
        #region Anmeldung und Katalog

        /// <summary>
        /// The two catalogs that ChangeDatabase toggles between; TaxonDatabase is read only by
        /// Taxa, through Select with the same login.
        /// </summary>
        internal const string TestDatabase = "DiversityCollection_IxreZaTest";
        internal const string ProductionDatabase = "DiversityCollection_IxreZa";
        internal const string TaxonDatabase = "TaxonNames_Plants";

        /// <summary>
        /// The program starts on the test catalog, and only ChangeDatabase, after a successful test
        /// connection, moves it to the other one.
        /// </summary>
        private static string _Database = TestDatabase;
        /// <summary>
        /// An empty login means nobody is logged in: ConnectionString() then returns an empty
        /// string.
        /// </summary>
        private static string _Login = "";
        private static string _Password = "";
        /// <summary>
        /// -1 means no project is chosen; ProjectID() then returns the string "-1", which
        /// FormExport tests for.
        /// </summary>
        private static int _ProjectID = -1;
        private static string _Project = "";
        /// <summary>
        /// -1 means no find is chosen; setUnitID is the only setter apart from the reset in
        /// ChangeDatabase.
        /// </summary>
        private static int _UnitID = -1;

        /// <summary>
        /// Opens the current catalog with the login; a failed login throws the SqlException and
        /// leaves the program without a connection.
        /// </summary>
        public static void Open(string Login, string Password)
        {
            // The credentials are stored before the test because ConnectionString(Catalog) reads
            // them from these fields, not from arguments.
            _Login = Login;
            _Password = Password;
            try
            {
                // The connection is opened and disposed only to prove the login; no connection is
                // kept, and each query opens its own.
                using (SqlConnection Con = new SqlConnection(ConnectionString(_Database)))
                {
                    Con.Open();
                }
            }
            catch
            {
                // The catch has no filter, so any failure resets the credentials;
                // ConnectionString() is then empty again and Program's loop shows the login dialog
                // once more, while the rethrow keeps the original exception for the caller.
                _Login = "";
                _Password = "";
                throw;
            }
        }

        /// <summary>
        /// Empty until a login succeeded.
        /// </summary>
        public static string ConnectionString()
        {
            // Program's login loop runs while this returns an empty string.
            if (_Login.Length == 0)
            {
                return "";
            }
            return ConnectionString(_Database);
        }

        /// <summary>
        /// The catalog is a parameter so that the same login can query the taxon catalog and test
        /// the other collection catalog without switching _Database.
        /// </summary>
        internal static string ConnectionString(string Catalog)
        {
            SqlConnectionStringBuilder Builder = new SqlConnectionStringBuilder();
            Builder.DataSource = IxreZa.Properties.Settings.Default.Server;
            Builder.InitialCatalog = Catalog;
            Builder.UserID = _Login;
            Builder.Password = _Password;
            return Builder.ConnectionString + ";";
        }

        public static string Database()
        {
            return _Database;
        }

        /// <summary>
        /// Switches between the test and the production catalog; the project and find of the
        /// old catalog are forgotten.
        /// </summary>
        public static bool ChangeDatabase()
        {
            // From the test catalog it goes to production; from any other value it goes to the
            // test catalog.
            string Other = _Database == TestDatabase ? ProductionDatabase : TestDatabase;
            try
            {
                // The other catalog is tried first; on a SqlException nothing is changed and false
                // is returned, while other exceptions propagate.
                using (SqlConnection Con = new SqlConnection(ConnectionString(Other)))
                {
                    Con.Open();
                }
            }
            catch (SqlException)
            {
                return false;
            }
            // Only after the test succeeds does the catalog switch, and the project, project name
            // and find are reset because their ids refer to the old catalog.
            _Database = Other;
            _ProjectID = -1;
            _Project = "";
            _UnitID = -1;
            return true;
        }

        public static string Login()
        {
            return _Login;
        }

        public static string UserName()
        {
            // Scalar returns null both for no matching UserInfo row and for a NULL FullName, and
            // either case falls back to the login name.
            object Name = Scalar("SELECT FullName FROM UserInfo WHERE LoginName = @Login", new SqlParameter("@Login", _Login));
            return Name == null ? _Login : Name.ToString();
        }

        public static List<string> DatabaseRoles()
        {
            List<string> Roles = new List<string>();
            // Lists the roles of the database user that the current login maps to in the current
            // catalog, which USER_NAME() returns.
            DataTable dt = Select(_Database, "SELECT R.name FROM sys.database_role_members AS M " +
                "INNER JOIN sys.database_principals AS R ON R.principal_id = M.role_principal_id " +
                "INNER JOIN sys.database_principals AS U ON U.principal_id = M.member_principal_id " +
                "WHERE U.name = USER_NAME()");
            foreach (DataRow R in dt.Rows)
            {
                Roles.Add(R[0].ToString());
            }
            return Roles;
        }

        #endregion

        #region Projekt

        public static DataTable dtProjectList()
        {
            // Only projects for which the login has a ProjectUser row are listed, sorted by name,
            // with the columns ProjectID and Project.
            return Select(_Database, "SELECT P.ProjectID, P.Project FROM Project AS P " +
                "INNER JOIN ProjectUser AS U ON U.ProjectID = P.ProjectID " +
                "WHERE U.LoginName = @Login ORDER BY P.Project", new SqlParameter("@Login", _Login));
        }

        public static void setProjectID(int ProjectID)
        {
            // The id is stored even when no Project row matches; the name is then empty.
            _ProjectID = ProjectID;
            object Name = Scalar("SELECT Project FROM Project WHERE ProjectID = @ProjectID", new SqlParameter("@ProjectID", ProjectID));
            _Project = Name == null ? "" : Name.ToString();
        }

        /// <summary>
        /// Returned as a string, so -1 becomes "-1", which FormExport compares.
        /// </summary>
        public static string ProjectID()
        {
            return _ProjectID.ToString();
        }

        public static string Project()
        {
            return _Project;
        }

        /// <summary>
        /// True when the login may only read the current project, and while no project is chosen.
        /// </summary>
        public static bool IsReadOnly()
        {
            // With no ProjectUser row for the login and project (including the case _ProjectID is
            // -1 and no such row exists) or a NULL ReadOnly value, Scalar returns null and the
            // project counts as read only.
            object ReadOnly = Scalar("SELECT ReadOnly FROM ProjectUser WHERE LoginName = @Login AND ProjectID = @ProjectID",
                new SqlParameter("@Login", _Login), new SqlParameter("@ProjectID", _ProjectID));
            return ReadOnly == null || Convert.ToBoolean(ReadOnly);
        }

        /// <summary>
        /// The TK25 sheets of the project's finds, after an empty entry that stands for any sheet.
        /// </summary>
        public static DataTable dtTkList()
        {
            // UNION removes duplicate sheets and merges the leading '' row, and ORDER BY TK puts
            // '' before every other value. Only localisation rows with LocalisationSystemID 3 of
            // the project's specimens are read.
            return Select(_Database, "SELECT '' AS TK UNION SELECT DISTINCT L.Location1 FROM CollectionEventLocalisation AS L " +
                "INNER JOIN CollectionSpecimen AS S ON S.CollectionEventID = L.CollectionEventID " +
                "INNER JOIN CollectionProject AS P ON P.CollectionSpecimenID = S.CollectionSpecimenID " +
                "WHERE L.LocalisationSystemID = 3 AND P.ProjectID = @ProjectID ORDER BY TK", new SqlParameter("@ProjectID", _ProjectID));
        }

        #endregion

        #region Taxa und Funde

        /// <summary>
        /// The taxon names beginning with the text: column 0 TaxonName, column 1 NameURI.
        /// </summary>
        public static DataTable Taxa(string Text)
        {
            // NameURI is Taxon.UriPrefix followed by the NameID as text, and the search text goes
            // in as a parameter with '%' appended, so "Abi" matches every name starting with
            // "Abi".
            return Select(TaxonDatabase, "SELECT TaxonName, @Prefix + CAST(NameID AS varchar) AS NameURI FROM TaxonName " +
                "WHERE TaxonName LIKE @Text + '%' ORDER BY TaxonName",
                new SqlParameter("@Prefix", Taxon.UriPrefix), new SqlParameter("@Text", Text));
        }

        /// <summary>
        /// The finds of the project whose last identification is one of the taxa; TK "" means any
        /// sheet, status "" any status and "MISSING" none.
        /// </summary>
        public static DataTable Funde(List<string> TaxaURIs, string TK, string Status)
        {
            // Parameters are collected in this list as the WHERE clause grows and handed to Select
            // as an array at the end.
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(new SqlParameter("@ProjectID", _ProjectID));
            // The last identification is the one with the highest IdentificationSequence of the
            // unit. The status is the AnalysisResult of the row with AnalysisID 2 and the highest
            // AnalysisNumber. Both the analysis and the localisation are left joins, so finds
            // without them stay in the result with NULL columns. InList adds @URI0, @URI1 and so
            // on to Parameters.
            string SQL = "SELECT U.IdentificationUnitID, I.TaxonomicName, L.Location1, L.Location2, E.LocalityDescription, E.CollectionYear, A.AnalysisResult " +
                "FROM IdentificationUnit AS U " +
                "INNER JOIN CollectionProject AS P ON P.CollectionSpecimenID = U.CollectionSpecimenID " +
                "INNER JOIN CollectionSpecimen AS S ON S.CollectionSpecimenID = U.CollectionSpecimenID " +
                "INNER JOIN CollectionEvent AS E ON E.CollectionEventID = S.CollectionEventID " +
                "LEFT OUTER JOIN CollectionEventLocalisation AS L ON L.CollectionEventID = E.CollectionEventID AND L.LocalisationSystemID = 3 " +
                "INNER JOIN Identification AS I ON I.IdentificationUnitID = U.IdentificationUnitID AND I.IdentificationSequence = " +
                "(SELECT MAX(IdentificationSequence) FROM Identification WHERE IdentificationUnitID = U.IdentificationUnitID) " +
                "LEFT OUTER JOIN IdentificationUnitAnalysis AS A ON A.IdentificationUnitID = U.IdentificationUnitID AND A.AnalysisID = 2 AND A.AnalysisNumber = " +
                "(SELECT MAX(AnalysisNumber) FROM IdentificationUnitAnalysis WHERE IdentificationUnitID = U.IdentificationUnitID AND AnalysisID = 2) " +
                "WHERE P.ProjectID = @ProjectID AND I.NameURI IN (" + InList("@URI", TaxaURIs, Parameters) + ")";
            // An empty TK adds no condition; a non-empty one also drops finds without a
            // localisation row, since their NULL Location1 never equals @TK.
            if (TK.Length > 0)
            {
                SQL += " AND L.Location1 = @TK";
                Parameters.Add(new SqlParameter("@TK", TK));
            }
            // "MISSING" is tested before the length check so that it is not compared as a status
            // value; it matches finds with no analysis row as well as those with a NULL result.
            if (Status == "MISSING")
            {
                SQL += " AND A.AnalysisResult IS NULL";
            }
            else if (Status.Length > 0)
            {
                SQL += " AND A.AnalysisResult = @Status";
                Parameters.Add(new SqlParameter("@Status", Status));
            }
            DataTable dt = Select(_Database, SQL + " ORDER BY I.TaxonomicName, L.Location1, U.IdentificationUnitID", Parameters.ToArray());
            // The list shows taxon, TK25 quadrant, locality, year and status, separated by '|'.
            dt.Columns.Add("DisplayText");
            foreach (DataRow R in dt.Rows)
            {
                // The quadrant is the sheet plus the first character of Location2, e.g. Location1
                // "1234" and Location2 "21" give "1234/2"; a NULL or empty Location2 leaves just
                // the sheet.
                string Quadrant = R["Location1"].ToString();
                if (R["Location2"].ToString().Length > 0)
                {
                    Quadrant += "/" + R["Location2"].ToString().Substring(0, 1);
                }
                // NULL columns concatenate as empty text, so a find without a status ends in a
                // '|'.
                R["DisplayText"] = R["TaxonomicName"] + "|" + Quadrant + "|" + R["LocalityDescription"] + "|" + R["CollectionYear"] + "|" + R["AnalysisResult"];
            }
            return dt;
        }

        public static void setUnitID(int UnitID)
        {
            _UnitID = UnitID;
        }

        public static string IdentificationUnitID()
        {
            return _UnitID.ToString();
        }

        public static string CollectionEventID()
        {
            // Looks up the event of the chosen find in the current catalog; if no row matches,
            // "-1" is returned like the other unset ids.
            object ID = Scalar("SELECT S.CollectionEventID FROM CollectionSpecimen AS S " +
                "INNER JOIN IdentificationUnit AS U ON U.CollectionSpecimenID = S.CollectionSpecimenID " +
                "WHERE U.IdentificationUnitID = @UnitID", new SqlParameter("@UnitID", _UnitID));
            return ID == null ? "-1" : ID.ToString();
        }

        #endregion

        #region Ausführen

        /// <summary>
        /// Empties the table and fills it from the current catalog; an error is shown only when
        /// ShowMessage is set, else the table stays empty.
        /// </summary>
        public static void FillTable(string SQL, DataTable Table, bool ShowMessage)
        {
            // The table is cleared before the query, so after a failed fill it stays empty rather
            // than keeping old rows.
            Table.Clear();
            try
            {
                // A fixed command timeout of 30 seconds is used.
                FillTableWithDefaultConnection(SQL, 30, Table);
            }
            catch (SqlException ex)
            {
                // Only SqlExceptions are caught; any other exception reaches the caller.
                if (ShowMessage)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Fills the table from the current catalog with a command timeout in seconds, 0 = none.
        /// </summary>
        public static void FillTableWithDefaultConnection(string SQL, int Timeout, DataTable Table)
        {
            // Uses ConnectionString(), that is, the current catalog and login.
            using (SqlDataAdapter Adapter = new SqlDataAdapter(SQL, ConnectionString()))
            {
                Adapter.SelectCommand.CommandTimeout = Timeout;
                Adapter.Fill(Table);
            }
        }

        public static void ExecuteSQL(string SQL)
        {
            try
            {
                // Errors are shown and swallowed, so the caller cannot tell whether the statement
                // ran.
                using (SqlConnection Con = new SqlConnection(ConnectionString()))
                using (SqlCommand Command = new SqlCommand(SQL, Con))
                {
                    Con.Open();
                    Command.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs a query with parameters on the named catalog.
        /// </summary>
        internal static DataTable Select(string Catalog, string SQL, params SqlParameter[] Parameters)
        {
            // A new table is filled on each call, with its columns taken from the query.
            DataTable dt = new DataTable();
            using (SqlDataAdapter Adapter = new SqlDataAdapter(SQL, ConnectionString(Catalog)))
            {
                // A SqlParameter can belong to only one parameter collection, so each call needs
                // new parameter objects.
                Adapter.SelectCommand.Parameters.AddRange(Parameters);
                Adapter.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// One parameter per value, added to the list; returns their names for an IN clause.
        /// </summary>
        internal static string InList<T>(string Prefix, List<T> Values, List<SqlParameter> Parameters)
        {
            // Names are numbered by the count so far, so Prefix "@URI" and two values give "@URI0,
            // @URI1". The parameters are appended to the caller's list in the same order, and an
            // empty list of values returns "".
            List<string> Names = new List<string>();
            foreach (T Value in Values)
            {
                Names.Add(Prefix + Names.Count);
                Parameters.Add(new SqlParameter(Names[Names.Count - 1], Value));
            }
            return string.Join(", ", Names);
        }

        private static object Scalar(string SQL, params SqlParameter[] Parameters)
        {
            DataTable dt = Select(_Database, SQL, Parameters);
            // No row and a NULL first column both become null, so callers test a single case; only
            // the first column of the first row is read.
            if (dt.Rows.Count == 0 || dt.Rows[0][0].Equals(DBNull.Value))
            {
                return null;
            }
            return dt.Rows[0][0];
        }

        /// <summary>
        /// Runs a statement with parameters on the current catalog and returns the number of
        /// changed rows; errors are thrown.
        /// </summary>
        internal static int Execute(string SQL, params SqlParameter[] Parameters)
        {
            // Unlike ExecuteSQL, errors are thrown here, and the count returned comes from
            // ExecuteNonQuery.
            using (SqlConnection Con = new SqlConnection(ConnectionString()))
            using (SqlCommand Command = new SqlCommand(SQL, Con))
            {
                Command.Parameters.AddRange(Parameters);
                Con.Open();
                return Command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
