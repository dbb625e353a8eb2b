// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel). Excel is the add-in's host
// and is not rebuilt: this keeps only the members that the add-in calls, and Range.Text, which
// its window and the tests read; they work on cells kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps each sheet's cells, formats and column widths in memory, and sets the mouse pointer on
    /// a WinForms form rather than on an Excel window.
    /// </summary>
    public enum XlMousePointer { xlDefault = -4143, xlWait = 2 }

    public class Application
    {
        internal System.Windows.Forms.Form Window;
        private XlMousePointer cursor = XlMousePointer.xlDefault;

        public Application()
        {
            Worksheets = new Sheets(this);
            Worksheets.Add(null, null, null, null);
        }

        public Sheets Worksheets { get; }

        public Window ActiveWindow => Worksheets.Active.Window;

        public int Hwnd => (int)Window.Handle;

        public XlMousePointer Cursor
        {
            get { return cursor; }
            set
            {
                cursor = value;
                if (Window != null)
                    Window.Cursor = value == XlMousePointer.xlWait ? System.Windows.Forms.Cursors.WaitCursor : System.Windows.Forms.Cursors.Default;
            }
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Application application;
        private readonly List<Worksheet> sheets = new List<Worksheet>();
        private int made;

        internal Sheets(Application application)
        {
            this.application = application;
        }

        internal Worksheet Active { get; set; }

        /// <summary>Inserts a new sheet before the active one and activates it.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            // Before, After, Count and Type are ignored here. Excel places the sheet by Before or
            // After and adds Count sheets, so only the no-argument call behaves as in Excel.
            Worksheet sheet = new Worksheet(application, "Tabelle" + ++made);
            sheets.Insert(Active == null ? 0 : sheets.IndexOf(Active), sheet);
            Active = sheet;
            return sheet;
        }

        public IEnumerator GetEnumerator() => sheets.ToList().GetEnumerator();
    }

    public class Window
    {
        public int SplitRow { get; set; }
        public bool FreezePanes { get; set; }
    }

    internal class Cell
    {
        public object Value2;
        public object NumberFormat = "General";
        public object Bold = false;
        public object Size = 11.0;
    }

    public class Worksheet
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;
        internal readonly Dictionary<(int Row, int Column), Cell> Data = new Dictionary<(int, int), Cell>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly Window Window = new Window();

        internal Worksheet(Application application, string name)
        {
            Application = application;
            Name = name;
        }

        public string Name { get; set; }

        public Application Application { get; }

        public Range Cells => new Range(this, 1, 1, MaxRow, MaxColumn);

        public Range Range => Cells;

        public Range UsedRange => Data.Count == 0 ? new Range(this, 1, 1, 1, 1)
            : new Range(this, Data.Keys.Min(k => k.Row), Data.Keys.Min(k => k.Column), Data.Keys.Max(k => k.Row), Data.Keys.Max(k => k.Column));

        /// <summary>Takes an address such as "E:E" or "A1:C4".</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string[] parts = ((string)Cell1).Split(':');
            (int? Row, int Column) first = Address(parts[0]), last = Address(parts[parts.Length - 1]);
            return new Range(this, first.Row ?? 1, first.Column, last.Row ?? MaxRow, last.Column);
        }

        public void Activate()
        {
            Application.Worksheets.Active = this;
        }

        private static (int? Row, int Column) Address(string address)
        {
            int column = 0, i = 0;
            for (; i < address.Length && char.IsLetter(address[i]); i++)
                column = column * 26 + char.ToUpperInvariant(address[i]) - 'A' + 1;
            return (i < address.Length ? int.Parse(address.Substring(i)) : (int?)null, column);
        }
    }

    public class Range
    {
        internal readonly Worksheet Sheet;
        internal readonly int Row, Column, LastRow, LastColumn;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            Sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        /// <summary>Two numbers give the cell at that row and column of this range; two ranges give the span that holds both.</summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                if (RowIndex is Range a && ColumnIndex is Range b)
                    return new Range(Sheet, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column), Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn));
                int row = Row + Convert.ToInt32(RowIndex) - 1, column = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, row, column, row, column);
            }
        }

        /// <summary>Numbers are kept as doubles, as Excel keeps them.</summary>
        public object Value2
        {
            // On a range of several cells this gives only the top-left cell's value, while Excel
            // gives a two-dimensional array.
            get { return Get()?.Value2; }
            set { Set(c => c.Value2 = value is IConvertible n && !(value is string) && !(value is bool) ? n.ToDouble(CultureInfo.InvariantCulture) : value); }
        }

        public object NumberFormat
        {
            get { return Get()?.NumberFormat ?? "General"; }
            set { Set(c => c.NumberFormat = value); }
        }

        /// <summary>The number format in the codes of this Excel's language, German, where ',' and '.' trade places with the English codes of NumberFormat.</summary>
        public object NumberFormatLocal
        {
            // Only ',' and '.' are swapped here, so "General" stays "General", while German Excel
            // gives "Standard".
            get { return Local((string)NumberFormat); }
            set { NumberFormat = Local((string)value); }
        }

        /// <summary>The value as the cell shows it: a number in its number format, with German separators.</summary>
        public string Text => Value2 is double number && !"General".Equals(NumberFormat) ? number.ToString((string)NumberFormat, German) : Convert.ToString(Value2, German);

        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        private static string Local(string format) => new string(format.Select(c => c == ',' ? '.' : c == '.' ? ',' : c).ToArray());

        public Font Font => new Font(this);

        public Range EntireColumn => new Range(Sheet, 1, Column, Worksheet.MaxRow, LastColumn);

        public object ColumnWidth
        {
            // This gives the first column's width even when the range's columns differ, while
            // Excel then gives null.
            get { return Sheet.ColumnWidths.TryGetValue(Column, out double width) ? width : 8.43; }
            set
            {
                for (int c = Column; c <= LastColumn; c++)
                    Sheet.ColumnWidths[c] = Convert.ToDouble(value);
            }
        }

        public Dimension Rows => new Dimension(LastRow - Row + 1);

        public Dimension Columns => new Dimension(LastColumn - Column + 1);

        public void Clear()
        {
            foreach (var key in Sheet.Data.Keys.Where(Contains).ToList())
                Sheet.Data.Remove(key);
        }

        internal Cell Get() => Sheet.Data.TryGetValue((Row, Column), out Cell cell) ? cell : null;

        internal void Set(Action<Cell> change)
        {
            for (int r = Row; r <= LastRow; r++)
                for (int c = Column; c <= LastColumn; c++)
                {
                    if (!Sheet.Data.TryGetValue((r, c), out Cell cell))
                        Sheet.Data[(r, c)] = cell = new Cell();
                    change(cell);
                }
        }

        private bool Contains((int Row, int Column) key) => key.Row >= Row && key.Row <= LastRow && key.Column >= Column && key.Column <= LastColumn;
    }

    public class Dimension
    {
        internal Dimension(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    public class Font
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public object Bold
        {
            get { return range.Get()?.Bold ?? false; }
            set { range.Set(c => c.Bold = value); }
        }

        public object Size
        {
            get { return range.Get()?.Size ?? 11.0; }
            set { range.Set(c => c.Size = value); }
        }
    }
}
