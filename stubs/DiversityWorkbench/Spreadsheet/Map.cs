// Small replacement of the outside DiversityWorkbench library: the map data (the sheet with its
// map symbols and colours, the TK25 grid map, its objects) and the routine that draws a symbol.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace WpfSamplingPlotPage
{
    /// <summary>
    /// One cell of the map: its corners in decimal degrees, its symbol, colour and text.
    /// </summary>
    public class GeoObject
    {
        public double West { get; set; }
        public double East { get; set; }
        public double South { get; set; }
        public double North { get; set; }
        public string Symbol { get; set; } = "";
        public Color Color { get; set; } = Color.Empty;
        public string Text { get; set; } = "";
    }
}

namespace DiversityWorkbench.Spreadsheet
{
    #region Symbole und Farben

    /// <summary>
    /// The symbol shown for one value of the symbol column.
    /// </summary>
    public class MapSymbol
    {
        public MapSymbol(string Value, string Symbol)
        {
            this.Value = Value;
            this.Symbol = Symbol;
        }

        public string Value { get; set; }
        public string Symbol { get; set; }
    }

    /// <summary>
    /// The colour of a range of years; an open end is null.
    /// </summary>
    public class MapColor
    {
        public MapColor(int? From, int? To, Color Color)
        {
            this.From = From;
            this.To = To;
            this.Color = Color;
        }

        public int? From { get; set; }
        public int? To { get; set; }
        public Color Color { get; set; }

        public bool Contains(int Year)
        {
            return (this.From == null || Year >= this.From) && (this.To == null || Year <= this.To);
        }

        /// <summary>
        /// The range as shown to the user, e.g. "bis 1949", "1950-1979", "ab 2010".
        /// </summary>
        public string Range()
        {
            if (this.From == null)
            {
                return this.To == null ? "alle Jahre" : "bis " + this.To;
            }
            if (this.To == null)
            {
                return "ab " + this.From;
            }
            return this.From == this.To ? this.From.ToString() : this.From + "-" + this.To;
        }
    }

    /// <summary>
    /// Draws the map symbols by name.
    /// </summary>
    public static class MapSymbolDrawing
    {
        public static readonly string[] Names = { "Circle", "FilledCircle", "Dot", "Square", "FilledSquare", "Triangle", "FilledTriangle",
            "TriangleDown", "FilledTriangleDown", "Diamond", "FilledDiamond", "Cross", "Plus", "Minus", "Star", "CircleCross", "SquareCross", "None" };

        /// <summary>
        /// Draws the symbol into the rectangle; an unknown name draws nothing.
        /// </summary>
        public static void Draw(Graphics G, string Symbol, RectangleF R, Color C)
        {
            float L = R.Left, T = R.Top, Ri = R.Right, B = R.Bottom, X = L + R.Width / 2, Y = T + R.Height / 2;
            PointF[] Up = { new PointF(X, T), new PointF(Ri, B), new PointF(L, B) };
            PointF[] Down = { new PointF(L, T), new PointF(Ri, T), new PointF(X, B) };
            PointF[] Diamond = { new PointF(X, T), new PointF(Ri, Y), new PointF(X, B), new PointF(L, Y) };
            using (Pen P = new Pen(C, Math.Max(1f, Math.Min(4f, R.Width / 8))))
            using (SolidBrush Br = new SolidBrush(C))
            {
                switch (Symbol)
                {
                    case "Circle": G.DrawEllipse(P, R); break;
                    case "FilledCircle": G.FillEllipse(Br, R); break;
                    case "Dot": G.FillEllipse(Br, X - R.Width / 4, Y - R.Height / 4, R.Width / 2, R.Height / 2); break;
                    case "Square": G.DrawRectangle(P, L, T, R.Width, R.Height); break;
                    case "FilledSquare": G.FillRectangle(Br, R); break;
                    case "Triangle": G.DrawPolygon(P, Up); break;
                    case "FilledTriangle": G.FillPolygon(Br, Up); break;
                    case "TriangleDown": G.DrawPolygon(P, Down); break;
                    case "FilledTriangleDown": G.FillPolygon(Br, Down); break;
                    case "Diamond": G.DrawPolygon(P, Diamond); break;
                    case "FilledDiamond": G.FillPolygon(Br, Diamond); break;
                    case "Plus": G.DrawLine(P, X, T, X, B); G.DrawLine(P, L, Y, Ri, Y); break;
                    case "Minus": G.DrawLine(P, L, Y, Ri, Y); break;
                    case "Cross": G.DrawLine(P, L, T, Ri, B); G.DrawLine(P, L, B, Ri, T); break;
                    case "Star":
                        G.DrawLine(P, X, T, X, B); G.DrawLine(P, L, Y, Ri, Y);
                        G.DrawLine(P, L + R.Width / 6, T + R.Height / 6, Ri - R.Width / 6, B - R.Height / 6);
                        G.DrawLine(P, L + R.Width / 6, B - R.Height / 6, Ri - R.Width / 6, T + R.Height / 6);
                        break;
                    case "CircleCross":
                        G.DrawEllipse(P, R);
                        G.DrawLine(P, L + R.Width / 5, T + R.Height / 5, Ri - R.Width / 5, B - R.Height / 5);
                        G.DrawLine(P, L + R.Width / 5, B - R.Height / 5, Ri - R.Width / 5, T + R.Height / 5);
                        break;
                    case "SquareCross": G.DrawRectangle(P, L, T, R.Width, R.Height); G.DrawLine(P, L, T, Ri, B); G.DrawLine(P, L, B, Ri, T); break;
                }
            }
        }
    }

