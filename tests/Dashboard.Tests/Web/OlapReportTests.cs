/*
 * Seeds a brand, two goods, two contacts, five deliveries, two by-periods indicators and an
 * administrator user, each named with a random suffix, then calls the OLAP report controllers and
 * checks the sums they return. Report requests filter by the seeded brand, so the grouped results
 * contain only these goods. Act runs an action as the seeded user unless another user name is
 * given. The tests that add an MdxFilter for "m" + mark also run as that user. Subgroups parses
 * the JSON content, and Level turns one grouping level into caption=value strings for one
 * aggregate column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers;
using Dashboard.Models.Kendo;
using Kendo.Mvc.UI;
using Newtonsoft.Json.Linq;
using OLAP.Mdx.Common;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Отчеты OLAP (показатели продаж, по периодам, анализ по периодам) и их настройки: действия контроллеров над
    /// отгрузками в MariaDB через заменитель куба. Отгрузки 2019 года двух контрагентов и двух товаров с меткой;
    /// запросы отчетов сужены фильтром по их бренду.
    /// </summary>
    [Collection("System.Web")]
    public class OlapReportTests
    {
        /// <summary>
        /// Eight hex characters from a new Guid, added to every seeded name and used as the user
        /// name, so repeated runs and parallel instances do not mix their rows.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Ids returned by Insert for the seeded rows. The tests use them as filter values and to
        /// find rows in the results.
        /// </summary>
        private readonly int sausage, cheese, north, south, simple, growth;

        // Север: 10.09 колбаса 1000 и сыр 500, 12.10 сыр 700, 16.11 колбаса 1200; Юг: 20.09 колбаса 2000, 15.10 колбаса 1500
        // и сыр 300. Вес - сотая суммы. Администратор отчетов (роль в AspNetUserRoles) видит все данные.
        public OlapReportTests()
        {
            // The brand's name is what Filters matches, and both goods point to it through
            // brend_id.
            var brand = Insert("INSERT INTO ent_Brends (guid, name, hst_datetime) VALUES (UUID(), @p0, NOW())", "Бренд " + mark);
            sausage = Insert("INSERT INTO ent_Goods (name, hst_datetime, isGroup, Price, brend_id) VALUES (@p0, NOW(), 0, 0, @p1)", "Колбаса " + mark, brand);
            cheese = Insert("INSERT INTO ent_Goods (name, hst_datetime, isGroup, Price, brend_id) VALUES (@p0, NOW(), 0, 0, @p1)", "Сыр " + mark, brand);
            north = Insert("INSERT INTO ent_Contacts (name) VALUES (@p0)", "Север " + mark);
            south = Insert("INSERT INTO ent_Contacts (name) VALUES (@p0)", "Юг " + mark);
            Delivery(north, new DateTime(2019, 9, 10), sausage, 1000, cheese, 500);
            Delivery(north, new DateTime(2019, 10, 12), cheese, 700);
            Delivery(north, new DateTime(2019, 11, 16), sausage, 1200);
            Delivery(south, new DateTime(2019, 9, 20), sausage, 2000);
            Delivery(south, new DateTime(2019, 10, 15), sausage, 1500, cheese, 300);
            // The two indicators differ only in aggregateType; both read SumPrice. ReportByPeriods
            // expects 'simple' to give monthly sums and 'growth' to give the change from the month
            // before.
            simple = Insert("INSERT INTO rpt_ByPeriods_Indicators (name, aggregateType, measureName, isTestReport, kategory_id) VALUES (@p0, 'simple', 'SumPrice', 0, 1)", "Отгрузка " + mark);
            growth = Insert("INSERT INTO rpt_ByPeriods_Indicators (name, aggregateType, measureName, isTestReport, kategory_id) VALUES (@p0, 'growth', 'SumPrice', 0, 1)", "Прирост " + mark);
            // Id and UserName are both set to mark, the name Act uses by default.
            Insert("INSERT INTO AspNetUsers (Id, EmailConfirmed, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount, UserName) VALUES (@p0, 0, 0, 0, 0, 0, @p0)", mark);
            // The role is linked by selecting the Id of the role named Administrator.
            Insert("INSERT INTO AspNetUserRoles (UserId, RoleId) SELECT @p0, Id FROM AspNetRoles WHERE Name = 'Administrator'", mark);
        }

        // Документ отгрузки: пары товар - сумма.
        private void Delivery(int contact, DateTime date, params int[] goodsAndSums)
        {
            // Odd positions hold the sums: for (sausage, 1000, cheese, 500) the header sum is
            // 1500.
            var sum = goodsAndSums.Where((v, i) => i % 2 == 1).Sum();
            // The three dates are all set to the same day, and grossWeight is the sum divided by
            // 100. The key carries the mark like the other names.
            var delivery = Insert("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `key`, `date`, sumAll, grossWeight) VALUES (@p0, @p0, @p1, @p2, @p0, @p3, @p3 / 100)",
                date, contact, "Д" + mark, sum);
            // Each pair becomes one detail row, with the good's sum written to all three sum
            // columns and weight set to a hundredth of it.
            for (var i = 0; i < goodsAndSums.Length; i += 2)
            {
                Insert("INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight) VALUES (@p0, @p1, @p2, @p2, @p2, @p2 / 100)",
                    goodsAndSums[i], delivery, goodsAndSums[i + 1]);
            }
        }

        // Действие в запросе пользователя user (по умолчанию - администратора отчетов) с параметрами query.
        private ActionResult Act<T>(T controller, Func<T, ActionResult> action, string query = "", string user = null) where T : Controller
        {
            // A null user falls back to mark, the seeded administrator. Other names such as "m" +
            // mark are still passed with the Administrator role.
            return WebActions.Act(controller, WebActions.User(user ?? mark, "Administrator"), action, query);
        }

        // Запрос уровня группировки group отчета за сентябрь - ноябрь 2019 по месяцам, строки выше - path.
        private SubGroupParameter Parameter(string group, params KendoGroupFilter[] path)
        {
            // Sets groupIds to null when path is empty, which requests the top grouping level;
            // each Row in path fixes one upper level to drill into.
            return new SubGroupParameter
            {
                beginDate = "2019-09-01", endDate = "2019-11-30", period = PeriodType.Month, measures = new[] { "SumPrice" },
                selectGroup = new KendoGroup { field = group }, groupIds = path.Length == 0 ? null : path, jsonFilters = Filters
            };
        }

        private string Filters
        {
            // JSON that keeps only goods of this instance's brand in every report request.
            // ExcelDocuments also reads it back as a caption.
            get { return "{\"Good_brend\":[{\"name\":\"Бренд " + mark + "\"}]}"; }
        }

        private KendoGroupFilter Row(string field, string name)
        {
            // Appends the mark so the value equals the seeded name, e.g. "Север" becomes "Север "
            // + mark.
            return new KendoGroupFilter { field = field, value = name + " " + mark };
        }

        private static JArray Subgroups(ActionResult result)
        {
            // Casts to ContentResult, so any other result type makes the test fail with an
            // InvalidCastException.
            return JArray.Parse(((ContentResult)result).Content);
        }

        // Строки уровня группировки: "подпись=значение столбца column".
        private string[] Level(JArray rows, string column)
        {
            // Skips rows without "aggregates", drops the mark from captions and reads the column's
            // "sum". For example, the row "Север …" with SumPrice sum 3400 becomes "Север=3400",
            // while "All" has no mark and stays as it is.
            return rows.Where(r => r["aggregates"] != null).Select(r => ((string)r["value"]).Replace(" " + mark, "") + "=" + (decimal)r["aggregates"][column]["sum"]).ToArray();
        }

        // Показатели продаж (W9): контрагенты со строкой All, раскрытие контрагента по товарам, отгрузки товара; фильтр
        // прав пользователя (товар) сужает данные; группировки отчета - из rpt_ReportSetting; пустая дата - success false.
        [Fact]
        public void SalesIndicators_DrillDownByContactAndGoodListsDeliveries()
        {
            var report = new SalesIndicatorReportOLAPController();

            // North is 1000+500+700+1200=3400, South is 2000+1500+300=3800, and All is their sum,
            // 7200.
            Assert.Equal(new[] { "Север=3400", "Юг=3800", "All=7200" }, Level(Subgroups(Act(report, c => c.GetSubGroups(Parameter("Contact_name")))), "SumPrice"));
            var north = Row("Contact_name", "Север");
            // North's sausage is 1000+1200=2200 and its cheese is 500+700=1200.
            Assert.Equal(new[] { "Колбаса=2200", "Сыр=1200" }, Level(Subgroups(Act(report, c => c.GetSubGroups(Parameter("Good_name", north)))), "SumPrice"));
            var deliveries = Subgroups(Act(report, c => c.GetSubGroups(Parameter("Delivery_name", north, Row("Good_name", "Колбаса")))));
            // At the deliveries level the rows carry flat columns instead of aggregates. The
            // expectation takes the second space-separated word of Delivery_name as the date.
            Assert.Equal(new[] { "2019-09-10=1000", "2019-11-16=1200" }, deliveries.Select(r => ((string)r["Delivery_name"]).Split(' ')[1] + "=" + (decimal)r["SumPrice"]));

            using (var db = DashboardDB.Create())
            {
                // Restricts "m" + mark to the sausage. The expected totals below drop both cheese
                // sums, 500+700 from North and 300 from South.
                db.mdxFilters.Add(new MdxFilter { userName = "m" + mark, hierarchyId = 6, hierarchyValueId = sausage });
                db.SaveChanges();
            }
            // North 3400-1200=2200, South 3800-300=3500, All 5700.
            Assert.Equal(new[] { "Север=2200", "Юг=3500", "All=5700" }, Level(Subgroups(Act(report, c => c.GetSubGroups(Parameter("Contact_name")), user: "m" + mark)), "SumPrice"));

            Assert.True(((ReportSettings[])((JsonResult)report.GetReportSettings()).Data).Single(s => s.field == "Good_brend").groupingField);
            var noDate = Parameter("Contact_name");
            noDate.beginDate = "";
            // With beginDate empty, the action answers a plain {"success":false} instead of rows.
            Assert.Equal("{\"success\":false}", ((ContentResult)Act(report, c => c.GetSubGroups(noDate))).Content);
        }

        // Продажи по номенклатуре и отгрузки товара и контрагента страницами (W10); справочник номенклатуры пишется в ответ
        // с маркером UTF-8, и его длина входит в записанную.
        [Fact]
        public void Nomenclature_SumsGoods_DeliveriesOfGoodAndContact()
        {
            var report = new SalesIndicatorReportOLAPController();
            DateTime begin = new DateTime(2019, 9, 1), end = new DateTime(2019, 11, 30);

            var goods = (SalesIndicatorsNomenclatureView[])((JsonResult)report.GetSalesIndicatorsNomenclature(begin, end)).Data;
            // The sausage total over all deliveries is 1000+1200+2000+1500=5700.
            Assert.Equal(5700m, goods.Single(g => g.good_id == sausage).Sum);
            // Cheese appears in three deliveries: North on 10.09 and 12.10, and South on 15.10.
            Assert.Equal(3, goods.Single(g => g.good_id == cheese).DeliveryCount);
            var page = (DataSourceResult)((JsonResult)report.GetSalesIndicatorNomenclatureDeliveries(begin, end, cheese, new DataSourceRequest { Page = 1, PageSize = 2 })).Data;
            Assert.Equal(3, page.Total);
            // The first page of size 2 holds 300 and 700 in this order, while Total still counts
            // all three deliveries.
            Assert.Equal(new[] { 300m, 700m }, page.Data.Cast<SalesIndicatorsView>().Select(d => d.Sum));
            var contact = (IEnumerable<SalesIndicatorsView>)((JsonResult)report.GetSalesIndicatorsContactDeliveries(begin, end, south)).Data;
            // South's deliveries are the 15.10 delivery worth 1500+300=1800 and the 20.09 delivery
            // worth 2000.
            Assert.Equal(new[] { 1800m, 2000m }, contact.Select(d => d.Sum));

            var stream = new MemoryStream();
            // The return value is compared with the stream length, the number of bytes actually
            // written.
            Assert.Equal(new DataProvider().StoredToStream(stream, "[rpt_GetNomenclature]", true), stream.Length);
            Assert.Contains("\"name\": \"Сыр " + mark + "\"", Encoding.UTF8.GetString(stream.ToArray()));
        }

        // Отчет по периодам (W12): показатель по месяцам, итог диапазона (сумма), строка All и диапазон дат; прирост к
        // прошлому месяцу с итогом - средним прироста; неизвестный показатель - пустой ответ.
        [Fact]
        public void ReportByPeriods_GivesMonthsOfIndicatorAndOfItsGrowth()
        {
            var report = new ReportByPeriodsOLAPController();
            var parameter = Parameter("Contact_name");
            parameter.indicator = simple;

            var rows = Subgroups(Act(report, c => c.GetSubGroups(parameter)));
            // October has only North's cheese 700 and South's 1500+300=1800.
            Assert.Equal(new[] { "Север=700", "Юг=1800", "All=2500" }, Level(rows, "Октябрь 2019"));
            // The "All" column sums the three months, which gives the same totals as
            // SalesIndicators.
            Assert.Equal(new[] { "Север=3400", "Юг=3800", "All=7200" }, Level(rows, "All"));
            // The last row, All, carries the requested range; the expected endDate is formatted
            // with the current culture's short date, as the action is expected to do.
            Assert.Equal(new DateTime(2019, 11, 30).ToShortDateString(), (string)rows.Last()["dateRange"]["endDate"]);

            parameter.indicator = growth;
            rows = Subgroups(Act(report, c => c.GetSubGroups(parameter)));
            // October minus September: North 700-1500=-800, South 1800-2000=-200, All
            // 2500-3500=-1000.
            Assert.Equal(new[] { "Север=-800", "Юг=-200", "All=-1000" }, Level(rows, "Октябрь 2019"));
            // North's growths are 1500 (September against an empty August), -800 and 500, which
            // average 400. South's are 2000, -200 and -1800, which average 0. The All row expects
            // 400, the sum of these two.
            Assert.Equal(new[] { "Север=400", "Юг=0", "All=400" }, Level(rows, "All"));

            parameter.indicator = -1;
            // An indicator id that matches no seeded indicator yields a null result instead of a
            // content response.
            Assert.Null(Act(report, c => c.GetSubGroups(parameter)));
        }

        // Анализ по периодам (W14): факт месяца и прошлого месяца по контрагентам, столбцы - имена периодов (GetPeriodFactName);
        // без группировки (GetResult) - итоги, суженные фильтром прав пользователя (товар).
        [Fact]
        public void AnalizeByPeriods_GivesFactsOfMonthAndMonthBefore()
        {
            var report = new AnalizeByPeriodsOLAPController();
            var parameter = new AnalizeGroupParameter
            {
                DateValue = new DateTime(2019, 11, 16), Period = PeriodType.Month, Indicator = simple, selectGroup = new KendoGroup { field = "Contact_name" }, jsonFilters = Filters
            };

            var rows = Subgroups(Act(report, c => c.GetSubGroups(parameter)));
            // The column names are taken from the controller rather than hard-coded, so the test
            // does not depend on their wording.
            var fact = (string)WebActions.Answer(report.GetPeriodFactName("2019-11-16", 3))["name"];
            var before = (string)WebActions.Answer(report.GetPeriodFactName("2019-10-16", 3))["name"];
            // In November only North has a delivery (1200); South shows 0 instead of being left
            // out.
            Assert.Equal(new[] { "Север=1200", "Юг=0", "All=1200" }, Level(rows, fact));
            Assert.Equal(new[] { "Север=700", "Юг=1800", "All=2500" }, Level(rows, before));

            // По дням: прошлый период прошлого года - день перед той же датой год назад (15.10.2019).
            parameter.DateValue = new DateTime(2020, 10, 16);
            parameter.Period = PeriodType.Day;
            // Only South delivered on 15.10.2019, so that day's column holds 1800 and North is
            // absent from the rows.
            rows = Subgroups(Act(report, c => c.GetSubGroups(parameter)));
            Assert.Equal(new[] { "Юг=1800", "All=1800" }, Level(rows, new DateTime(2019, 10, 15).ToShortDateString()));

            using (var db = DashboardDB.Create())
            {
                db.mdxFilters.Add(new MdxFilter { userName = "m" + mark, hierarchyId = 6, hierarchyValueId = sausage });
                db.SaveChanges();
            }
            // GetResult takes a date string and an indicator id and returns only the All row. With
            // the sausage filter, November is North's 1200 and October is South's 1500.
            var totals = Subgroups(Act(report, c => c.GetResult("2019-11-16", 3, simple), user: "m" + mark));
            Assert.Equal(new[] { "All=1200" }, Level(totals, fact));
            Assert.Equal(new[] { "All=1500" }, Level(totals, before));
        }

        // Границы периодов: производственный месяц - 28 дней подряд, первый в 2026 году начинается 26.01 (SharedReport/GetPeriods
        // и месяцы года для выбора в анализе по периодам); для календарных месяцев года выбора нет.
        [Fact]
        public void Periods_AreWholeProductionMonths()
        {
            // Production months are 28 days long, starting 26.01.2026. Month 8 starts 10.08 and
            // month 12 runs 30.11–27.12, so the range 01.09–30.11 widens to whole months
            // 10.08–27.12.
            var range = JObject.Parse(new SharedReportController().GetPeriods(PeriodType.ProductionMonth, new DateTime(2026, 9, 1), new DateTime(2026, 11, 30)));
            Assert.Equal(new DateTime(2026, 8, 10).ToShortDateString(), (string)range["beginDate"]);
            Assert.Equal(new DateTime(2026, 12, 27).ToShortDateString(), (string)range["endDate"]);

            var months = WebActions.Answer(new AnalizeByPeriodsOLAPController().GetPeriodValues((int)PeriodType.ProductionMonth, 2026))["data"];
            // Thirteen months of 28 days cover 364 days. The thirteenth starts 28.12.2026, and its
            // name lists weeks 49 to 52.
            Assert.Equal(13, months.Count());
            Assert.Equal("26.01.2026", (string)months[0]["Date"]);
            Assert.Equal("13 (49 - 52)", (string)months[12]["Name"]);
            // For calendar months the answer has success false instead of a list of months.
            Assert.False((bool)WebActions.Answer(new AnalizeByPeriodsOLAPController().GetPeriodValues((int)PeriodType.Month, 2026))["success"]);
        }

        // Выгрузка в Excel (W11, W13): без данных и с данными без группировок - сообщения об ошибке.
        [Fact]
        public void ExportExcel_AnswersItsErrorOnMissingData()
        {
            // A null parameter gives the first message. A parameter whose selectGroup field is
            // null gives the second.
            Assert.Equal("Ошибочные исходные данные для выгрузки в Excel. Обратитесь к администратору.",
                (string)WebActions.Answer(new SalesIndicatorReportOLAPController().ExportExcel(null))["error"]);
            Assert.Equal("Не удалось произвести выгрузку в Excel. Попробуйте уменьшить количество данных.",
                (string)WebActions.Answer(Act(new ReportByPeriodsOLAPController(), c => c.ExportExcel(Parameter(null))))["error"]);
        }

        // Мои выгрузки Excel (W15): только строки пользователя, фильтры - подписями группировок (и отгрузки).
        [Fact]
        public void ExcelDocuments_ListOnlyTheUsersOwnWithFilterCaptions()
        {
            using (var db = DashboardDB.Create())
            {
                // The brand filter is expected back as the caption "Бренд: Бренд …; ", and the
                // delivery filter with id 7 as "Отгрузка: 7; ".
                db.ExcelSaveHistories.Add(new ExcelSaveHistory { user_Name = mark, fileName = "мой.xlsx", hst_datetime = DateTime.Now, filters = Filters });
                db.ExcelSaveHistories.Add(new ExcelSaveHistory { user_Name = mark, fileName = "отгрузка.xlsx", hst_datetime = DateTime.Now, filters = "{\"Delivery_name\":[{\"id\":\"7\"}]}" });
                // The row of another user must not appear in the list.
                db.ExcelSaveHistories.Add(new ExcelSaveHistory { user_Name = "other" + mark, fileName = "чужой.xlsx", hst_datetime = DateTime.Now });
                db.SaveChanges();
            }

            var list = (DataSourceResult)((JsonResult)Act(new ExcelDocumentsController(), c => c.AllExcelDocuments(1, new DataSourceRequest { Page = 1, PageSize = 10 }))).Data;

            Assert.Equal(new[] { "мой.xlsx Бренд: Бренд " + mark + "; ", "отгрузка.xlsx Отгрузка: 7; " },
                list.Data.Cast<ExcelSaveHistoryGrid>().Select(d => d.fileName + " " + d.filters));
        }

        // Настройки (W20): свои - на странице отчета пользователя, ссылка (guid) - на странице и в GetUserSettings тому, кто ее открыл.
        [Fact]
        public void SettingsLink_IsReadBackByGuid()
        {
            // The doubled braces in the format string produce {"reportDate":"…"}. Trimming the
            // braces leaves the inner pair, which is checked with Contains inside
            // ViewBag.UserSettings.
            const string settings = "{{\"reportDate\":\"{0}\"}}";
            // The user's own settings are saved first, and then a link holding different settings
            // is created, whose guid is read from the answer.
            Act(new UserSettingController(), c => c.SaveUserSettings(UserSettingGroup.SalesIndicatorsReport, string.Format(settings, "свои")));
            var link = (string)WebActions.Answer(Act(new UserSettingController(), c => c.CreateUserSettingsLink(UserSettingGroup.SalesIndicatorsReport, string.Format(settings, "ссылка"))))["guid"];

            var own = (ViewResult)Act(new SalesIndicatorReportOLAPController(), c => c.Index());
            Assert.Contains(string.Format(settings, "свои").Trim('{', '}'), (string)own.ViewBag.UserSettings);
            // Another user opening the page with guid in the query gets the link's settings, not
            // the saved ones.
            var shared = (ViewResult)Act(new SalesIndicatorReportOLAPController(), c => c.Index(), "guid=" + link, "other" + mark);
            Assert.Contains(string.Format(settings, "ссылка").Trim('{', '}'), (string)shared.ViewBag.UserSettings);
            // GetUserSettings with the same guid returns the settings as a parsed object, so
            // reportDate is read directly.
            var read = WebActions.Answer(Act(new UserSettingController(), c => c.GetUserSettings(UserSettingGroup.SalesIndicatorsReport, "reportDate", Guid.Parse(link)), user: "other" + mark));
            Assert.Equal("ссылка", (string)read["settings"]["reportDate"]);
        }
    }
}
