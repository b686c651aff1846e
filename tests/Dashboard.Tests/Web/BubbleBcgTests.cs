/*
 * Drives BubbleController and BCGController actions over deliveries that each test writes for
 * itself, then checks sums, growth figures, period lists and a saved-report round trip. The
 * constructor adds two regions with one contact each and two brands with one good each, all named
 * with a per-instance mark, then records seven deliveries through Delivery. Tests pick out their
 * own rows among shared data by that mark suffix. Brands wraps the BCG brand query for the two
 * brand tests. Controller calls go through WebActions.Act with a principal, mostly the
 * administrator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OLAP.Mdx.Common;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Пузырьковая диаграмма (Bubble) и отчеты BCG через контроллеры и заменитель куба, на отгрузках двух регионов
    /// и двух брендов за март 2031 года, февраль 2031 и март 2030 (у каждого теста свои, с уникальной меткой).
    /// </summary>
    [Collection("System.Web")]
    public class BubbleBcgTests
    {
        /// <summary>
        /// Eight hex characters of a new GUID, appended to every name this instance creates, so
        /// assertions can select their own rows with EndsWith(mark) from whatever else the same
        /// database holds.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly IPrincipal admin = User("admin", "Administrator");
        /// <summary>
        /// Database ids of the two contacts (one per region) and the two goods (one per brand),
        /// filled by the constructor and passed to every Delivery call.
        /// </summary>
        private readonly int north, south, alpha, beta;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test runs against its own freshly
        /// inserted regions, brands, contacts, goods and deliveries.
        /// </summary>
        public BubbleBcgTests()
        {
            using (var db = DashboardDB.Create())
            {
                var regions = new[] { "Север", "Юг" }.Select(n => db.Regions.Add(new Region { guid = Guid.NewGuid(), name = n + mark, hst_datetime = DateTime.Now })).ToArray();
                var brands = new[] { "Альфа", "Бета" }.Select(n => db.Brands.Add(new Brand { guid = Guid.NewGuid(), name = n + mark, hst_datetime = DateTime.Now })).ToArray();
                // The contacts and goods below refer to the region and brand ids, so this save
                // must come first to assign them.
                db.SaveChanges();
                // Each contact takes its region's name, and its fullName "Магазин " + name is the
                // label the bubble tests look up later.
                var contacts = regions.Select(r => db.Contacts.Add(new Contact { name = r.name, fullName = "Магазин " + r.name, region_id = r.id })).ToArray();
                var goods = brands.Select(b => db.Goods.Add(new Good { name = b.name, brend_id = b.id, hst_datetime = DateTime.Now })).ToArray();
                db.SaveChanges();
                // The ids are read only after the second save has assigned them.
                north = contacts[0].id;
                south = contacts[1].id;
                alpha = goods[0].id_good;
                beta = goods[1].id_good;
            }
            // Север: Альфа 300, Бета 100 в марте 2031; Юг: Альфа 200; год назад и месяцем раньше - меньше.
            Delivery(north, new DateTime(2031, 3, 10), alpha, 300, 30);
            Delivery(north, new DateTime(2031, 3, 12), beta, 100, 10);
            Delivery(south, new DateTime(2031, 3, 20), alpha, 200, 25);
            // March 2030 rows are the year-ago baseline: 160 for north and Альфа, and 40 for south
            // and Бета on 31 March, the last day of the month.
            Delivery(north, new DateTime(2030, 3, 10), alpha, 160, 16);
            Delivery(south, new DateTime(2030, 3, 31), beta, 40, 4);
            // February 2031 rows are the previous-month baseline: 250 for south and Альфа on the
            // last day of February, 80 for north and Бета on the first.
            Delivery(south, new DateTime(2031, 2, 28), alpha, 250, 20);
            Delivery(north, new DateTime(2031, 2, 1), beta, 80, 8);
        }

        /// <summary>
        /// Writes one delivery header and one detail line in a single command; LAST_INSERT_ID() in
        /// the second statement links the detail to the header inserted just before it on the same
        /// connection. The amount goes into all three sum columns, and the header's open, close and
        /// delivery dates all equal the given date.
        /// </summary>
        private static void Delivery(int contact, DateTime date, int good, decimal sum, decimal weight)
        {
            using (var db = DashboardDB.Create())
            {
                db.Database.ExecuteSqlCommand("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `date`) VALUES (@date, @date, @contact, @date);"
                    + " INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight) VALUES (@good, LAST_INSERT_ID(), @sum, @sum, @sum, @weight)",
                    new MySqlParameter("date", date), new MySqlParameter("contact", contact), new MySqlParameter("good", good),
                    new MySqlParameter("sum", sum), new MySqlParameter("weight", weight));
            }
        }

        /// <summary>
        /// Runs the BCG brand query for March 2031 with the given comparison kind ("year" or
        /// "period" here) and an optional saved report id, keeps only this instance's brands and
        /// sorts them by name, so Альфа always comes before Бета in the assertions.
        /// </summary>
        private InitialDatasWeb[] Brands(string difPeriodType, int? reportId = null)
        {
            var answer = (JsonResult)Act(new BCGController(), admin,
                c => c.GetBrandsWithIndicatorValue("2031-03-01", "2031-03-31", difPeriodType, PeriodType.Month, 2, reportId, null, 1));
            return ((IEnumerable<InitialDatasWeb>)answer.Data).Where(el => el.Brand.EndsWith(mark)).OrderBy(el => el.Brand).ToArray();
        }

        // Роль, кроме администратора, видит показатели своей роли (RoleIndicator, базовые строки db/).
        [Fact]
        public void Manager_SeesTheIndicatorsOfItsRoleOnBcg()
        {
            Insert("INSERT INTO AspNetUsers (Id, EmailConfirmed, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount, UserName) VALUES (@p0, 0, 0, 0, 0, 0, @p0);"
                + " INSERT INTO AspNetUserRoles (UserId, RoleId) SELECT @p0, Id FROM AspNetRoles WHERE Name = 'manager'", "m" + mark);
            // The identity carries a NameIdentifier claim equal to the inserted user's Id, and the
            // principal is in the manager role, matching the AspNetUserRoles row just written.
            var identity = new GenericIdentity("m" + mark);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, "m" + mark));
            var manager = new GenericPrincipal(identity, new[] { "manager" });

            var bcg = (ViewResult)Act(new BCGController(), manager, c => c.BCGInitialDataView(null, null, null));
            // Exactly these two indicator names, in this order, are expected for the manager role.
            Assert.Equal(new[] { "Отгрузка факт, кг", "Отгрузка факт, руб" }, ((IEnumerable<IndicatorsByPeriodRpt>)bcg.ViewBag.indicators).Select(el => el.name));
        }

        [Fact]
        public void GetBubbleRegions_GivesEachContactsSumGrowthOnLastYearAndWeight_GetPeriodsTheWholeMonths()
        {
            // Requests 5–20 March 2031 by month with a year-ago comparison: X is the sum, Y the
            // sum's growth in percent and Z the weight, with each point labelled by contact.
            var parameters = new MdxToBubbleReports.BubbleParameter
            {
                PeriodTypeType = PeriodType.Month, StartTime = "2031-03-05", EndTime = "2031-03-20", IsLastYear = true, WithCompare = true,
                X = "SumPrice", Y = "SumPrice", Z = "Weight", Label = "Contact"
            };
            var answer = (ContentResult)Act(new BubbleController(), admin, c => c.GetBubbleRegions(parameters));
            // Points are keyed by label; ToDictionary would throw if two points of this instance
            // shared a label.
            var points = JArray.Parse(answer.Content).Where(p => ((string)p["label"]).EndsWith(mark)).ToDictionary(p => (string)p["label"]);

            // Север: 400 против 160 год назад (+150 %), 40 кг; Юг: 200 против 40 (+400 %), 25 кг.
            Assert.Equal(new[] { 400m, 150m, 40m }, new[] { "xValue", "yValue", "zValue" }.Select(v => (decimal)points["Магазин Север" + mark][v]));
            // The south's year-ago 40 was delivered on 31 March 2030, outside 5–20 March, yet it
            // is counted, so the whole month is used: (200 − 40) / 40 × 100 = 400. North: (400 −
            // 160) / 160 × 100 = 150.
            Assert.Equal(new[] { 200m, 400m, 25m }, new[] { "xValue", "yValue", "zValue" }.Select(v => (decimal)points["Магазин Юг" + mark][v]));

            // For 5–20 March, GetPeriods returns two entries, with values 0 and 1, each widened to
            // the whole month 01.03.2031–31.03.2031.
            var periods = JArray.Parse(new BubbleController().GetPeriods(PeriodType.Month, new DateTime(2031, 3, 5), new DateTime(2031, 3, 20)));
            Assert.Equal(new[] { "0|01.03.2031|31.03.2031", "1|01.03.2031|31.03.2031" }, periods.Select(p => p["value"] + "|" + p["begin"] + "|" + p["end"]));
        }

        // Прошлый период - столько же целых периодов перед началом: март против февраля (Север: 400 против 80, +400 %,
        // январская отгрузка не в счет), 20.03-08.04 по дням против 28.02-19.03 (Юг: 200 против 250, -20 %).
        [Fact]
        public void GetBubbleRegions_ComparesWithAsManyPeriodsBefore()
        {
            // An extra January delivery of 1000 for the north; the month comparison looks back
            // only one month, so this row must not count.
            Delivery(north, new DateTime(2031, 1, 15), alpha, 1000, 100);
            // IsLastYear is left unset here, unlike the previous test. The lambda returns the
            // yValue of the single point labelled with the contact's full name plus the mark;
            // Single throws if there is none or more than one.
            Func<PeriodType, string, string, string, decimal> growth = (periodType, start, end, contact) =>
            {
                var parameters = new MdxToBubbleReports.BubbleParameter
                {
                    PeriodTypeType = periodType, StartTime = start, EndTime = end, WithCompare = true,
                    X = "SumPrice", Y = "SumPrice", Z = "Weight", Label = "Contact"
                };
                var answer = (ContentResult)Act(new BubbleController(), admin, c => c.GetBubbleRegions(parameters));
                return (decimal)JArray.Parse(answer.Content).Single(p => (string)p["label"] == contact + mark)["yValue"];
            };
            Assert.Equal(400m, growth(PeriodType.Month, "2031-03-01", "2031-03-31", "Магазин Север"));
            // 20 March – 8 April is 20 days, so the baseline is the 20 days 28 February – 19 March
            // 2031: (200 − 250) / 250 × 100 = −20.
            Assert.Equal(-20m, growth(PeriodType.Days, "2031-03-20", "2031-04-08", "Магазин Юг"));
        }

        [Fact]
        public void GetBrandsWithIndicatorValue_GivesEachBrandsSumAndGrowthOnThePreviousYearOrMonth()
        {
            // Альфа: 500 против 160 год назад и 250 в феврале; Бета: 100 против 40 и 80.
            var year = Brands("year");
            Assert.Equal(new[] { "Альфа" + mark, "Бета" + mark }, year.Select(el => el.Brand));
            // GrowthTempo is a fraction, not a percent: Альфа (500 − 160) / 160 = 2.125, Бета (100
            // − 40) / 40 = 1.5.
            Assert.Equal(new decimal?[] { 500, 2.125m, 100, 1.5m }, year.SelectMany(el => new[] { el.IndicatorValue, el.GrowthTempo }));
            // Against February: Альфа (500 − 250) / 250 = 1, Бета (100 − 80) / 80 = 0.25.
            Assert.Equal(new decimal?[] { 500, 1, 100, 0.25m }, Brands("period").SelectMany(el => new[] { el.IndicatorValue, el.GrowthTempo }));
        }

        [Fact]
        public void SavedReport_ReadsBackItsValuesAfterUpdate_DeletedOneAnswersNotFound()
        {
            // The report is created from the live brand rows, each given a market volume of 1000
            // before serialisation.
            var details = JsonConvert.SerializeObject(Brands("year").Select(el => { el.MarketVolume = 1000; return el; }));
            // The threshold uses a comma as decimal separator, and starsComment carries the mark
            // so the saved row can be found below.
            var created = Answer(Act(new BCGController(), admin, c => c.Create(new BCGReportInfo
            {
                beginDate = "2031-03-01", endDate = "2031-03-31", indicatorId = "2", growthForMatrixThreshold = "0,5",
                initialDataDetails = details, starsComment = mark, classificationId = 1
            })));
            Assert.True((bool)created["success"]);
            int id;
            using (var db = DashboardDB.Create())
            {
                var report = db.InitialDatas.Single(el => el.StarsComment == mark);
                // The creator's user name is stored, "0,5" becomes 0.5, and the part threshold,
                // which was not passed, is 0.
                Assert.Equal(new object[] { "admin", 0.5m, 0m }, new object[] { report.UserName, report.GrowthForMatrixThreshold, report.PartForMatrixThreshold });
                id = report.id;
            }
            var listed = Answer(new BCGController().GetAllBCGReports()).Single(el => (int)el["id"] == id);
            Assert.Equal("Отгрузка, руб", (string)listed["name"]);

            // The change names only the first brand, Альфа, by its classificationType, sets its
            // market figures and unchecks it; Бета is not in the change.
            var change = "[{\"classificationType\":" + Brands("year")[0].classificationType + ",\"MarketVolume\":2000,\"PartInSegment\":3,\"MainConcurentMarketPart\":15,\"Checked\":false}]";
            Act(new BCGController(), admin, c => c.Update(new BCGReportInfo { reportId = id, initialDataDetails = change, dogsComment = "Собаки " + mark }));

            // Значение и рост - сохраненные при создании, значения рынка - из изменения, у Беты - прежние.
            var saved = Brands(null, id);
            // With a report id, the stored figures come back. Альфа's growth 2.125 reads back
            // rounded to 2.13. Бета keeps its creation-time volume of 1000 and has no segment or
            // competitor share.
            Assert.Equal(new decimal?[] { 500, 2.13m, 2000, 3, 15, 100, 1.5m, 1000, null, null }, saved.SelectMany(el =>
                new[] { el.IndicatorValue, el.GrowthTempo, el.MarketVolume, el.PartInSegment, el.MainConcurentMarketPart }));
            // Бета, which the change did not name, remains checked.
            Assert.Equal(new[] { false, true }, saved.Select(el => el.Checked));
            var data = Answer(Act(new BCGController(), admin, c => c.GetReportData(id)));
            // The update sent no starsComment, and the stored value reads back as null or empty,
            // which ?? "" treats alike.
            Assert.Equal(new[] { "2", "1", "", "Собаки " + mark }, new[] { "indicator_id", "classification_id", "starsComment", "dogsComment" }.Select(f => (string)data[f] ?? ""));

            Assert.True((bool)Answer(Act(new BCGController(), admin, c => c.Delete(id)))["success"]);
            var missing = Answer(Act(new BCGController(), admin, c => c.GetReportData(id)));
            // After deletion, GetReportData answers success false with an error text and does not
            // throw.
            Assert.Equal("False|Ошибка при первоначальной инициализации исходных данных для БКГ. ", missing["success"] + "|" + missing["error"]);
        }
    }
}