    #endregion

    #region Sheet

    /// <summary>
    /// The table of the map and its map settings: which column gives the symbol and which the
    /// colour, the symbol of each value and the colour of each range of years.
    /// </summary>
    public class Sheet
    {
        public string GeographyColorColumn = "";
        public string GeographyColorTableAlias = "";
        public string GeographySymbolColumn = "";
        public string GeographySymbolTableAlias = "";
        public string GeographyMap = "";

        private DataTable _DT;
        private List<MapSymbol> _MapSymbols = new List<MapSymbol>();
        private List<MapColor> _MapColors = new List<MapColor>();

        public void SetDT(DataTable dt)
        {
            this._DT = dt;
        }

        public DataTable DT()
        {
            return this._DT;
        }

        public List<MapSymbol> MapSymbols()
        {
            return this._MapSymbols;
        }

        public List<MapColor> MapColors()
        {
            return this._MapColors;
        }

        /// <summary>
        /// The symbol of the value, "" when none is set.
        /// </summary>
        public string SymbolOf(string Value)
        {
            MapSymbol S = this._MapSymbols.Find(M => M.Value == Value);
            return S == null ? "" : S.Symbol;
        }

        /// <summary>
        /// The colour of the first range holding the year, Color.Empty when none does.
        /// </summary>
        public Color ColorOf(int Year)
        {
            MapColor C = this._MapColors.Find(M => M.Contains(Year));
            return C == null ? Color.Empty : C.Color;
        }

        #region Einstellungsdatei

        private static readonly string[] Header = {
            "# IxreZa Karteneinstellungen: Zeilen mit Tabulator getrennten Feldern, # leitet Kommentare ein.",
            "# Karte<TAB>Name der Karte",
            "# Symbolspalte<TAB>Spalte<TAB>Tabellenalias / Farbspalte<TAB>Spalte<TAB>Tabellenalias",
            "# Symbol<TAB>Status<TAB>Symbol (" + string.Join(", ", MapSymbolDrawing.Names) + ")",
            "# Farbe<TAB>von Jahr<TAB>bis Jahr<TAB>Farbe (Name oder #RRGGBB); ein leeres Jahr ist offen" };

        /// <summary>
        /// Reads the map settings file; lines it does not know are left out.
        /// </summary>
        public void ReadMapSettings(string FilePath)
        {
            this._MapSymbols.Clear();
            this._MapColors.Clear();
            foreach (string Line in File.ReadAllLines(FilePath))
            {
                string[] F = Line.Split('\t');
                for (int i = 0; i < F.Length; i++)
                {
                    F[i] = F[i].Trim();
                }
                if (F[0] == "Karte" && F.Length > 1)
                {
                    this.GeographyMap = F[1];
                }
                else if (F[0] == "Symbolspalte" && F.Length > 2)
                {
                    this.GeographySymbolColumn = F[1];
                    this.GeographySymbolTableAlias = F[2];
                }
                else if (F[0] == "Farbspalte" && F.Length > 2)
                {
                    this.GeographyColorColumn = F[1];
                    this.GeographyColorTableAlias = F[2];
                }
                else if (F[0] == "Symbol" && F.Length > 2)
                {
                    this._MapSymbols.Add(new MapSymbol(F[1], F[2]));
                }
                else if (F[0] == "Farbe" && F.Length > 3 && ParseColor(F[3]) != Color.Empty)
                {
                    this._MapColors.Add(new MapColor(ParseYear(F[1]), ParseYear(F[2]), ParseColor(F[3])));
                }
            }
        }

