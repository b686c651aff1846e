/*
 * Exercises the Excel export and import round trip. A DataTable is written into a copy of the
 * embedded workbook template, then either read back with ExcelMngr.Import or opened with the
 * OpenXML SDK to check cell values and their order.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Exports.Excel;
using Exports.Excel.Data;
using Imports.Excel;
using Validate;
using Xunit;

namespace Dashboard.Tests.Libs
{
    public class ExcelTests
    {
        /// <summary>
        /// Copies the template resource to a new temp .xlsx named by a GUID and adds sheet 1, built
        /// from a reader over the rows with the given captions, group count and title. It then
        /// returns the file path; the reader is disposed before the path is returned.
        /// </summary>
        private static string Export(string title, DataTable rows, string[] captions, int groupCount)
        {
            var file = ResourceManager.CopyResourceToFile("Exports.Excel.BaseExcelWorkbook.xlsx",
                Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx"));
            using (var reader = rows.CreateDataReader())
            {
                ExcelWorkbookCreator.AddSheet1ToArchive(file, new SqlProviderExcelDataRowInfos(reader, captions, groupCount), title);
            }
            return file;
        }

        [Fact]
        public void ExportedPlansImportWithTheCellTypesTheKsPlansImportCasts()
        {
            var rows = new DataTable();
            rows.Columns.Add("good", typeof(string));
            rows.Columns.Add("region", typeof(int));
            rows.Columns.Add("month", typeof(DateTime));
            rows.Columns.Add("weight", typeof(decimal));
            rows.Columns.Add("sum", typeof(decimal));
            rows.Rows.Add("Сыр", 77, new DateTime(2026, 1, 26), 12.5m, 1000m);
            var file = Export("", rows, new[] { "Номенклатура", "Регион", "Месяц", "Вес, кг", "Сумма продаж, руб" }, 2);

            var table = ExcelMngr.Import(file);
            var row = table.Rows.Cast<DataRow>().Single();
            Assert.Equal("Сыр", (string)row["Номенклатура"]);
            // The integer region comes back as the string "77", and the decimal weight as a
            // double, which are the types these casts expect.
            Assert.Equal("77", (string)row["Регион"]);
            Assert.Equal(new DateTime(2026, 1, 26), (DateTime)row["Месяц"]);
            Assert.Equal(12.5, (double)row["Вес, кг"]);

            // Required columns are given in bracketed form. The check passes when all five are
            // present and fails when a required column is absent, such as the gross profit column
            // below.
            Assert.True(new SchemaTableValidator(new[] { "[Номенклатура]", "[Регион]", "[Месяц]", "[Вес, кг]", "[Сумма продаж, руб]" }, new Logging.Log()).Validate(table));
            Assert.False(new SchemaTableValidator(new[] { "[Валовая прибыль, руб]" }, new Logging.Log()).Validate(table));
        }

        [Fact]
        public void ExportPutsTitleLinesAboveTheCaptions()
        {
            var rows = new DataTable();
            rows.Columns.Add("group", typeof(string));
            rows.Rows.Add("Север");
            // A title containing a newline becomes two lines, each in its own cell above the
            // caption row, followed by the single data cell.
            var file = Export("Отчет от 01.02.2026\nФильтры :", rows, new[] { "Регион" }, 1);

            using (var document = SpreadsheetDocument.Open(file, false))
            {
                var sheet = document.WorkbookPart.WorksheetParts.Single().Worksheet;
                var texts = sheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Select(el => el.InnerText).ToArray();
                Assert.Equal(new[] { "Отчет от 01.02.2026", "Фильтры :", "Регион", "Север" }, texts);
            }
        }
    }
}
