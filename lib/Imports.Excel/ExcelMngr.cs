/*
 * Reads the first worksheet of a .xlsx file into an untyped DataTable. Before walking the rows, it
 * loads the shared string table and the set of style indexes whose number format is a date. Each
 * row is turned into a column-position-to-value map. The first non-empty row defines the columns,
 * and each later non-empty row becomes a DataRow. CellValue decodes one cell from its data type
 * and style, DateStyles builds the date-style set, and ColumnIndex turns cell letters into
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Imports.Excel
{
    /// <summary>
    /// Чтение первого листа книги .xlsx в таблицу.
    /// </summary>
    public static class ExcelMngr
    {
        /// <summary>
        /// Built-in number format ids that are treated as dates, together with any custom formats
        /// found in DateStyles.
        /// </summary>
        private static readonly HashSet<uint> DateFormatIds = new HashSet<uint> { 14, 15, 16, 17, 18, 19, 20, 21, 22, 45, 46, 47 };

        /// <summary>
        /// Первая непустая строка листа - имена колонок, следующие непустые строки - данные.
        /// Значения ячеек: текст - string, число - double, число в формате даты - DateTime,
        /// логическое - bool, пустая ячейка - DBNull.
        /// </summary>
        public static DataTable Import(string path)
        {
            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var workbookPart = document.WorkbookPart;
                var sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().First();
                var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                // A workbook without a shared string table gets an empty array. InnerText joins
                // the rich-text runs of each item.
                var sharedStrings = workbookPart.SharedStringTablePart == null
                    ? new string[0]
                    : workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(el => el.InnerText).ToArray();
                var dateStyles = DateStyles(workbookPart);

                var table = new DataTable(sheet.Name);
                foreach (var row in worksheetPart.Worksheet.Descendants<Row>())
                {
                    var values = new Dictionary<int, object>();
                    var position = 0;
                    foreach (var cell in row.Elements<Cell>())
                    {
                        // A cell without a reference takes the position after the previous cell.
                        // For cells A1, an unreferenced cell, then D1, the positions are 0, 1 and
                        // 3.
                        position = cell.CellReference == null ? position : ColumnIndex(cell.CellReference.Value);
                        var value = CellValue(cell, sharedStrings, dateStyles);
                        // Whitespace-only strings count as empty, so a row of blanks is skipped
                        // like an absent row.
                        if (value != null && !(value is string && string.IsNullOrWhiteSpace((string)value)))
                        {
                            values[position] = value;
                        }
                        position++;
                    }
                    if (values.Count == 0)
                    {
                        continue;
                    }
                    if (table.Columns.Count == 0)
                    {
                        // Columns run from 0 to the highest filled position, and gaps get
                        // generated names. Header cells in A and C give "Name", "Column2",
                        // "Total". Two equal header names make Columns.Add throw, since DataTable
                        // column names must be unique.
                        for (var i = 0; i <= values.Keys.Max(); i++)
                        {
                            object name;
                            table.Columns.Add(values.TryGetValue(i, out name) ? Convert.ToString(name, CultureInfo.InvariantCulture).Trim() : "Column" + (i + 1), typeof(object));
                        }
                        continue;
                    }
                    var dataRow = table.NewRow();
                    // Values to the right of the last header column are dropped. Missing positions
                    // stay DBNull.
                    foreach (var value in values.Where(el => el.Key < table.Columns.Count))
                    {
                        dataRow[value.Key] = value.Value;
                    }
                    table.Rows.Add(dataRow);
                }
                return table;
            }
        }

        private static object CellValue(Cell cell, string[] sharedStrings, HashSet<uint> dateStyles)
        {
            // Inline strings are checked first because they carry no CellValue element.
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
            {
                return cell.InlineString == null ? null : cell.InlineString.InnerText;
            }
            if (cell.CellValue == null)
            {
                return null;
            }
            var text = cell.CellValue.Text;
            if (cell.DataType != null)
            {
                switch (cell.DataType.Value)
                {
                    case CellValues.SharedString:
                        // The cell text is an index into the shared string array.
                        return sharedStrings[int.Parse(text, CultureInfo.InvariantCulture)];
                    case CellValues.Boolean:
                        return text == "1";
                    case CellValues.Number:
                        break;
                    default:
                        // Other typed cells, such as plain strings, errors and ISO date text, are
                        // returned as raw text.
                        return text;
                }
            }
            // Untyped and Number cells are parsed with the invariant culture. Text that is not a
            // number throws FormatException.
            var number = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (cell.StyleIndex != null && dateStyles.Contains(cell.StyleIndex.Value))
            {
                // The whole part is the day serial and the fraction is the time, so .5 gives noon.
                return DateTime.FromOADate(number);
            }
            return number;
        }

        /// <summary>
        /// Номера стилей ячеек с форматом даты (встроенным или своим с d, m, y).
        /// </summary>
        private static HashSet<uint> DateStyles(WorkbookPart workbookPart)
        {
            var result = new HashSet<uint>();
            var stylesheet = workbookPart.WorkbookStylesPart == null ? null : workbookPart.WorkbookStylesPart.Stylesheet;
            if (stylesheet == null || stylesheet.CellFormats == null)
            {
                return result;
            }
            var customDates = new HashSet<uint>();
            if (stylesheet.NumberingFormats != null)
            {
                foreach (var format in stylesheet.NumberingFormats.Elements<NumberingFormat>())
                {
                    // Quoted literals and bracketed sections are removed before the d/m/y check.
                    // This way 0.00" m" and [Red]0 are not mistaken for dates.
                    var code = Regex.Replace(format.FormatCode.Value, "\"[^\"]*\"|\\[[^\\]]*\\]", "").ToLowerInvariant();
                    if (code.IndexOfAny(new[] { 'd', 'm', 'y' }) >= 0)
                    {
                        customDates.Add(format.NumberFormatId.Value);
                    }
                }
            }
            // StyleIndex on a cell is a position in CellFormats, so the formats are counted in
            // order, including those that are not dates.
            uint index = 0;
            foreach (var format in stylesheet.CellFormats.Elements<CellFormat>())
            {
                // A missing format id is read as 0, the General format, which is not a date.
                var id = format.NumberFormatId == null ? 0 : format.NumberFormatId.Value;
                if (DateFormatIds.Contains(id) || customDates.Contains(id))
                {
                    result.Add(index);
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Номер колонки от нуля по адресу ячейки: "A1" - 0, "AB7" - 27.
        /// </summary>
        private static int ColumnIndex(string reference)
        {
            var index = 0;
            foreach (var letter in reference.TakeWhile(char.IsLetter))
            {
                // Letters accumulate in base 26 with A=1, and lowercase letters are accepted. "BA"
                // gives 2*26+1=53 and returns 52. Digits stop the loop.
                index = index * 26 + char.ToUpperInvariant(letter) - 'A' + 1;
            }
            return index - 1;
        }
    }
}
