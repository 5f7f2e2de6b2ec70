using System;
using System.IO;
using DiversityWorkbench.Spreadsheet;

namespace IxreZa
{
    /// <summary>
    /// The map set-up: a sheet whose symbols (by status) and colours (by year) come from the map
    /// settings file Karten/Kartensymbole.txt in the user's workbench folder, or from the
    /// program's folder while the user has no copy.
    /// </summary>
    internal class Karte
    {
        #region Einstellungen

        internal const string SettingsFile = "Kartensymbole.txt";
        private Sheet _Sheet = new Sheet();

        public Karte()
        {
            string FilePath = this.Setting();
            if (!File.Exists(FilePath))
            {
                FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Karten", SettingsFile);
            }
            if (File.Exists(FilePath))
            {
                this._Sheet.ReadMapSettings(FilePath);
            }
        }

        public Sheet Sheet()
        {
            return this._Sheet;
        }

        public Map Map()
        {
            return new Map();
        }

        /// <summary>
        /// The user's settings file, which FormMapSymbols writes.
        /// </summary>
        public string Setting()
        {
            return Path.Combine(DiversityWorkbench.WorkbenchResources.WorkbenchDirectory.WorkbenchDirectoryModule(), "Karten", SettingsFile);
        }

        #endregion

        #region Sortierung

        /// <summary>
        /// Orders the symbols by status: signs first, then numbers by value, then letters.
        /// </summary>
        public void SortMapSymbols()
        {
            this._Sheet.MapSymbols().Sort((A, B) =>
            {
                int Rank = StatusRank(A.Value).CompareTo(StatusRank(B.Value));
                if (Rank != 0)
                {
                    return Rank;
                }
                return StatusRank(A.Value) == 1 ? int.Parse(A.Value).CompareTo(int.Parse(B.Value)) : string.CompareOrdinal(A.Value, B.Value);
            });
        }

        private static int StatusRank(string Status)
        {
            int Number;
            if (int.TryParse(Status, out Number))
            {
                return 1;
            }
            return Status.Length > 0 && char.IsLetter(Status[0]) ? 2 : 0;
        }

        #endregion
    }
}