        /// <summary>
        /// Writes the map settings file, creating its folder.
        /// </summary>
        public void WriteMapSettings(string FilePath)
        {
            List<string> Lines = new List<string>(Header);
            Lines.Add("Karte\t" + this.GeographyMap);
            Lines.Add("Symbolspalte\t" + this.GeographySymbolColumn + "\t" + this.GeographySymbolTableAlias);
            Lines.Add("Farbspalte\t" + this.GeographyColorColumn + "\t" + this.GeographyColorTableAlias);
            foreach (MapSymbol S in this._MapSymbols)
            {
                Lines.Add("Symbol\t" + S.Value + "\t" + S.Symbol);
            }
            foreach (MapColor C in this._MapColors)
            {
                Lines.Add("Farbe\t" + C.From + "\t" + C.To + "\t" + ColorTranslator.ToHtml(C.Color));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Lines);
        }

        /// <summary>
        /// The year, null when empty; anything else throws.
        /// </summary>
        public static int? ParseYear(string Text)
        {
            return Text.Trim().Length == 0 ? (int?)null : int.Parse(Text.Trim());
        }

        /// <summary>
        /// The colour of a name or #RRGGBB, Color.Empty when not known.
        /// </summary>
        public static Color ParseColor(string Text)
        {
            try
            {
                return Text.Trim().Length == 0 ? Color.Empty : ColorTranslator.FromHtml(Text.Trim());
            }
            catch (Exception)
            {
                return Color.Empty;
            }
        }

        #endregion
    }

    #endregion

    #region Map

    /// <summary>
    /// Builds the map objects of a sheet.
    /// </summary>
    public class Map
    {
        public enum MapType { Grid }

        /// <summary>
        /// One object per row of the sheet's table with a TK25 quadrant ("7934/2") in TK25Column:
        /// its cell, the symbol of StatusColumn, the colour of the year in AverageColumn and the
        /// caption columns as "caption: value" lines. Rows without a quadrant are left out. The id
        /// column, Filtered and the type (only Grid) change nothing here.
        /// </summary>
        public List<WpfSamplingPlotPage.GeoObject> GeoObjectsFiltered(int IdColumn, int TK25Column, int StatusColumn, int AverageColumn, Sheet Sheet, bool Filtered, MapType Type, Dictionary<string, string> Captions)
        {
            List<WpfSamplingPlotPage.GeoObject> GeoObjects = new List<WpfSamplingPlotPage.GeoObject>();
            if (Sheet.DT() == null)
            {
                return GeoObjects;
            }
            foreach (DataRow R in Sheet.DT().Rows)
            {
                WpfSamplingPlotPage.GeoObject G = TK25Cell(R[TK25Column].ToString());
                if (G == null)
                {
                    continue;
                }
                G.Symbol = Sheet.SymbolOf(R[StatusColumn].ToString().Trim());
                int Year;
                if (int.TryParse(R[AverageColumn].ToString(), out Year))
                {
                    G.Color = Sheet.ColorOf(Year);
                }
                List<string> Lines = new List<string>();
                foreach (KeyValuePair<string, string> C in Captions)
                {
                    if (R.Table.Columns.Contains(C.Key))
                    {
                        Lines.Add(C.Value.Trim() + ": " + R[C.Key].ToString().Trim());
                    }
                }
                G.Text = string.Join(Environment.NewLine, Lines);
                GeoObjects.Add(G);
            }
            return GeoObjects;
        }

        /// <summary>
        /// The cell of a TK25 quadrant "RRCC/Q", null for anything else. Row RR's north edge lies
        /// at 56° N minus RR × 6', column CC's west edge at 5°50' E plus (CC − 1) × 10'; the
        /// quadrants 1 NW, 2 NE, 3 SW, 4 SE are 5' × 3'.
        /// </summary>
        public static WpfSamplingPlotPage.GeoObject TK25Cell(string TK25)
        {
            Match M = Regex.Match(TK25.Trim(), @"^(\d\d)(\d\d)/([1-4])$");
            if (!M.Success)
            {
                return null;
            }
            int Row = int.Parse(M.Groups[1].Value);
            int Column = int.Parse(M.Groups[2].Value);
            int Quadrant = int.Parse(M.Groups[3].Value);
            double North = 56.0 - Row * 6 / 60.0 - (Quadrant > 2 ? 3 / 60.0 : 0);
            double West = 5 + 50 / 60.0 + (Column - 1) * 10 / 60.0 + (Quadrant % 2 == 0 ? 5 / 60.0 : 0);
            return new WpfSamplingPlotPage.GeoObject { West = West, East = West + 5 / 60.0, North = North, South = North - 3 / 60.0 };
        }
    }

    #endregion
}
