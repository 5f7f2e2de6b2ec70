// Small replacement of the outside DiversityWorkbench library: a plain stand-in for the map
// window, drawing each object's cell in its colour with its symbol.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WpfSamplingPlotPage;

namespace DiversityWorkbench
{
    /// <summary>
    /// Draws the objects scaled to the window, north up; the texts of the objects under the mouse
    /// are shown beside the map.
    /// </summary>
    public class FormGeography : Form
    {
        #region Felder

        private const int MapMargin = 40;
        private List<GeoObject> _GeoObjects;
        private bool _ShowFrame = true;
        private double _West = double.MaxValue, _East = double.MinValue, _South = double.MaxValue, _North = double.MinValue;
        private double _Scale, _XScale, _Left, _Top;
        private PictureBox pictureBoxMap = new PictureBox();
        private TextBox textBoxInfo = new TextBox();
        private const string Hint = "Die Maus über eine Zelle bewegen, um ihre Funde zu sehen.";

        #endregion

        public FormGeography(List<GeoObject> GeoObjects, string Map)
        {
            this._GeoObjects = GeoObjects;
            foreach (GeoObject G in GeoObjects)
            {
                this._West = Math.Min(this._West, G.West);
                this._East = Math.Max(this._East, G.East);
                this._South = Math.Min(this._South, G.South);
                this._North = Math.Max(this._North, G.North);
            }
            // A degree of longitude is shorter than one of latitude by the cosine of the latitude.
            this._XScale = GeoObjects.Count == 0 ? 1 : Math.Cos((this._North + this._South) / 2 * Math.PI / 180);
            this.pictureBoxMap.Dock = DockStyle.Fill;
            this.pictureBoxMap.BackColor = Color.White;
            this.pictureBoxMap.Paint += this.pictureBoxMap_Paint;
            this.pictureBoxMap.Resize += (s, e) => this.pictureBoxMap.Invalidate();
            this.pictureBoxMap.MouseMove += this.pictureBoxMap_MouseMove;
            this.textBoxInfo.Dock = DockStyle.Right;
            this.textBoxInfo.Width = 300;
            this.textBoxInfo.Multiline = true;
            this.textBoxInfo.ReadOnly = true;
            this.textBoxInfo.ScrollBars = ScrollBars.Vertical;
            this.textBoxInfo.Text = Hint;
            this.Controls.Add(this.pictureBoxMap);
            this.Controls.Add(this.textBoxInfo);
            this.ClientSize = new Size(1000, 700);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Karte" + (string.IsNullOrEmpty(Map) ? "" : " - " + Map) + " (" + GeoObjects.Count + " Funde)";
        }

        /// <summary>
        /// Whether a frame is drawn around the map area.
        /// </summary>
        public void ShowFrame(bool Show)
        {
            this._ShowFrame = Show;
            this.pictureBoxMap.Invalidate();
        }

        #region Zeichnen

        private void Fit()
        {
            double Width = Math.Max(this._East - this._West, 1e-6) * this._XScale;
            double Height = Math.Max(this._North - this._South, 1e-6);
            this._Scale = Math.Max(1e-6, Math.Min((this.pictureBoxMap.Width - 2 * MapMargin) / Width, (this.pictureBoxMap.Height - 2 * MapMargin) / Height));
            this._Left = (this.pictureBoxMap.Width - Width * this._Scale) / 2;
            this._Top = (this.pictureBoxMap.Height - Height * this._Scale) / 2;
        }

        private PointF ToScreen(double Longitude, double Latitude)
        {
            return new PointF((float)(this._Left + (Longitude - this._West) * this._XScale * this._Scale), (float)(this._Top + (this._North - Latitude) * this._Scale));
        }

        private static string Degrees(double Value, string Direction)
        {
            int Minutes = (int)Math.Round(Value * 60);
            return (Minutes / 60) + "°" + (Minutes % 60).ToString("00") + "' " + Direction;
        }

        private void pictureBoxMap_Paint(object sender, PaintEventArgs e)
        {
            if (this._GeoObjects.Count == 0)
            {
                return;
            }
            this.Fit();
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (GeoObject G in this._GeoObjects)
            {
                PointF NW = this.ToScreen(G.West, G.North);
                PointF SE = this.ToScreen(G.East, G.South);
                RectangleF Cell = new RectangleF(NW.X, NW.Y, SE.X - NW.X, SE.Y - NW.Y);
                using (SolidBrush B = new SolidBrush(G.Color.IsEmpty ? Color.LightGray : G.Color))
                {
                    e.Graphics.FillRectangle(B, Cell);
                }
                e.Graphics.DrawRectangle(Pens.DimGray, Cell.X, Cell.Y, Cell.Width, Cell.Height);
                float Size = Math.Min(Cell.Width, Cell.Height) * 0.6f;
                Spreadsheet.MapSymbolDrawing.Draw(e.Graphics, G.Symbol, new RectangleF(Cell.X + (Cell.Width - Size) / 2, Cell.Y + (Cell.Height - Size) / 2, Size, Size), Color.Black);
            }
            PointF TopLeft = this.ToScreen(this._West, this._North);
            PointF BottomRight = this.ToScreen(this._East, this._South);
            if (this._ShowFrame)
            {
                e.Graphics.DrawRectangle(Pens.Black, TopLeft.X, TopLeft.Y, BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y);
            }
            e.Graphics.DrawString(Degrees(this._North, "N"), this.Font, Brushes.Black, 2, TopLeft.Y - 6);
            e.Graphics.DrawString(Degrees(this._South, "N"), this.Font, Brushes.Black, 2, BottomRight.Y - 6);
            e.Graphics.DrawString(Degrees(this._West, "O"), this.Font, Brushes.Black, TopLeft.X - 20, BottomRight.Y + 6);
            e.Graphics.DrawString(Degrees(this._East, "O"), this.Font, Brushes.Black, BottomRight.X - 20, BottomRight.Y + 6);
        }

        #endregion

        #region Text

        private void pictureBoxMap_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._GeoObjects.Count == 0)
            {
                return;
            }
            this.Fit();
            double Longitude = this._West + (e.X - this._Left) / (this._XScale * this._Scale);
            double Latitude = this._North - (e.Y - this._Top) / this._Scale;
            List<string> Texts = new List<string>();
            foreach (GeoObject G in this._GeoObjects)
            {
                if (Longitude >= G.West && Longitude <= G.East && Latitude >= G.South && Latitude <= G.North)
                {
                    Texts.Add(G.Text);
                }
            }
            string Text = Texts.Count == 0 ? Hint : string.Join(Environment.NewLine + Environment.NewLine, Texts);
            if (this.textBoxInfo.Text != Text)
            {
                this.textBoxInfo.Text = Text;
            }
        }

        #endregion
    }
}
