using System.Data;

namespace IxreZa.Export
{
    /// <summary>
    /// The taxa of the last identifications of the chosen project, each with the TK25 quadrants
    /// where it was found; query and saving as in FormExport.
    /// </summary>
    public class FormExportAnalogListe : FormExport
    {
        #region Formular

        public FormExportAnalogListe() : base("Export von Taxa wie in Liste", Rows)
        {
        }

        #endregion

        #region Zeilen

        /// <summary>
        /// One row per taxon, sorted, with its quadrants: Taxon, Quadranten.
        /// </summary>
        public static new DataTable Rows()
        {
            return Group("Taxon", "Quadrant", "Quadranten");
        }

        #endregion
    }
}
