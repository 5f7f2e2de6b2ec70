// Small replacement of the outside DiversityWorkbench library: the legend of a map, each value
// with its symbol and each range of years with its colour.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiversityWorkbench.Spreadsheet
{
    public class FormMapLegend : Form
    {
        private const int LineHeight = 22;
        private string _SymbolTitle;
        private string _ColorTitle;
        private List<MapSymbol> _Symbols;
        private List<MapColor> _Colors;

        public FormMapLegend(string SymbolTitle, List<MapSymbol> Symbols, string ColorTitle, List<MapColor> Colors)
        {
            this._SymbolTitle = SymbolTitle;
            this._Symbols = Symbols;
            this._ColorTitle = ColorTitle;
            this._Colors = Colors;
            PictureBox pictureBoxLegend = new PictureBox();
            pictureBoxLegend.BackColor = Color.White;
            pictureBoxLegend.Size = new Size(200, (Symbols.Count + Colors.Count + 3) * LineHeight);
            pictureBoxLegend.Paint += this.pictureBoxLegend_Paint;
            this.Controls.Add(pictureBoxLegend);
            this.AutoScroll = true;
            this.BackColor = Color.White;
            this.ClientSize = new Size(220, System.Math.Min(pictureBoxLegend.Height + 10, 700));
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Legende";
        }

        private void pictureBoxLegend_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Font Bold = new Font(this.Font, FontStyle.Bold))
            {
                int Y = 6;
                e.Graphics.DrawString(this._SymbolTitle, Bold, Brushes.Black, 8, Y);
                foreach (MapSymbol S in this._Symbols)
                {
                    Y += LineHeight;
                    MapSymbolDrawing.Draw(e.Graphics, S.Symbol, new RectangleF(12, Y, 14, 14), Color.Black);
                    e.Graphics.DrawString(S.Value, this.Font, Brushes.Black, 40, Y);
                }
                Y += LineHeight * 3 / 2;
                e.Graphics.DrawString(this._ColorTitle, Bold, Brushes.Black, 8, Y);
                foreach (MapColor C in this._Colors)
                {
                    Y += LineHeight;
                    using (SolidBrush B = new SolidBrush(C.Color))
                    {
                        e.Graphics.FillRectangle(B, 10, Y, 18, 14);
                    }
                    e.Graphics.DrawRectangle(Pens.DimGray, 10, Y, 18, 14);
                    e.Graphics.DrawString(C.Range(), this.Font, Brushes.Black, 40, Y);
                }
            }
        }
    }
}
