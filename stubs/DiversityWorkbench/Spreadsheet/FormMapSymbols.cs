// Small replacement of the outside DiversityWorkbench library: the symbols and colours of a map
// in grids, saved into the map settings file on OK.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DiversityWorkbench.Spreadsheet
{
    public class FormMapSymbols : Form
    {
        private Sheet _Sheet;
        private string _Setting;
        private DataTable _DtSymbols = new DataTable();
        private DataTable _DtColors = new DataTable();

        /// <summary>
        /// Setting is the settings file written on OK; without Edit the grids are read only.
        /// </summary>
        public FormMapSymbols(Sheet Sheet, string Setting, bool Edit)
        {
            this._Sheet = Sheet;
            this._Setting = Setting;
            this._DtSymbols.Columns.Add("Status");
            this._DtSymbols.Columns.Add("Symbol");
            foreach (MapSymbol S in Sheet.MapSymbols())
            {
                this._DtSymbols.Rows.Add(S.Value, S.Symbol);
            }
            this._DtColors.Columns.Add("von");
            this._DtColors.Columns.Add("bis");
            this._DtColors.Columns.Add("Farbe");
            foreach (MapColor C in Sheet.MapColors())
            {
                this._DtColors.Rows.Add(C.From, C.To, ColorTranslator.ToHtml(C.Color));
            }

            DataGridView dataGridViewSymbols = new DataGridView();
            dataGridViewSymbols.AutoGenerateColumns = false;
            dataGridViewSymbols.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Status", HeaderText = "Status" });
            DataGridViewComboBoxColumn ColumnSymbol = new DataGridViewComboBoxColumn { DataPropertyName = "Symbol", HeaderText = "Symbol" };
            ColumnSymbol.Items.AddRange(MapSymbolDrawing.Names);
            foreach (MapSymbol S in Sheet.MapSymbols())
            {
                if (!ColumnSymbol.Items.Contains(S.Symbol))
                {
                    ColumnSymbol.Items.Add(S.Symbol);
                }
            }
            dataGridViewSymbols.Columns.Add(ColumnSymbol);
            dataGridViewSymbols.DataSource = this._DtSymbols;
            DataGridView dataGridViewColors = new DataGridView();
            dataGridViewColors.DataSource = this._DtColors;
            dataGridViewColors.CellFormatting += this.dataGridViewColors_CellFormatting;
            TableLayoutPanel Panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            Panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            Panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            Panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            Panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 36));
            foreach (DataGridView Grid in new DataGridView[] { dataGridViewSymbols, dataGridViewColors })
            {
                Grid.Dock = DockStyle.Fill;
                Grid.ReadOnly = !Edit;
                Grid.AllowUserToAddRows = Edit;
                Grid.AllowUserToDeleteRows = Edit;
                Grid.RowHeadersWidth = 24;
                Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                Panel.Controls.Add(Grid);
            }
            FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft };
            Button buttonCancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            Button buttonOK = new Button { Text = "OK", Visible = Edit };
            buttonOK.Click += this.buttonOK_Click;
            Buttons.Controls.Add(buttonCancel);
            Buttons.Controls.Add(buttonOK);
            Panel.Controls.Add(Buttons);
            Panel.SetColumnSpan(Buttons, 2);
            this.Controls.Add(Panel);
            this.CancelButton = buttonCancel;
            this.ClientSize = new Size(640, 520);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Kartensymbole und Farben";
        }

        private void dataGridViewColors_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.Value != null)
            {
                Color C = Sheet.ParseColor(e.Value.ToString());
                e.CellStyle.BackColor = C.IsEmpty ? Color.White : C;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.Validate();
            List<MapSymbol> Symbols = new List<MapSymbol>();
            foreach (DataRow R in this._DtSymbols.Select())
            {
                if (R["Status"].ToString().Trim().Length > 0)
                {
                    Symbols.Add(new MapSymbol(R["Status"].ToString().Trim(), R["Symbol"].ToString()));
                }
            }
            List<MapColor> Colors = new List<MapColor>();
            foreach (DataRow R in this._DtColors.Select())
            {
                if ((R["von"].ToString() + R["bis"].ToString() + R["Farbe"].ToString()).Trim().Length == 0)
                {
                    continue;
                }
                Color C = Sheet.ParseColor(R["Farbe"].ToString());
                try
                {
                    Colors.Add(new MapColor(Sheet.ParseYear(R["von"].ToString()), Sheet.ParseYear(R["bis"].ToString()), C));
                }
                catch (Exception)
                {
                    C = Color.Empty;
                }
                if (C.IsEmpty)
                {
                    MessageBox.Show("Bitte Jahre als Zahlen und eine bekannte Farbe (Name oder #RRGGBB) angeben: " + R["von"] + " - " + R["bis"] + " " + R["Farbe"], "Farben");
                    return;
                }
            }
            this._Sheet.MapSymbols().Clear();
            this._Sheet.MapSymbols().AddRange(Symbols);
            this._Sheet.MapColors().Clear();
            this._Sheet.MapColors().AddRange(Colors);
            if (this._Setting.Length > 0)
            {
                this._Sheet.WriteMapSettings(this._Setting);
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
