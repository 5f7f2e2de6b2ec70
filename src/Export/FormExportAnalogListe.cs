namespace IxreZa.Export
{
    /// <summary>
    /// The taxa of the last identifications of the chosen project, each with the TK25 quadrants
    /// where it was found; query and saving as in FormExport.
    /// </summary>
    public class FormExportAnalogListe : FormExport
    {
        #region Formular

        public FormExportAnalogListe() : base("Export von Taxa wie in Liste")
        {
        }

        #endregion

        #region Zeilen

        protected override string KeyColumn
        {
            get { return "Taxon"; }
        }

        protected override string ListColumn
        {
            get { return "Quadranten"; }
        }

        #endregion
    }
}
