// Stand-in for the GemBox.Spreadsheet component, a licensed outside library that cannot be had
// here. Only the members ThermaPalm Basic+ Sync calls are present; the workbook work (.xls, BIFF8)
// is handed on to NuGet NPOI (HSSF). The licence stays in force: SetLicense keeps the key it is
// given, but this stand-in holds no valid key, so loading and saving are refused with a
// LicenseException. Only the tests, through their own call to the internal Licensed flag, lift it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

[assembly: InternalsVisibleTo("ThermaPalm.Tests")]

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        private static string licenseKey;

        /// <summary>Set only by a test's own call; no key makes it true.</summary>
        internal static bool Licensed;

        public static void SetLicense(string productKey)
        {
            licenseKey = productKey;
        }

        internal static void CheckLicense()
        {
            if (!Licensed)
                throw new LicenseException(typeof(ExcelFile), null,
                    "GemBox.Spreadsheet: the licence key \"" + licenseKey + "\" is not valid, so files can't be loaded or saved.");
        }
    }

    /// <summary>
    /// Only the four sides exist here, while GemBox's MultipleBorders also has combined and
    /// diagonal values such as Outside, All and DiagonalUp.
    /// </summary>
    [Flags]
    public enum MultipleBorders
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8
    }

    /// <summary>
    /// Only None and Thin exist here, while GemBox's LineStyle also has Medium, Thick, Double,
    /// Dashed, Dotted and further styles.
    /// </summary>
    public enum LineStyle
    {
        None,
        Thin
    }

    public class ExcelFile
    {
        internal HSSFWorkbook Book = new HSSFWorkbook();
        private readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

        public ExcelWorksheetCollection Worksheets
        {
            // Each access builds a new collection, and each lookup through it a new
            // ExcelWorksheet, so two lookups of one sheet give different objects; GemBox keeps one
            // worksheet object per sheet.
            get { return new ExcelWorksheetCollection(this); }
        }

        public void LoadXls(string fileName)
        {
            SpreadsheetInfo.CheckLicense();
            using (FileStream stream = File.OpenRead(fileName))
            {
                Book = new HSSFWorkbook(stream);
            }
            styles.Clear();
        }

        public void SaveXls(string fileName)
        {
            SpreadsheetInfo.CheckLicense();
            using (FileStream stream = File.Create(fileName))
            {
                Book.Write(stream);
            }
        }

        internal short ColorIndex(Color color)
        {
            return Book.GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
        }

        /// <summary>
        /// Gives the cell style that is 'from' changed by 'change' (named by 'what'); each such
        /// pair is made once, as the .xls format holds at most about 4000 styles.
        /// </summary>
        internal ICellStyle DeriveStyle(ICellStyle from, string what, Action<ICellStyle> change)
        {
            string key = from.Index + "|" + what;
            ICellStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = Book.CreateCellStyle();
                style.CloneStyleFrom(from);
                change(style);
                styles[key] = style;
            }
            return style;
        }
    }

    public class ExcelWorksheetCollection : IEnumerable<ExcelWorksheet>
    {
        private readonly ExcelFile file;

        internal ExcelWorksheetCollection(ExcelFile file)
        {
            this.file = file;
        }

        public int Count
        {
            get { return file.Book.NumberOfSheets; }
        }

        /// <summary>Null when the workbook has no sheet of that name.</summary>
        public ExcelWorksheet this[string name]
        {
            get
            {
                ISheet sheet = file.Book.GetSheet(name);
                return sheet == null ? null : new ExcelWorksheet(file, sheet);
            }
        }

        public ExcelWorksheet Add(string name)
        {
            return new ExcelWorksheet(file, file.Book.CreateSheet(name));
        }

        public IEnumerator<ExcelWorksheet> GetEnumerator()
        {
            for (int i = 0; i < file.Book.NumberOfSheets; i++)
                yield return new ExcelWorksheet(file, file.Book.GetSheetAt(i));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ExcelWorksheet
    {
        internal readonly ExcelFile File;
        internal readonly ISheet Sheet;

        internal ExcelWorksheet(ExcelFile file, ISheet sheet)
        {
            File = file;
            Sheet = sheet;
        }

        public string Name
        {
            get { return Sheet.SheetName; }
        }

        public ExcelRowCollection Rows
        {
            get { return new ExcelRowCollection(this); }
        }

        public ExcelColumnCollection Columns
        {
            get { return new ExcelColumnCollection(this); }
        }
    }

    public class ExcelRowCollection
    {
        private readonly ExcelWorksheet ws;

        internal ExcelRowCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        /// <summary>Rows up to and including the last one in use; 0 for an empty sheet.</summary>
        public int Count
        {
            get { return ws.Sheet.PhysicalNumberOfRows == 0 ? 0 : ws.Sheet.LastRowNum + 1; }
        }

        /// <summary>The row is created when it is not yet in use, as the sheet grows on access.</summary>
        public ExcelRow this[int index]
        {
            get
            {
                if (ws.Sheet.GetRow(index) == null)
                    ws.Sheet.CreateRow(index);
                return new ExcelRow(ws, index);
            }
        }
    }

    public class ExcelRow
    {
        private readonly ExcelWorksheet ws;
        private readonly int index;

        internal ExcelRow(ExcelWorksheet ws, int index)
        {
            this.ws = ws;
            this.index = index;
        }

        public CellRange Cells
        {
            get { return new CellRange(ws, index, index, 0, 255); }
        }
    }

    public class ExcelColumnCollection
    {
        private readonly ExcelWorksheet ws;

        internal ExcelColumnCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public ExcelColumn this[int index]
        {
            get { return new ExcelColumn(ws, index); }
        }
    }

    public class ExcelColumn
    {
        private readonly ExcelWorksheet ws;
        private readonly int index;

        internal ExcelColumn(ExcelWorksheet ws, int index)
        {
            this.ws = ws;
            this.index = index;
        }

        public CellRange Cells
        {
            get { return new CellRange(ws, 0, 65535, index, index); }
        }

        /// <summary>In 1/256 of a character; the .xls format holds at most 255 characters.</summary>
        public int Width
        {
            // Only a setter is given here, so Width cannot be read back, unlike GemBox, where the
            // property can also be read.
            set { ws.Sheet.SetColumnWidth(index, Math.Min(value, 255 * 256)); }
        }

        public void AutoFit()
        {
            ws.Sheet.AutoSizeColumn(index);
        }
    }

    /// <summary>A rectangle of cells: a row's, a column's, or a subrange.</summary>
    public class CellRange
    {
        private readonly ExcelWorksheet ws;
        private readonly int firstRow, lastRow, firstColumn, lastColumn;

        internal CellRange(ExcelWorksheet ws, int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            this.ws = ws;
            this.firstRow = firstRow;
            this.lastRow = lastRow;
            this.firstColumn = firstColumn;
            this.lastColumn = lastColumn;
        }

        /// <summary>Cells counted row by row within the range.</summary>
        public ExcelCell this[int index]
        {
            get
            {
                int width = lastColumn - firstColumn + 1;
                return new ExcelCell(ws, firstRow + index / width, firstColumn + index % width);
            }
        }

        /// <summary>A subrange named by its corners, e.g. ("A1", "L1").</summary>
        public CellRange GetSubrange(string firstCell, string lastCell)
        {
            CellReference first = new CellReference(firstCell);
            CellReference last = new CellReference(lastCell);
            return new CellRange(ws, first.Row, last.Row, first.Col, last.Col);
        }

        public bool Merged
        {
            get { return MergedIndex() >= 0; }
            set
            {
                int i = MergedIndex();
                if (value && i < 0)
                    ws.Sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
                else if (!value && i >= 0)
                    ws.Sheet.RemoveMergedRegion(i);
            }
        }

        private int MergedIndex()
        {
            for (int i = 0; i < ws.Sheet.NumMergedRegions; i++)
            {
                CellRangeAddress r = ws.Sheet.GetMergedRegion(i);
                if (r.FirstRow == firstRow && r.LastRow == lastRow && r.FirstColumn == firstColumn && r.LastColumn == lastColumn)
                    return i;
            }
            return -1;
        }

        /// <summary>Goes through the range's cells up to the last row in use, row by row.</summary>
        public CellRangeEnumerator GetReadEnumerator()
        {
            return new CellRangeEnumerator(ws, firstRow, Math.Min(lastRow, ws.Sheet.LastRowNum), firstColumn, lastColumn);
        }
    }

    public class CellRangeEnumerator
    {
        private readonly ExcelWorksheet ws;
        private readonly int firstRow, lastRow, firstColumn, lastColumn;
        private int row, column;

        internal CellRangeEnumerator(ExcelWorksheet ws, int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            this.ws = ws;
            this.firstRow = firstRow;
            this.lastRow = lastRow;
            this.firstColumn = firstColumn;
            this.lastColumn = lastColumn;
            row = firstRow;
            column = firstColumn - 1;
        }

        public ExcelCell CurrentCell
        {
            get { return new ExcelCell(ws, row, column); }
        }

        public bool MoveNext()
        {
            column++;
            if (column > lastColumn)
            {
                column = firstColumn;
                row++;
            }
            return row <= lastRow;
        }
    }

    public class ExcelCell
    {
        private readonly ExcelWorksheet ws;
        private readonly int row, column;

        internal ExcelCell(ExcelWorksheet ws, int row, int column)
        {
            this.ws = ws;
            this.row = row;
            this.column = column;
        }

        /// <summary>The cell, or null when it is not in use and create is false.</summary>
        internal ICell Cell(bool create)
        {
            IRow r = ws.Sheet.GetRow(row);
            if (r == null)
            {
                if (!create) return null;
                r = ws.Sheet.CreateRow(row);
            }
            ICell c = r.GetCell(column);
            if (c == null && create)
                c = r.CreateCell(column);
            return c;
        }

        internal ExcelFile File
        {
            get { return ws.File; }
        }

        /// <summary>Text, a number (double), a bool, or null for an empty cell.</summary>
        public object Value
        {
            get
            {
                ICell c = Cell(false);
                if (c == null) return null;
                CellType type = c.CellType == CellType.Formula ? c.CachedFormulaResultType : c.CellType;
                switch (type)
                {
                    case CellType.String: return c.StringCellValue;
                    case CellType.Numeric: return c.NumericCellValue;
                    case CellType.Boolean: return c.BooleanCellValue;
                    default: return null;
                }
            }
            set
            {
                ICell c = Cell(true);
                if (value == null)
                    c.SetBlank();
                else if (value is string)
                    c.SetCellValue((string)value);
                else if (value is bool)
                    c.SetCellValue((bool)value);
                else if (value is DateTime)
                    c.SetCellValue((DateTime)value);
                else if (value is IConvertible)
                    c.SetCellValue(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                else
                    c.SetCellValue(value.ToString());
            }
        }

        public CellStyle Style
        {
            get { return new CellStyle(this); }
        }
    }

    public class CellStyle
    {
        private readonly ExcelCell cell;

        internal CellStyle(ExcelCell cell)
        {
            this.cell = cell;
        }

        public CellBorders Borders
        {
            get { return new CellBorders(this); }
        }

        public ExcelFont Font
        {
            get { return new ExcelFont(this); }
        }

        internal void Change(string what, Action<ICellStyle> change)
        {
            ICell c = cell.Cell(true);
            c.CellStyle = cell.File.DeriveStyle(c.CellStyle, what, change);
        }

        internal ExcelFile File
        {
            get { return cell.File; }
        }

        internal IFont CurrentFont
        {
            get { return cell.Cell(true).CellStyle.GetFont(cell.File.Book); }
        }
    }

    public class CellBorders
    {
        private readonly CellStyle style;

        internal CellBorders(CellStyle style)
        {
            this.style = style;
        }

        public void SetBorders(MultipleBorders borders, Color color, LineStyle lineStyle)
        {
            short colour = style.File.ColorIndex(color);
            BorderStyle line = lineStyle == LineStyle.Thin ? BorderStyle.Thin : BorderStyle.None;
            style.Change("borders " + (int)borders + " " + colour + " " + line, s =>
            {
                if ((borders & MultipleBorders.Top) != 0) { s.BorderTop = line; s.TopBorderColor = colour; }
                if ((borders & MultipleBorders.Bottom) != 0) { s.BorderBottom = line; s.BottomBorderColor = colour; }
                if ((borders & MultipleBorders.Left) != 0) { s.BorderLeft = line; s.LeftBorderColor = colour; }
                if ((borders & MultipleBorders.Right) != 0) { s.BorderRight = line; s.RightBorderColor = colour; }
            });
        }
    }

    public class ExcelFont
    {
        private readonly CellStyle style;

        internal ExcelFont(CellStyle style)
        {
            this.style = style;
        }

        public Color Color
        {
            set
            {
                short colour = style.File.ColorIndex(value);
                IFont from = style.CurrentFont;
                HSSFWorkbook book = style.File.Book;
                IFont font = book.FindFont(from.IsBold, colour, (short)from.FontHeight, from.FontName, from.IsItalic,
                    from.IsStrikeout, from.TypeOffset, from.Underline);
                if (font == null)
                {
                    font = book.CreateFont();
                    font.IsBold = from.IsBold;
                    font.Color = colour;
                    font.FontHeight = from.FontHeight;
                    font.FontName = from.FontName;
                    font.IsItalic = from.IsItalic;
                    font.IsStrikeout = from.IsStrikeout;
                    font.TypeOffset = from.TypeOffset;
                    font.Underline = from.Underline;
                }
                style.Change("font " + font.Index, s => s.SetFont(font));
            }
        }
    }
}
