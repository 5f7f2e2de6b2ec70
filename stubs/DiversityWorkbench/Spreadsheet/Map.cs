// Small replacement of the outside DiversityWorkbench library: the map classes (bare until filled).
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace WpfSamplingPlotPage
{
    public class GeoObject
    {
    }
}

namespace DiversityWorkbench
{
    public class FormGeography : Form
    {
        public FormGeography(List<WpfSamplingPlotPage.GeoObject> GeoObjects, string Map)
        {
        }

        public void ShowFrame(bool Show)
        {
        }
    }
}

namespace DiversityWorkbench.Spreadsheet
{
    public class Sheet
    {
        public string GeographyColorColumn = "";
        public string GeographyColorTableAlias = "";
        public string GeographySymbolColumn = "";
        public string GeographySymbolTableAlias = "";
        public string GeographyMap = "";

        public void SetDT(DataTable dt)
        {
        }

        public Dictionary<string, string> MapSymbols()
        {
            return new Dictionary<string, string>();
        }

        public Dictionary<string, string> MapColors()
        {
            return new Dictionary<string, string>();
        }
    }

    public class Map
    {
        public enum MapType { Grid }

        public List<WpfSamplingPlotPage.GeoObject> GeoObjectsFiltered(int IdColumn, int TK25Column, int StatusColumn, int AverageColumn, Sheet Sheet, bool Filtered, MapType Type, Dictionary<string, string> Captions)
        {
            return new List<WpfSamplingPlotPage.GeoObject>();
        }
    }

    public class FormMapSymbols : Form
    {
        public FormMapSymbols(Sheet Sheet, string Setting, bool Edit)
        {
        }
    }

    public class FormMapLegend : Form
    {
        public FormMapLegend(string SymbolTitle, Dictionary<string, string> Symbols, string ColorTitle, Dictionary<string, string> Colors)
        {
        }
    }
}
