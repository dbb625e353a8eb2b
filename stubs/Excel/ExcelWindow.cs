// Stand-in for Excel as the host that loads the add-in, as the VSTO runtime does: it creates the
// add-in's ThisAddIn, raises each ribbon's Load, and shows the ribbon's buttons above one grid per
// worksheet. It is not Excel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelStandIn
{
    public class ExcelWindow : Form
    {
        public readonly Microsoft.Office.Interop.Excel.Application Application = new Microsoft.Office.Interop.Excel.Application();
        public readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        private readonly TabControl sheetTabs = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };
        private bool showing;

        /// <summary>Loads the add-in assembly at the path and creates the type in it that derives from AddInBase.</summary>
        public ExcelWindow(string addInPath)
        {
            Text = "Excel";
            Size = new Size(1000, 700);
            Application.Window = this;
            Type type = Assembly.LoadFrom(addInPath).GetTypes().First(t => t.IsSubclassOf(typeof(AddInBase)));
            AddInBase addIn = (AddInBase)Activator.CreateInstance(type, new Microsoft.Office.Tools.Excel.ApplicationFactory(), Application);
            TabControl ribbonTabs = new TabControl { Dock = DockStyle.Top, Height = 130 };
            foreach (RibbonBase ribbon in addIn.CreateRibbonObjects().OfType<RibbonBase>())
            {
                Ribbons.Add(ribbon);
                ribbon.OnLoad();
                foreach (RibbonTab tab in ribbon.Tabs)
                {
                    FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Fill };
                    foreach (RibbonGroup group in tab.Groups)
                    {
                        GroupBox box = new GroupBox { Text = group.Label, Size = new Size(Math.Max(TextRenderer.MeasureText(group.Label, Font).Width + 20, 80 * group.Items.Count), 95) };
                        FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Fill };
                        foreach (RibbonButton button in group.Items)
                        {
                            Button control = new Button { Text = button.Label, Image = button.ShowImage ? button.Image : null, TextImageRelation = TextImageRelation.ImageAboveText, Size = new Size(70, 65) };
                            control.Click += (s, e) => ClickButton(button);
                            row.Controls.Add(control);
                        }
                        box.Controls.Add(row);
                        bar.Controls.Add(box);
                    }
                    TabPage page = new TabPage(tab.Label);
                    page.Controls.Add(bar);
                    ribbonTabs.TabPages.Add(page);
                }
            }
            sheetTabs.Selected += (s, e) => { if (!showing) (e.TabPage?.Tag as Worksheet)?.Activate(); };
            Controls.Add(sheetTabs);
            Controls.Add(ribbonTabs);
            ShowSheets();
        }

        /// <summary>Raises the ribbon button's Click, then shows the sheets again.</summary>
        public void ClickButton(RibbonButton button)
        {
            button.OnClick();
            ShowSheets();
        }

        /// <summary>
        /// The sheets are shown read-only and are rebuilt only at load and after a ribbon button's
        /// Click, unlike Excel, where cells can be edited and changes show at once.
        /// </summary>
        private void ShowSheets()
        {
            Worksheet active = Application.Worksheets.Active;
            showing = true;
            sheetTabs.TabPages.Clear();
            foreach (Worksheet sheet in Application.Worksheets)
            {
                Range used = sheet.UsedRange;
                DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, ColumnCount = used.LastColumn, RowCount = used.LastRow };
                for (int c = 0; c < used.LastColumn; c++)
                {
                    // Headers past Z come out as further characters rather than AA, AB and so on
                    // as in Excel.
                    grid.Columns[c].HeaderText = ((char)('A' + c)).ToString();
                    grid.Columns[c].Width = (int)(7 * Convert.ToDouble(sheet.Cells[1, c + 1].ColumnWidth)) + 5;
                }
                foreach (var cell in sheet.Data)
                {
                    DataGridViewCell view = grid.Rows[cell.Key.Row - 1].Cells[cell.Key.Column - 1];
                    view.Value = sheet.Cells[cell.Key.Row, cell.Key.Column].Text;
                    if (true.Equals(cell.Value.Bold))
                        view.Style.Font = new System.Drawing.Font(Font.FontFamily, Convert.ToSingle(cell.Value.Size), FontStyle.Bold);
                }
                for (int r = 0; r < grid.RowCount; r++)
                    grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
                // Only rows are frozen here; Excel also freezes the columns left of SplitColumn.
                if (sheet.Window.FreezePanes && sheet.Window.SplitRow > 0 && sheet.Window.SplitRow <= grid.RowCount)
                    grid.Rows[sheet.Window.SplitRow - 1].Frozen = true;
                TabPage page = new TabPage(sheet.Name) { Tag = sheet };
                page.Controls.Add(grid);
                sheetTabs.TabPages.Add(page);
                if (sheet == active)
                    sheetTabs.SelectedTab = page;
            }
            showing = false;
        }

        [STAThread]
        private static void Main(string[] args)
        {
            System.Windows.Forms.Application.Run(new ExcelWindow(args[0]));
        }
    }
}
