namespace IxreZa
{
    /// <summary>
    /// The map set-up (bare until filled).
    /// </summary>
    internal class Karte
    {
        private DiversityWorkbench.Spreadsheet.Sheet _Sheet = new DiversityWorkbench.Spreadsheet.Sheet();

        public DiversityWorkbench.Spreadsheet.Sheet Sheet()
        {
            return this._Sheet;
        }

        public DiversityWorkbench.Spreadsheet.Map Map()
        {
            return new DiversityWorkbench.Spreadsheet.Map();
        }

        public string Setting()
        {
            return "";
        }

        public void SortMapSymbols()
        {
        }
    }
}
