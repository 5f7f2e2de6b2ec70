using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace IxreZa
{
    /// <summary>
    /// Sub-taxa and synonyms of a taxon, read from the taxon-names catalog.
    /// </summary>
    internal static class Taxon
    {
        internal const string UriPrefix = "http://tnt.diversityworkbench.de/TaxonNames_Plants/";

        /// <summary>
        /// Every taxon below the given one, all levels, as URI -> name.
        /// </summary>
        public static Dictionary<string, string> SubTaxa(string URI)
        {
            return Names(URI, "WITH Sub (NameID) AS (SELECT NameID FROM TaxonName WHERE ParentNameID = @ID " +
                "UNION ALL SELECT T.NameID FROM TaxonName AS T INNER JOIN Sub ON T.ParentNameID = Sub.NameID) " +
                "SELECT T.NameID, T.TaxonName FROM Sub INNER JOIN TaxonName AS T ON T.NameID = Sub.NameID ORDER BY T.TaxonName");
        }

        /// <summary>
        /// The synonyms of the taxon, as URI -> name.
        /// </summary>
        public static Dictionary<string, string> Synonyms(string URI)
        {
            return Names(URI, "SELECT NameID, TaxonName FROM TaxonName WHERE AcceptedNameID = @ID ORDER BY TaxonName");
        }

        private static Dictionary<string, string> Names(string URI, string SQL)
        {
            Dictionary<string, string> Names = new Dictionary<string, string>();
            int ID;
            if (int.TryParse(URI.Substring(URI.LastIndexOf('/') + 1), out ID))
            {
                foreach (DataRow R in Connection.Select(Connection.TaxonDatabase, SQL, new SqlParameter("@ID", ID)).Rows)
                {
                    Names[UriPrefix + R["NameID"]] = R["TaxonName"].ToString();
                }
            }
            return Names;
        }
    }
}
