/*
 * Streams a report into the first sheet of an existing workbook. The method opens the file for
 * editing and writes a new worksheet part row by row with OpenXmlWriter, pulling data rows from
 * the enumerable as it goes. It then points the first sheet entry at the new part and deletes the
 * old part. WriteRow turns each value into a cell at the address ColumnName gives it: dates become
 * serial numbers, numbers past the text columns become numbers, and everything else becomes inline
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Exports.Excel.Data;

namespace Exports.Excel
{
    /// <summary>
    /// Запись отчёта в первый лист книги-шаблона потоком, без загрузки всех строк в память.
    /// </summary>
    public static class ExcelWorkbookCreator
    {
        /// <summary>
        /// These are indexes into the cell formats of the template workbook, so they only work when
        /// the opened file has styles at these positions.
        /// </summary>
        private const uint BoldStyle = 1;
        private const uint DateStyle = 2;

        /// <summary>
        /// Заменяет первый лист книги: строки заголовка отчёта, пустая строка, заголовки колонок
        /// (жирным), затем строки данных. Колонки группировок пишутся текстом, значения - числами.
        /// </summary>
        public static void AddSheet1ToArchive(string file, SqlProviderExcelDataRowInfos rows, string title)
        {
            using (var document = SpreadsheetDocument.Open(file, true))
            {
                var workbookPart = document.WorkbookPart;
                var sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().First();
                // The old part stays linked to the sheet until the new part is fully written.
                var oldPart = workbookPart.GetPartById(sheet.Id);
                var newPart = workbookPart.AddNewPart<WorksheetPart>();
                using (var writer = OpenXmlWriter.Create(newPart))
                {
                    writer.WriteStartElement(new Worksheet());
                    writer.WriteStartElement(new SheetData());
                    // Row numbers start at 1. For a title "A\nB", the title goes in rows 1 and 2,
                    // row 3 is skipped as a blank row and gets no element, the captions go in row
                    // 4, and data starts at row 5. Blank title lines are dropped by
                    // RemoveEmptyEntries.
                    uint rowIndex = 0;
                    var titleLines = (title ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var line in titleLines)
                    {
                        WriteRow(writer, ++rowIndex, new object[] { line }, 0, 0);
                    }
                    rowIndex++;
                    // Passing the full caption count as textCount makes every caption a text cell.
                    WriteRow(writer, ++rowIndex, rows.Captions, rows.Captions.Length, BoldStyle);
                    // Enumerating rows reads the data reader forward, so this loop is the only
                    // pass over the data.
                    foreach (var values in rows)
                    {
                        WriteRow(writer, ++rowIndex, values, rows.GroupCount, 0);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                // The sheet is repointed before the old part is deleted, so the sheet entry always
                // refers to an existing part.
                sheet.Id = workbookPart.GetIdOfPart(newPart);
                workbookPart.DeletePart(oldPart);
                workbookPart.Workbook.Save();
            }
        }

        private static void WriteRow(OpenXmlWriter writer, uint rowIndex, IList<object> values, int textCount, uint style)
        {
            writer.WriteStartElement(new Row { RowIndex = rowIndex });
            for (var i = 0; i < values.Count; i++)
            {
                var value = values[i];
                // Null and DBNull values produce no cell at all. The next cell keeps its correct
                // column because every cell carries an explicit reference.
                if (value == null || value is DBNull)
                {
                    continue;
                }
                var cell = new Cell { CellReference = ColumnName(i) + rowIndex };
                if (style != 0)
                {
                    cell.StyleIndex = style;
                }
                // The date style replaces any style passed in, including bold.
                if (value is DateTime)
                {
                    cell.CellValue = new CellValue(((DateTime)value).ToOADate());
                    cell.StyleIndex = DateStyle;
                }
                else if (i >= textCount && IsNumber(value))
                {
                    cell.CellValue = new CellValue(Convert.ToDecimal(value));
                }
                else
                {
                    cell.DataType = CellValues.InlineString;
                    // Convert.ToString uses the current culture, so booleans become "True"/"False"
                    // and numbers in group columns take local formatting.
                    cell.InlineString = new InlineString(new Text(Convert.ToString(value)));
                }
                writer.WriteElement(cell);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only the numeric type codes count as numbers. Boolean, Char and String values fall
        /// through to text.
        /// </summary>
        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Буквы колонки по номеру от нуля: 0 - A, 26 - AA.
        /// </summary>
        private static string ColumnName(int index)
        {
            var name = "";
            // Bijective base-26 conversion. For index 27: n=28, (27)%26=1 gives 'B', n=27/26=1;
            // then (0)%26=0 gives 'A', n=0, so the result is "AB".
            for (index++; index > 0; index = (index - 1) / 26)
            {
                name = (char)('A' + (index - 1) % 26) + name;
            }
            return name;
        }
    }
}
