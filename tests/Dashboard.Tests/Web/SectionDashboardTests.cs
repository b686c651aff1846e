/*
 * Checks the home-page data endpoints through DataController, DateController and
 * SectionController. The Face tests write raw rows with Insert under a random mark and ask Face
 * for a date and filter. They then pick the rows of named parts by period and compare their
 * compact JSON. The month-accounting test runs MonthAccountingFactoryWeb inside a given user's
 * request, so it chooses by that user's roles, and it also checks ProdutionMonthAccounting ranges
 * directly. The remaining tests read DateController answers and a SectionController ViewBag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.DAL;
using Dashboard.OLAP.DAL.FaceInRoleData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SystemExt;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Главная страница: Data/Face (части среза по строкам фактов в MariaDB через заменитель куба), учёт месяца по роли
    /// и соседний производственный месяц (Date/*), страница виджета Section/ReportTest.
    /// </summary>
    [Collection("System.Web")]
    public class SectionDashboardTests
    {
        /// <summary>
        /// A random eight-hex suffix that keeps this instance's names and user names distinct from
        /// other rows in the shared database.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Части среза Data/Face администратора (календарный месяц) с фильтром по товару и контрагентам names.
        /// </summary>
        private static JObject Face(string date, string good, params string[] names)
        {
            // Face takes its filter as JSON: each hierarchy name maps to objects with a name
            // field, one for the good and one for each contact.
            var filter = new Dictionary<string, object[]> { { "Good_name", new object[] { new { name = good } } }, { "Contact_name", Array.ConvertAll(names, n => (object)new { name = n }) } };
            var answer = WebActions.Answer(WebActions.Act(new DataController(), WebActions.User("admin", "Administrator"), c => c.Face(date, JsonConvert.SerializeObject(filter), null)));
            // Any answer without success fails here.
            Assert.True((bool)answer["success"]);
            // data is itself a JSON string holding an array; only its first element is used.
            return (JObject)JArray.Parse((string)answer["data"])[0];
        }

        private static string Row(JObject face, string part, string period)
        {
            // Returns null instead of throwing when no row has the period, so a missing row fails
            // the caller's StartsWith or Contains.
            var row = face[part].FirstOrDefault(r => (string)r["period"] == period);
            return row == null ? null : row.ToString(Formatting.None);
        }

        // Срез администратора за июнь 2023 (последний месяц диапазона, отгрузка после 1-го) по строкам двух контрагентов:
        // продажи, валовая прибыль, долг на день, возвраты, продажи по неделям и планы КС (динамика и планы - по месяцам,
        // план - за весь июнь); фильтр по одному контрагенту оставляет его цифры; неверная дата - ошибка Face.
        [Fact]
        public void Face_ShowsEachPartFromTheRows_AndTheFilterNarrowsIt()
        {
            var names = new[] { "Контрагент A " + mark, "Контрагент B " + mark };
            // Each contact gets dayLimit 10. The debt dated the 3rd is expected to show as owed on
            // the 13th but not on the 12th.
            var contacts = Array.ConvertAll(names, n => Insert("INSERT INTO ent_Contacts (name, dayLimit) VALUES (@p0, 10)", n));
            var goodName = "Товар " + mark;
            var good = Insert("INSERT INTO ent_Goods (name, hst_datetime, isGroup, Price) VALUES (@p0, NOW(), 0, 0)", goodName);
            var cause = Insert("INSERT INTO ent_CauseReturn (name) VALUES (@p0)", "Брак " + mark);
            // Contact i gets sums of 1000 × (i + 1), weight 100 × (i + 1), cost 600 × (i + 1), a
            // return of 50 × (i + 1) and a debt of 400 × (i + 1). Contact A gets
            // 1000/100/600/50/400, and contact B gets double.
            for (var i = 0; i < 2; i++)
            {
                var delivery = Insert("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `key`, isDeleted, `date`) VALUES (@p0, @p0, @p1, @p2, 0, @p0)",
                    new DateTime(2023, 6, 3), contacts[i], "ОТ-" + mark);
                Insert("INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight, cost) VALUES (@p0, @p1, @p2, @p2, @p2, @p3, @p4)",
                    good, delivery, 1000m * (i + 1), 100m * (i + 1), 600m * (i + 1));
                Insert("INSERT INTO ent_ReturnGoods (contact_id, `date`, sumAll, causeReturn_id) VALUES (@p0, @p1, @p2, @p3)", contacts[i], new DateTime(2023, 6, 4), 50m * (i + 1), cause);
                Insert("INSERT INTO ent_Debitore (`key`, contact_id, `date`, sumDebt) VALUES (@p0, @p1, @p2, @p3)", "ОТ-" + mark, contacts[i], new DateTime(2023, 6, 3), 400m * (i + 1));
            }
            // A plan of 3000 for the month, expected back as the sum in salesPlansProduction.
            Insert("INSERT INTO pln_KSPlans (indicator_id, good_id, region_id, `month`, hst_datetime, `plan`) VALUES (2, @p0, 0, @p1, NOW(), 3000)", good, new DateTime(2023, 6, 1));

            // one filters to contact A only; both keeps A and B.
            var one = Face("2023-06-20", goodName, names[0]);
            var both = Face("2023-06-20", goodName, names);

            // A's day row shows 1000 for A alone, and 3000 = 1000 + 2000 when both contacts are
            // kept.
            Assert.StartsWith("{\"period\":\"2023.06.03\",\"delRub\":\"1000.00\",\"delKg\":\"1000.00\",\"delCount\":\"1.00\",", Row(one, "reportDaysDataProduction", "2023.06.03"));
            Assert.Contains("\"delRub\":\"3000.00\"", Row(both, "reportDaysDataProduction", "2023.06.03"));
            // Gross for A is (1000 − 600) / 1000 = 0.40, and sales for both are 3000 / 1000 =
            // 3.00, so these parts report in thousands.
            Assert.Contains("\"summaGross\":\"0.40\"", Row(one, "grossProfitDynamicDataProduction", "Июнь 2023"));
            Assert.Contains("\"summaKRub\":\"3.00\"", Row(both, "salesDynamicDataProduction", "Июнь 2023"));
            Assert.Contains("\"Full Debitore\":\"400.00\"", Row(one, "debitoreByDays", "2023.06.13"));
            Assert.Contains("\"Owed Debitore\":\"400.00\"", Row(one, "debitoreByDays", "2023.06.13"));
            Assert.Contains("\"Owed Debitore\":\"0.00\"", Row(one, "debitoreByDays", "2023.06.12"));
            // A's return is 50 / 1000 = 0.05. The return cause for both is 50 + 100 = 150.
            Assert.Contains("\"back\":\"0.05\"", Row(one, "returnsByMonthProduction", "Июнь 2023"));
            Assert.Contains("\"summaKRub\":\"3.00\"", both["salesByWeek"].ToString(Formatting.None));
            Assert.Contains("\"Брак " + mark + "\":{\"sum\":\"150.00\"", Row(both, "reasonOfReturnsProduction", "2023.06.04"));
            Assert.Contains("\"sum\":\"3000\"", Row(both, "salesPlansProduction", "Июнь 2023"));

            // An unparseable date must end in an exception of exactly type Exception, since
            // Assert.Throws matches the exact type.
            Assert.Throws<Exception>(() => Face("не дата", goodName, names[0]));
        }

        // Срез торгового представителя: права доступа (mdxFilter на его ТП) оставляют его контрагентов, планы - его
        // планы продаж производственных месяцев (ent_SalesPlans).
        [Fact]
        public void Face_OfAManagerShowsHisContactsAndHisPlans()
        {
            // The mdxFilter row below ties this employe row to the manager's user name. The own
            // contact links to it, and the other contact links to nothing.
            var employe = Insert("INSERT INTO ent_Employe (name) VALUES (@p0)", "ТП " + mark);
            var own = Insert("INSERT INTO ent_Contacts (name, employe_id) VALUES (@p0, @p1)", "Свой " + mark, employe);
            var other = Insert("INSERT INTO ent_Contacts (name) VALUES (@p0)", "Чужой " + mark);
            var good = Insert("INSERT INTO ent_Goods (name, hst_datetime, isGroup, Price) VALUES (@p0, NOW(), 0, 0)", "Товар " + mark);
            foreach (var contact in new[] { own, other })
            {
                var delivery = Insert("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `key`, isDeleted, `date`) VALUES (@p0, @p0, @p1, @p2, 0, @p0)",
                    new DateTime(2022, 10, 5), contact, "ОТ-" + mark);
                // Both contacts get the same 700 delivery, so only the rights filter can tell them
                // apart.
                Insert("INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight, cost) VALUES (@p0, @p1, 700, 700, 700, 7, 500)", good, delivery);
            }
            var position = Insert("INSERT INTO dsh_Position (name) VALUES (@p0)", "ТП " + mark);
            // A dashboard employee whose userName matches the login used for Face, so the
            // ent_SalesPlans rows for this employee become his plans.
            var employee = Insert("INSERT INTO dsh_Employee (surname, name, userName, position_id, isVisible) VALUES (@p0, @p0, @p0, @p1, 1)", "manager" + mark, position);
            Insert("INSERT INTO mdxFilter (userName, hierarchyValueId, hierarchyId) VALUES (@p0, @p1, 9)", "manager" + mark, employe);
            var month = new DateTime(2022, 10, 5).BeginProductionMonth();
            // Two plan rows for the same month are expected back as one row, with 9000 as sum and
            // 90 as weight.
            Insert("INSERT INTO ent_SalesPlans (indicator_id, employee_id, `month`, `plan`) VALUES (2, @p0, @p1, 9000), (6, @p0, @p1, 90)", employee, month);

            // There is no good or contact filter, so the rows left are decided only by the
            // manager's rights.
            var answer = WebActions.Answer(WebActions.Act(new DataController(), WebActions.User("manager" + mark, "manager"), c => c.Face("2022-10-06", null, null)));
            var face = (JObject)JArray.Parse((string)answer["data"])[0];

            // 700 rather than 1400 shows that the other contact's equal delivery on the same day
            // was left out.
            Assert.StartsWith("{\"period\":\"2022.10.05\",\"delRub\":\"700.00\",", Row(face, "reportDaysDataProduction", "2022.10.05"));
            Assert.Equal("{\"period\":\"" + month.ToString("yyyy-MM-dd") + "\",\"sum\":\"9000\",\"weight\":\"90\"}", face["salesPlansProduction"].Single().ToString(Formatting.None));
        }

        // Учёт месяца по роли: календарный - администратор, директор, SmallAdmin; региональный - FirstHierarchyLevel;
        // иначе производственный месяц сотрудника. Календарный берёт квартал (с прошлым, если месяц - первый в квартале).
        [Fact]
        public void MonthAccounting_IsChosenByRole()
        {
            var date = new DateTime(2025, 4, 15);
            // Runs the factory inside the user's request, because it chooses by the current user's
            // roles. The result is captured through the closure.
            Func<IPrincipal, MonthAccounting> accounting = user =>
            {
                MonthAccounting chosen = null;
                WebActions.Act(new DataController(), user, c => { chosen = new MonthAccountingFactoryWeb().GetFaceInRoleData(date); return null; });
                return chosen;
            };

            var calendar = accounting(WebActions.User("director" + mark, "Director"));
            Assert.IsType<CalendarMonthAccounting>(calendar);
            // The date falls in the first month of its quarter. The range therefore starts at the
            // previous quarter's first day and ends at the last day of the date's own quarter.
            Assert.Equal(new DateTime(2025, 1, 1), calendar.FirstDayOfMonthRange);
            Assert.Equal(new DateTime(2025, 6, 30), calendar.LastDayOfMonthRange);
            // A user holding both FirstHierarchyLevel and Administrator still gets the regional
            // kind, so FirstHierarchyLevel wins over Administrator.
            Assert.IsType<FirstHierarchyLevelMonthAccounting>(accounting(WebActions.User("region" + mark, "FirstHierarchyLevel", "Administrator")));
            var production = accounting(WebActions.User("manager" + mark, "manager"));
            Assert.IsType<ProdutionMonthAccounting>(production);
            Assert.False(production.IsCalendar);
            // Производственный: три месяца, в которых дата, и первый день диапазона тоже (5.10.2026).
            for (var day = new DateTime(2026, 9, 1); day < new DateTime(2026, 12, 1); day = day.AddDays(1))
            {
                // Built directly, without the factory. Each day over three months must lie within
                // the range computed for that day.
                var range = new ProdutionMonthAccounting(null, day);
                Assert.InRange(day, range.FirstDayOfMonthRange, range.LastDayOfMonthRange);
            }
        }

        // Соседний производственный месяц: следующий и предыдущий по строке "номер.год"; неверная строка - ответ ошибкой.
        [Fact]
        public void NeighborProductionMonth_StepsOneProductionMonth_BadDateAnswersError()
        {
            var user = WebActions.User("admin", "Administrator");
            // The month argument is "number.year", and true steps forward.
            var next = WebActions.Answer(WebActions.Act(new DateController(), user, c => c.GetNeighborProductionMonth("1.2025", true)));
            Assert.Equal(2, (int)next["month"]);
            Assert.Equal(2025, (int)next["year"]);
            var begin = DateTime.ParseExact((string)next["beginDateBegin"], "dd.MM.yyyy", null);
            // endDateEnd is 27 days after beginDateBegin, so the next production month is expected
            // to last 28 days.
            Assert.Equal(begin.AddDays(27).ToString("dd.MM.yyyy"), (string)next["endDateEnd"]);
            // The backward step takes the "dd.MM.yyyy" string returned above instead of a
            // "number.year" string.
            var prev = WebActions.Answer(WebActions.Act(new DateController(), user, c => c.GetNeighborProductionMonth((string)next["beginDateBegin"], false)));
            Assert.Equal(1, (int)prev["month"]);
            // The previous production month starts 28 days before the next one.
            Assert.Equal(begin.AddDays(-28).ToString("dd.MM.yyyy"), (string)prev["beginDateBegin"]);

            // A bad string comes back as an answer with success false rather than as an exception,
            // unlike Face.
            Assert.False((bool)WebActions.Answer(WebActions.Act(new DateController(), user, c => c.GetNeighborProductionMonth("не дата", true)))["success"]);
        }

        // Страница виджета: тип и дата - во ViewBag представления.
        [Fact]
        public void ReportTest_HandsTypeAndDateToItsView()
        {
            // The result is cast straight to ViewResult, so ReportTest must render its view rather
            // than redirect.
            var view = (ViewResult)WebActions.Act(new SectionController(), WebActions.User("admin", "Administrator"), c => c.ReportTest("sales", "2025-05-20"));
            Assert.Equal("sales", view.ViewBag.reportType);
            Assert.Equal("2025-05-20", view.ViewBag.date);
        }
    }
}
