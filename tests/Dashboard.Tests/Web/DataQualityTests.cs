/*
 * Checks the source reconciliation report, its daily chart and the incorrect-data log against rows
 * written straight into the tst_ and ent_ tables. Each test instance takes a random date far in
 * the future. AddCalculated fills that date with totals for indicator Sum from both sources,
 * overall and for two contacts, so the expected differences are known in advance. Controllers are
 * constructed directly and called without a user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models.Reports;
using Kendo.Mvc.UI;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Качество данных в MariaDB: сверка источников и её график (что пишет программа проверки в tst_CalculateData и
    /// tst_CalculateDataByContacts; источники 1 - "Отчет 1С", 6 - "OLAP") и журнал некорректных данных.
    /// Каждый прогон берёт свою дату.
    /// </summary>
    public class DataQualityTests
    {
        private const int Sum = 2; // Отгрузка факт, руб

        /// <summary>
        /// A day from 1 January 2060 to 18 March 2068 (an offset of 0–2999 days), chosen per test
        /// instance so that separate runs seldom share a date.
        /// </summary>
        private readonly DateTime date = new DateTime(2060, 1, 1).AddDays(new Random().Next(3000));

        /// <summary>
        /// Each statement runs on its own context, which is disposed right after.
        /// </summary>
        private static void Execute(string sql, params MySqlParameter[] parameters)
        {
            using (var db = DashboardDB.Create())
            {
                db.Database.ExecuteSqlCommand(sql, parameters);
            }
        }

        private int AddContact(string name)
        {
            using (var db = DashboardDB.Create())
            {
                // LAST_INSERT_ID() is cast to SIGNED and read as long, then narrowed to int as the
                // contact id.
                return (int)db.Database.SqlQuery<long>("INSERT INTO ent_Contacts (name) VALUES (@name); SELECT CAST(LAST_INSERT_ID() AS SIGNED)",
                    new MySqlParameter("@name", name)).Single();
            }
        }

        // Итоги источников за дату и по контрагентам, как их пишет программа проверки.
        private void AddCalculated(int first, int second)
        {
            // Overall, source 1 has 1500.50 and source 6 has 1400, a difference of 100.50. Per
            // contact, the first has 1000.50 against 900 (100.50) and the second 500 against 500
            // (0), so only the first differs.
            var period = new MySqlParameter("@period", date);
            Execute("INSERT INTO tst_CalculateData (checkDate, period, indicator_id, source_id, value) VALUES " +
                    "(NOW(), @period, 2, 1, 1500.50), (NOW(), @period, 2, 6, 1400)", period);
            Execute("INSERT INTO tst_CalculateDataByContacts (checkDate, period, indicator_id, contact_id, source_id, value) VALUES " +
                    "(NOW(), @period, 2, @first, 1, 1000.50), (NOW(), @period, 2, @first, 6, 900), " +
                    "(NOW(), @period, 2, @second, 1, 500), (NOW(), @period, 2, @second, 6, 500)",
                period, new MySqlParameter("@first", first), new MySqlParameter("@second", second));
        }

        // Показатель по источникам с отклонением 1С - OLAP, столбцы отчёта; по контрагентам - все или только
        // с отклонением.
        [Fact]
        public void TestDataReport_ShowsSourcesAndTheContactsThatDiffer()
        {
            var first = AddContact("Сверка А");
            var second = AddContact("Сверка Б");
            AddCalculated(first, second);
            var controller = new TestDataReportController();

            var indicator = ((IEnumerable<IndicatorInfo>)((JsonResult)controller.GetTestData(date)).Data).Single(el => el.id == Sum);
            // Values are keyed by column name without spaces, and the difference is 1500.50 − 1400
            // = 100.50.
            Assert.Equal(new Dictionary<string, decimal> { { "Отчет1С", 1500.50m }, { "OLAP", 1400m }, { "ОтклонениеOLAP", 100.50m } }, indicator.values);
            // The column captions keep their spaces and come in this order.
            Assert.Equal(new[] { "OLAP", "Отчет 1С", "Отклонение OLAP" }, (IEnumerable<string>)((JsonResult)controller.GetColumnNames(date)).Data);

            var all = (IEnumerable<DetailIndicatorInfo>)((JsonResult)controller.GetDetailReport(date, indicator.Indikator, false)).Data;
            Assert.Equal(new[] { "Сверка А", "Сверка Б" }, all.Select(el => el.contact));
            // With the only-differing flag set, the second contact, at 500 against 500, drops out.
            var differ = ((IEnumerable<DetailIndicatorInfo>)((JsonResult)controller.GetDetailReport(date, indicator.Indikator, true)).Data).Single();
            Assert.Equal("Сверка А", differ.contact);
            Assert.Equal(100.50m, differ.values["ОтклонениеOLAP"]);
        }

        // Точка дня: отклонение источника 1 от источника 6 по показателю.
        [Fact]
        public void TestDataChart_GetData_GivesTheDaysDifference()
        {
            // Only the daily figure is checked, so the two contacts sharing a name does not matter
            // here.
            AddCalculated(AddContact("График"), AddContact("График"));

            // The day's point sits in the first element's testDataChart array and is found by
            // periodType, which holds the date as yyyy-MM-dd.
            var points = JArray.Parse(new TestDataChartController().GetData(date.ToString("yyyy-MM-dd")))[0]["testDataChart"];

            var point = points.Single(el => (string)el["periodType"] == date.ToString("yyyy-MM-dd"));
            Assert.Equal(100.50m, (decimal)point["Отгрузка факт, руб"]);
        }

        // Показатель без строки 1С сверяется с нулем; строка показателя не из отчета сверки на графике пропускается.
        [Fact]
        public void IndicatorWithout1CRow_AndOtherIndicatorRow_LeaveTheDayShown()
        {
            // On this date, indicator 6 gets only a source 6 row of 70, and indicator 25 only a
            // source 1 row of 5.
            Execute("INSERT INTO tst_CalculateData (checkDate, period, indicator_id, source_id, value) VALUES " +
                    "(NOW(), @period, 6, 6, 70), (NOW(), @period, 25, 1, 5)", new MySqlParameter("@period", date));

            var indicator = ((IEnumerable<IndicatorInfo>)((JsonResult)new TestDataReportController().GetTestData(date)).Data).Single(el => el.id == 6);
            var points = JArray.Parse(new TestDataChartController().GetData(date.ToString("yyyy-MM-dd")))[0]["testDataChart"];

            // With no source 1 row, the report has no Отчет1С key and the difference is 0 − 70 =
            // −70.
            Assert.Equal(new Dictionary<string, decimal> { { "OLAP", 70m }, { "ОтклонениеOLAP", -70m } }, indicator.values);
            var point = (JObject)points.Single(el => (string)el["periodType"] == date.ToString("yyyy-MM-dd"));
            // The point holds only periodType and indicator 6's column; nothing is added for
            // indicator 25.
            Assert.Equal(new[] { "periodType", "Отгрузка факт, кг" }, point.Properties().Select(el => el.Name));
        }

        // Период включает весь последний день и начинается с начала первого.
        [Fact]
        public void AllCorrectData_ListsRowsDetectedWithinThePeriodDays()
        {
            Execute("INSERT INTO ent_CorrectDataType (Name, System) VALUES ('Проверка', 'OLAP')");
            // Four detection times: one second before the start date, exactly the start, 23:00 on
            // the end date, and midnight after the end date. Only the middle two fall inside
            // [date, date + 2 days).
            foreach (var detected in new[] { date.AddSeconds(-1), date, date.AddDays(1).AddHours(23), date.AddDays(2) })
            {
                // MAX(id) picks the type row inserted just above, and the comment stores the time
                // in sortable form.
                Execute("INSERT INTO ent_CorrectData (DetectionDate, type_id, Comment) SELECT @date, MAX(id), @comment FROM ent_CorrectDataType",
                    new MySqlParameter("@date", detected), new MySqlParameter("@comment", detected.ToString("s")));
            }

            var result = (DataSourceResult)((JsonResult)new CorrectDataController().AllCorrectData(1, date, date.AddDays(1), new DataSourceRequest())).Data;

            var rows = result.Data.Cast<CorrectDataGrid>().ToArray();
            // The dates are sorted before comparing, so the grid's own row order does not matter.
            Assert.Equal(new[] { date, date.AddDays(1).AddHours(23) }, rows.Select(el => el.DetectedDate).OrderBy(el => el));
            Assert.All(rows, el => Assert.Equal("Проверка", el.TypeName));
        }
    }
}
