/*
 * Checks the receivables reports. Contacts with a day limit get debts dated some days before
 * today, and the controllers sort each open debt into delay categories by how far its age exceeds
 * that limit. GetReportTable and GetDeliveries are checked for category sums and chosen
 * categories, ApplySortAndFilter on an in-memory list, and DebitoreReportOlapController for
 * agreements and their documents. Contact names begin with a per-instance mark, which the name
 * filter uses to keep out other rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers.Debitore;
using Dashboard.Models.Kendo;
using Linq.Kendo.Filters;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Отчёты по дебиторской задолженности (DebitoreReport, DebitoreReportOlap) на долгах ent_Debitore в MariaDB:
    /// категории просрочки - дни сверх лимита контакта на дату отчёта.
    /// </summary>
    public class DebitoreReportTests
    {
        /// <summary>
        /// Prefix of every contact name of this instance; the grid filter "name contains mark"
        /// relies on it.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Runs the statement and returns LAST_INSERT_ID() from the same command; the debt inserts
        /// ignore the result.
        /// </summary>
        private static int Execute(string sql, params MySqlParameter[] parameters)
        {
            using (var db = DashboardDB.Create())
            {
                return (int)db.Database.SqlQuery<long>(sql + "; SELECT CAST(LAST_INSERT_ID() AS SIGNED)", parameters).Single();
            }
        }

        // Контакт с лимитом dayLimit дней и долгами (дней назад, сумма, оплачен ли вчера).
        private int AddContact(string name, int dayLimit, params Tuple<int, decimal, bool>[] debts)
        {
            // Only the contact name carries the mark. Debt keys are the bare name plus the age in
            // days, such as "Ромашка24", and the assertions compare those.
            var id = Execute("INSERT INTO ent_Contacts (name, dayLimit) VALUES (@name, @dayLimit)",
                new MySqlParameter("@name", mark + name), new MySqlParameter("@dayLimit", dayLimit));
            foreach (var debt in debts)
            {
                Execute("INSERT INTO ent_Debitore (`key`, contact_id, `date`, dateCompensation, sumDebt) VALUES (@key, @id, @date, @paid, @sum)",
                    new MySqlParameter("@key", name + debt.Item1), new MySqlParameter("@id", id),
                    new MySqlParameter("@date", DateTime.Today.AddDays(-debt.Item1)),
                    new MySqlParameter("@paid", debt.Item3 ? (object)DateTime.Today.AddDays(-1) : DBNull.Value), new MySqlParameter("@sum", debt.Item2));
            }
            return id;
        }

        private static Tuple<int, decimal, bool> Debt(int daysAgo, decimal sum, bool paid = false)
        {
            return Tuple.Create(daysAgo, sum, paid);
        }

        // Долг по категориям просрочки и по выбранным категориям (1 - в срок, 4 - 15-21 день); просроченные отгрузки
        // контакта - только выбранных категорий; категории не числа - { success = false }.
        [Fact]
        public void GetReportTable_SumsDebtsByDelayCategory_GetDeliveriesListsChosenCategories()
        {
            // With a 5-day limit, the 2-day debt is in time, the 9-day debt is 4 days over, the
            // 24-day debt is 19 over, and the 40-day debt is paid. Лютик's limit of 0 makes its
            // 120-day debt 120 days over.
            var first = AddContact("Ромашка", 5, Debt(2, 100), Debt(9, 200), Debt(24, 300), Debt(40, 400, true));
            AddContact("Лютик", 0, Debt(120, 50));
            var byName = new GridFilterContainer { Filters = new List<GridFilter> { new GridFilter { Field = "name", Operator = "contains", Value = mark } } };

            var rows = ((IEnumerable<ContactGridRow>)((JsonResult)new DebitoreReportController().GetReportTable("1,4", null, null, byName)).Data).ToArray();

            var row = rows.Single(el => el.contact_id == first);
            // AllSum 600 is the three unpaid debts, 100 + 200 + 300; the paid 400 appears in no
            // column. debtSum 400 covers only the chosen categories: 100 in time plus 300 at 15–21
            // days.
            Assert.Equal(new[] { 100m, 200m, 0m, 300m, 0m, 400m, 600m }, new[] { row.InTime, row.Less8Days, row.for8to14Days, row.for15to21Days, row.other, row.debtSum, row.AllSum });
            row = rows.Single(el => el.contact_id != first);
            // Лютик's 50 is over 100 days, a category not chosen, so debtSum is 0 while AllSum is
            // 50.
            Assert.Equal(new[] { 50m, 0m, 50m }, new[] { row.grather100Days, row.debtSum, row.AllSum });

            var deliveries = (DeliveryWithContact[])((JsonResult)new DebitoreReportController()
                .GetDeliveries(first, DateTime.Today, null, new[] { DelayCategory.Less7Days, DelayCategory.for15to21Days })).Data;
            // realDebtDays is age minus limit, 24 − 5 = 19 and 9 − 5 = 4, with the longer delay
            // first; the in-time and paid debts are not listed.
            Assert.Equal(new[] { "Ромашка24", "Ромашка9" }, deliveries.Select(el => el.key));
            Assert.Equal(new[] { 19, 4 }, deliveries.Select(el => el.realDebtDays));

            var wrong = ((JsonResult)new DebitoreReportController().GetReportTable("", null, null, byName)).Data;
            Assert.Equal("{ success = False }", wrong.ToString());
        }

        // Фильтр (поле и значение приводит DebitoreConvertFilter), затем сортировка.
        [Fact]
        public void ApplySortAndFilter_FiltersThenSorts()
        {
            var rows = new[]
            {
                new ContactGridRow { name = "Альфа", dayLimit = 5, AllSum = 10 },
                new ContactGridRow { name = "Бета", dayLimit = 5, AllSum = 30 },
                new ContactGridRow { name = "Гамма", dayLimit = 7, AllSum = 20 }
            }.AsQueryable();
            // The filter value is the string "5", which has to match the integer dayLimit; this
            // leaves Альфа and Бета.
            var filter = new GridFilterContainer { Filters = new List<GridFilter> { new GridFilter { Field = "dayLimit", Operator = "eq", Value = "5" } } };
            var sort = new List<GridSort> { new GridSort { Field = "AllSum", Dir = "desc" } };

            var result = new DebitoreReportController().ApplySortAndFilter(sort, filter, rows);

            // Then AllSum descending puts Бета (30) before Альфа (10).
            Assert.Equal(new[] { "Бета", "Альфа" }, result.Select(el => el.name));
        }

        // Договоры с долгом на дату и документы договора: все или выбранных категорий просрочки.
        [Fact]
        public void GetAllAgreements_AndGetDocumentsOfAnAgreement()
        {
            // With a 5-day limit, the 2-day debt of 100 is within the limit and the 24-day debt of
            // 300 is 19 days over.
            var id = AddContact("Договор", 5, Debt(2, 100), Debt(24, 300));
            var date = DateTime.Today.ToString("yyyy-MM-dd");
            var controller = new DebitoreReportOlapController();

            var agreement = JArray.Parse(((ContentResult)controller.GetAllAgreements(date)).Content).Single(el => (int)el["id"] == id);
            // The 100 lands in LimitDebitore and the 300 in Debitore21Days; AllSum is their total,
            // 400.
            Assert.Equal(new[] { 100m, 300m, 400m }, new[] { "LimitDebitore", "Debitore21Days", "AllSum" }.Select(el => (decimal)agreement[el]));

            // The agreement row's field and Contact_Agreement values become the group filter for
            // its documents.
            var groups = new[] { new KendoGroupFilter { field = (string)agreement["field"], value = (string)agreement["Contact_Agreement"], id = id } };
            var all = JArray.Parse(((ContentResult)controller.GetDocuments(date, groups)).Content);
            // Ordering by length gives a fixed order, "Договор2" before "Договор24", whatever
            // order the controller returns.
            Assert.Equal(new[] { "Договор2", "Договор24" }, all.Select(el => (string)el["Contact_Document"]).OrderBy(el => el.Length));
            var late = JArray.Parse(((ContentResult)controller.GetDocuments(date, groups, new ActionStringFilter { ExpiriedTypes = new[] { "Debitore21Days" } })).Content);
            // Restricting to Debitore21Days leaves only the 24-day document.
            Assert.Equal("Договор24", (string)late.Single()["Contact_Document"]);
        }
    }
}
