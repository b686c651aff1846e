/*
 * Exercises the KPI matrix, KPI variants, sales plans and plan approval through their controllers,
 * on data each test creates with KpiData. KpiData makes a position and a variant named with a
 * fresh mark and finds or creates the SumPrice plan indicator. Its Employee method adds employees
 * with tree keys and a monthly variant, and Deliveries records sales under an employee's own
 * contractor. Tests call controller actions through WebActions.Act with a chosen principal, parse
 * the results with KpiData.Json, then check stored rows. All work uses the production month
 * containing 10 March 2031 and, where needed, the month before it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OLAP.Mdx.Common;
using SystemExt;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Строки KPI и мотивации одного теста с уникальной меткой: должность и ее вариант, сотрудники с руководителями,
    /// показатель плана по мере SumPrice, отгрузки контрагента сотрудника в кубе (фильтр "Торговый представитель").
    /// </summary>
    internal class KpiData
    {
        /// <summary>
        /// Eight hex characters of a new GUID appended to names, so each test can tell its rows
        /// apart.
        /// </summary>
        public readonly string Mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly Position Position;
        public readonly KpiVariant Variant;
        public readonly IndicatorsByPeriodRpt Indicator;

        /// <summary>
        /// Adding the variant also adds the position it references, and the final SaveChanges gives
        /// both, plus any new indicator, their ids.
        /// </summary>
        public KpiData(DashboardDB db)
        {
            Position = new Position { name = "Должность " + Mark };
            Variant = new KpiVariant { name = "Вариант " + Mark, Position = Position };
            db.KpiVariants.Add(Variant);
            // Факты куба сопоставляются показателям по имени меры: показатель плана по SumPrice в базе один.
            Indicator = db.IndicatorsByPeriodRpt.FirstOrDefault(el => el.measureName == "SumPrice" && el.isOnlyReport == false);
            // A new indicator, with a category named by the mark, is created only when the
            // database has no non-report SumPrice indicator.
            if (Indicator == null)
            {
                Indicator = new IndicatorsByPeriodRpt { name = "Отгрузка, руб", measureName = "SumPrice", aggregateType = "sum", goodsType_id = 0, isOnlyReport = false, Kategory = new Kategory { Name = Mark } };
                db.IndicatorsByPeriodRpt.Add(Indicator);
            }
            db.SaveChanges();
        }

        /// <summary>
        /// Builds the data on a context that is disposed on return; afterwards the callers use only
        /// the ids, names and mark of the created objects.
        /// </summary>
        public static KpiData Create()
        {
            using (var db = DashboardDB.Create())
            {
                return new KpiData(db);
            }
        }

        /// <summary>
        /// The month string the controllers take, as DateMdxHelper formats it.
        /// </summary>
        public static string Month(DateTime date)
        {
            return DateMdxHelper.GetProductionMonthYearString(date);
        }

        public static JToken Json(object result)
        {
            // A string is parsed as it is, and a ContentResult by its Content. Anything else is
            // cast to JsonResult and its Data serialised, so any other result type throws at that
            // cast.
            var json = result as string ?? (result as ContentResult)?.Content ?? JsonConvert.SerializeObject(((JsonResult)result).Data);
            return JToken.Parse(json);
        }

        /// <summary>
        /// Сотрудник на должности теста с входом Фамилия+метка, подчиненный parent, с вариантом теста на месяц month.
        /// </summary>
        public Employee Employee(DashboardDB db, string surname, Employee parent, DateTime month)
        {
            // The login is surname + mark and the first name is the mark; parent_id stays null for
            // a top-level employee.
            var employee = new Employee { surname = surname, name = Mark, userName = surname + Mark, position_id = Position.id, parent_id = parent?.id, isVisible = true };
            db.Employees.Add(employee);
            // This save gives the employee an id, which both the tree key and the monthly variant
            // row need.
            db.SaveChanges();
            // The key extends the parent's: under a parent keyed ".12", employee 15 gets ".12.15";
            // with no parent, null + "." yields ".15".
            employee.treeKey = parent?.treeKey + "." + employee.id;
            db.KpiEmployeeVariantsByMonth.Add(new KpiEmployeeVariantsByMonth { employee_id = employee.id, variant_id = Variant.id, month = month });
            db.SaveChanges();
            return employee;
        }

        /// <summary>
        /// Отгрузки на суммы sums в день date контрагенту торгового представителя, которого видит сотрудник.
        /// </summary>
        public void Deliveries(DashboardDB db, Employee employee, DateTime date, params decimal[] sums)
        {
            // One ent_Employe row and one contact share this name. They are created only once per
            // employee; later calls only add deliveries.
            var name = "ТП " + employee.userName;
            if (!db.Ent_Employees.Any(el => el.name == name))
            {
                // LAST_INSERT_ID() ties the new contact to the ent_Employe row inserted in the
                // same command.
                db.Database.ExecuteSqlCommand("INSERT INTO ent_Employe (name) VALUES (@p0); INSERT INTO ent_Contacts (name, employe_id) VALUES (@p0, LAST_INSERT_ID())", name);
                // The MdxFilter row links the employee's login to that ent_Employe id.
                db.mdxFilters.Add(new MdxFilter { userName = employee.userName, hierarchyId = 9, hierarchyValueId = db.Ent_Employees.Single(el => el.name == name).id });
                db.SaveChanges();
            }
            foreach (var sum in sums)
            {
                // Each sum becomes one delivery, dated date, for the contact with this name, with
                // one detail line for good 0 whose sumPrice is the sum.
                db.Database.ExecuteSqlCommand("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `date`) SELECT @p1, @p1, id_contact, @p1 FROM ent_Contacts WHERE name = @p0; " +
                    "INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice) VALUES (0, LAST_INSERT_ID(), 0, 0, @p2)", name, date, sum);
            }
        }
    }

    /// <summary>
    /// Матрица KPI, варианты, планы сотрудника и их согласование через контроллеры с MariaDB и кубом.
    /// </summary>
    [Collection("System.Web")]
    public class KpiTests
    {
        /// <summary>
        /// Start of the production month containing 10 March 2031, shared by all tests in the
        /// class.
        /// </summary>
        private static readonly DateTime month = new DateTime(2031, 3, 10).BeginProductionMonth();

        // Месяц без матрицы берет матрицу прошлого месяца; вес 0 удаляет ячейку только этого месяца.
        [Fact]
        public void Matrix_CopiedFromPreviousMonth_ZeroRemovesCell()
        {
            var data = KpiData.Create();
            var admin = WebActions.User("admin", "Administrator");
            var cell = new { indicatorId = data.Indicator.id, variantId = data.Variant.id, value = 40m };
            // The cell is written for the previous month only, so the current month has no matrix
            // of its own.
            var prev = KpiData.Month(month.PrevProductionMonth());

            WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), admin, c => c.UpdateKPI(data.Position.id, JsonConvert.SerializeObject(new[] { cell }), prev));
            var columns = KpiData.Json(WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), admin, c => c.GetVariantsForGridColumns(data.Position.id)));
            var rows = KpiData.Json(WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), admin, c => c.GetKPI(data.Position.id, KpiData.Month(month), false)));

            Assert.Equal(data.Variant.name, (string)columns.Single()["name"]);
            // GetKPI for the current month still shows weight 40, taken from the previous month.
            Assert.Equal(40m, (decimal)rows.Single()["variant" + data.Variant.id]);

            // Saving weight 0 for the current month answers d true.
            var removed = KpiData.Json(WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), admin,
                c => c.UpdateKPI(data.Position.id, JsonConvert.SerializeObject(new[] { new { cell.indicatorId, cell.variantId, value = 0m } }), KpiData.Month(month))));
            Assert.True((bool)removed["d"]);
            using (var db = DashboardDB.Create())
            {
                // Afterwards only the previous month's cell exists for the variant: the zero left
                // it in place, and no current-month cell remains.
                Assert.Equal(new[] { month.PrevProductionMonth() }, db.KpiMatrix.Where(el => el.variant_id == data.Variant.id).Select(el => el.month).ToArray());
            }
        }

        // Вес с дробной частью - число JSON и там, где десятичный разделитель - запятая.
        [Fact]
        public void Matrix_FractionalWeight_IsJsonNumberUnderCommaCulture()
        {
            var data = KpiData.Create();
            using (var db = DashboardDB.Create())
            {
                db.KpiMatrix.Add(new KpiMatrix { indicator_id = data.Indicator.id, variant_id = data.Variant.id, month = month, value = 40.5m });
                db.SaveChanges();
            }
            var culture = Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as decimal separator, so this checks that 40.5 still comes back
            // as a JSON number.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var rows = KpiData.Json(WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), WebActions.User("admin", "Administrator"),
                    c => c.GetKPI(data.Position.id, KpiData.Month(month), false)));
                Assert.Equal(40.5m, (decimal)rows.Single()["variant" + data.Variant.id]);
            }
            finally
            {
                // Restored in finally, so later tests on this thread keep the original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // Не администратор не меняет веса должности вне своего поддерева.
        [Fact]
        public void Matrix_UpdateOfPositionOutsideUsersSubtree_IsRefused()
        {
            KpiData data;
            Employee employee;
            KpiVariant other;
            using (var db = DashboardDB.Create())
            {
                data = new KpiData(db);
                // The employee holds the test position; as a manager-role user, it is the one
                // refused below.
                employee = data.Employee(db, "Продавец", null, month);
                other = db.KpiVariants.Add(new KpiVariant { name = "Чужой " + data.Mark, Position = new Position { name = "Чужая " + data.Mark } });
                db.SaveChanges();
                // Each position becomes its own root key ".id", which puts the other position
                // outside the employee's subtree; the ids exist only after the first save.
                data.Position.treeKey = "." + data.Position.id;
                other.Position.treeKey = "." + other.Position.id;
                db.SaveChanges();
            }
            var cell = JsonConvert.SerializeObject(new[] { new { indicatorId = data.Indicator.id, variantId = other.id, value = 30m } });

            var refused = KpiData.Json(WebActions.Act(new MatrixOfKeyPerformanceIndicatorsController(), WebActions.User(employee.userName, "manager"),
                c => c.UpdateKPI(other.position_id, cell, KpiData.Month(month))));

            // The refusal answers d false, and no cell is stored for the other variant.
            Assert.False((bool)refused["d"]);
            using (var db = DashboardDB.Create())
            {
                Assert.False(db.KpiMatrix.Any(el => el.variant_id == other.id));
            }
        }

        // Вариант без истории согласования можно отправить впервые, отправленный - нет.
        [Fact]
        public void Variant_WithoutApprovalHistory_CanBeSent()
        {
            var provider = new KpiDataProvider(null, 0, month);
            var variant = new KpiEmployeeVariantsByMonth();

            Assert.True(provider.IsCanBeSendToApproveVariant(variant));
            variant.ApproveHistories.Add(new KpiApproveHistory { approvalStatus_id = (int)ApprovalStatusEnum.ForApproval });
            Assert.False(provider.IsCanBeSendToApproveVariant(variant));
        }

        [Fact]
        public void KpiVariants_CreatedListedAndDeleted()
        {
            var data = KpiData.Create();
            var admin = WebActions.User("admin", "Administrator");

            // The variant is created through the controller, then found by its marked name to get
            // its id.
            WebActions.Act(new KpiVariantsController(), admin, c => c.Create(new KpiVariant { name = "Новый " + data.Mark, position_id = data.Position.id }));
            int id;
            using (var db = DashboardDB.Create())
            {
                id = db.KpiVariants.Single(el => el.name == "Новый " + data.Mark).id;
            }
            // AllKpiVariants lists the new variant with its position's name.
            var listed = WebActions.Rows(WebActions.Act(new KpiVariantsController(), admin, c => c.AllKpiVariants(1, null)));
            Assert.Equal(data.Position.name, (string)listed.Single(el => (int)el["id"] == id)["position"]);
            var deleted = KpiData.Json(WebActions.Act(new KpiVariantsController(), admin, c => c.DeleteConfirmed(id)));

            Assert.True((bool)deleted["Success"]);
            using (var db = DashboardDB.Create())
            {
                // After deletion, only the variant KpiData created remains on the position.
                Assert.Equal(new[] { data.Variant.id }, db.KpiVariants.Where(el => el.position_id == data.Position.id).Select(el => el.id).ToArray());
            }
        }

        // План сотрудника с весом варианта и фактом прошлого месяца по его контрагентам; план 0 удаляется.
        [Fact]
        public void SalesPlans_ShowPlanAndPreviousMonthFactOfEmployee()
        {
            KpiData data;
            Employee manager, employee, other;
            using (var db = DashboardDB.Create())
            {
                data = new KpiData(db);
                manager = data.Employee(db, "Руководитель", null, month);
                employee = data.Employee(db, "Продавец", manager, month);
                other = data.Employee(db, "Другой", manager, month);
                // Weight 100 for the test indicator and variant in the current month; it comes
                // back as part.
                db.KpiMatrix.Add(new KpiMatrix { indicator_id = data.Indicator.id, variant_id = data.Variant.id, month = month, value = 100 });
                db.SaveChanges();
                // Fact is taken from the previous month: the employee's 1000 + 2500 = 3500 counts,
                // but the current-month 700 and the other employee's 9000 do not.
                data.Deliveries(db, employee, month.PrevProductionMonth().AddDays(3), 1000, 2500);
                data.Deliveries(db, employee, month.AddDays(1), 700);
                data.Deliveries(db, other, month.PrevProductionMonth().AddDays(3), 9000);
            }
            // The manager's login, with the Administrator role.
            var user = WebActions.User(manager.userName, "Administrator");
            var date = KpiData.Month(month);

            WebActions.Act(new SalesPlansKpiController(), user, c => c.UpdateSalesPlans(employee.id, data.Indicator.id, 5000, date));
            var current = KpiData.Json(WebActions.Act(new SalesPlansKpiController(), user, c => c.GetCurrentVariant(employee.id, date)));
            var plans = KpiData.Json(WebActions.Act(new SalesPlansKpiController(), user, c => c.GetSalesPlans(employee.id, data.Variant.id, date, false)));
            var children = KpiData.Json(WebActions.Act(new SalesPlansKpiController(), user, c => c.GetSalesPlansByIndicator(data.Indicator.id, manager.id, data.Variant.id, date)));

            Assert.Equal(data.Variant.id, (int)current["currentVariant"]);
            var row = plans["tableData"].Single(el => (int)el["id"] == data.Indicator.id);
            // part 100 comes from the matrix, plan 5000 from the update, and fact 3500 from last
            // month's deliveries.
            Assert.Equal(new[] { 100m, 5000m, 3500m }, new[] { (decimal)row["part"], (decimal)row["plan"], (decimal)row["fact"] });
            Assert.True((bool)plans["approveStatus"]["allowEdit"]);
            // The manager's subordinates by plan, in name order: Другой with no plan gives 0,
            // Продавец gives 5000.
            Assert.Equal(new[] { 0m, 5000m }, children.OrderBy(el => (string)el["name"]).Select(el => (decimal)el["plan"]));

            // Saving plan 0 deletes the employee's plan row instead of storing a zero.
            WebActions.Act(new SalesPlansKpiController(), user, c => c.UpdateSalesPlans(employee.id, data.Indicator.id, 0, date));
            using (var db = DashboardDB.Create())
            {
                Assert.False(db.SalesPlans.Any(el => el.employee_id == employee.id));
            }
        }

        // Согласует или отклоняет только непосредственный руководитель; отказ возвращает планы подчиненных на доработку.
        [Fact]
        public void Approval_OnlyByDirectManager_DeclineSendsSubordinatesBack()
        {
            KpiData data;
            Employee director, manager, first, second;
            using (var db = DashboardDB.Create())
            {
                data = new KpiData(db);
                // The chain is director → manager → first and second. approve passes the
                // approver's surname as the comment and the subordinate's id.
                director = data.Employee(db, "Директор", null, month);
                manager = data.Employee(db, "Руководитель", director, month);
                first = data.Employee(db, "Первый", manager, month);
                second = data.Employee(db, "Второй", manager, month);
            }
            var date = KpiData.Month(month);
            Func<Employee, IPrincipal> user = e => WebActions.User(e.userName, "manager");
            Func<Employee, bool, Employee, JToken> approve = (by, approved, whose) => KpiData.Json(WebActions.Act(new SalesPlansKpiController(), user(by),
                c => c.ApproveVariant(data.Variant.id, by.surname, date, approved, whose.id)));

            WebActions.Act(new SalesPlansKpiController(), user(first), c => c.SendVariantToApprove(data.Variant.id, "Прошу", date));
            // For first's plan, a peer and the manager's own superior are both refused; only
            // first's direct manager succeeds.
            Assert.False((bool)approve(second, true, first)["success"]);
            Assert.False((bool)approve(director, true, first)["success"]);
            Assert.True((bool)approve(manager, true, first)["success"]);

            WebActions.Act(new SalesPlansKpiController(), user(manager), c => c.SendVariantToApprove(data.Variant.id, "План отдела", date));
            // The director declines the manager's plan.
            Assert.True((bool)approve(director, false, manager)["success"]);

            using (var db = DashboardDB.Create())
            {
                // History rows are loaded first, then grouped in memory; each employee's last row
                // is the one with the highest id.
                var last = db.ApproveHistories.Where(el => el.EmployeeVariantsByMonth.month == month && el.EmployeeVariantsByMonth.variant_id == data.Variant.id)
                    .ToArray().GroupBy(el => el.employee_id).ToDictionary(el => el.Key, el => el.OrderBy(h => h.id).Last());
                Assert.Equal((int)ApprovalStatusEnum.NotApproved, last[manager.id].approvalStatus_id);
                // The decline gives first and second a new ForApproval entry with comment
                // Доработать requested by the director; second gets one too, though it never sent
                // its plan.
                foreach (var subordinate in new[] { first, second })
                {
                    Assert.Equal(new object[] { (int)ApprovalStatusEnum.ForApproval, "Доработать", director.id },
                        new object[] { last[subordinate.id].approvalStatus_id, last[subordinate.id].comment, last[subordinate.id].requestEmployee_id });
                }
            }
            var comments = KpiData.Json(WebActions.Act(new SalesPlansKpiController(), user(first), c => c.GetAllComments(data.Variant.id, date, first.id)));
            // In the joined messages, the manager's approval shows as "Руководитель <mark>:
            // Руководитель", its comment being the surname, and the director's return comes last.
            var text = string.Join("\n", comments["message"].Select(el => (string)el));
            Assert.Contains("Руководитель " + data.Mark + ": Руководитель\n", text);
            Assert.EndsWith("Директор " + data.Mark + ": Доработать", text);
        }
    }
}
