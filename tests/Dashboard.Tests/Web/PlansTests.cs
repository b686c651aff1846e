/*
 * Integration tests for the plan-fact report, the KS plan-fact report, region plans, KS plans and
 * their Excel import, each driven through its controller. Each test seeds its own rows through
 * Add, Region, Good and Delivery. Seeded names carry the instance's mark, so lookups by name find
 * only this test's data. Actions run through Act with an administrator or a role-specific
 * principal. The JSON, view or stored rows are then checked. The import test builds a real .xlsx
 * from a DataTable and posts it through a fake HttpContext, whose file collection always yields
 * that one workbook and whose MapPath points at the temp folder.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.Controllers.PlanFactKS;
using Dashboard.Controllers.PlanFactReport;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Models.Kendo;
using Exports.Excel;
using Exports.Excel.Data;
using Newtonsoft.Json.Linq;
using OLAP.Mdx.Common;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// План-факт по сотрудникам и по планам КС, планы регионов, планы КС и их импорт из Excel через контроллеры
    /// с MariaDB и кубом-заменителем. Каждый тест заводит свои регионы, товары и сотрудников с уникальной меткой.
    /// </summary>
    [Collection("System.Web")]
    public class PlansTests
    {
        /// <summary>
        /// Month under test: report periods run from this date to the last day of the month, and
        /// Delivery dates every shipment four days later, on 5 November.
        /// </summary>
        private static readonly DateTime November = new DateTime(2026, 11, 1);
        /// <summary>
        /// Eight hex characters of a fresh GUID, new for each test instance, appended to every
        /// seeded name so that lookups by name cannot match rows left by other tests or runs.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly System.Security.Principal.IPrincipal admin = User("admin", "Administrator");

        /// <summary>
        /// Saves one entity in a short-lived context and returns the same object, whose
        /// database-generated key has been filled in by SaveChanges, so callers can read .id
        /// straight away.
        /// </summary>
        private static T Add<T>(T entity) where T : class
        {
            using (var db = DashboardDB.Create())
            {
                db.Set<T>().Add(entity);
                db.SaveChanges();
                return entity;
            }
        }

        private int Region()
        {
            // Four more GUID characters after the mark keep several regions of one test distinct
            // by name, which matters because the KS report filter and the Excel import both find
            // regions by name.
            return Add(new Region { guid = Guid.NewGuid(), name = "Регион " + mark + Guid.NewGuid().ToString("N").Substring(0, 4), hst_datetime = DateTime.Now }).id;
        }

        private Good Good()
        {
            // Each call creates a new group and a new good, but every good of one test gets the
            // same name; the first test calls it twice, so that test has two goods named alike.
            var group = Add(new GroupNMK { name = "Группа " + mark });
            return Add(new Good { name = "Товар " + mark, groupNMK_id = group.id, hst_datetime = DateTime.Now });
        }

        /// <summary>
        /// Отгрузка товара на сумму sum 5 ноября контрагенту торгового представителя tp в регионе.
        /// </summary>
        private static void Delivery(int tp, int region, int good, decimal sum)
        {
            // The contact links the shipment to both the representative tp and the region, which
            // is how the reports attribute the fact to an employee or a region.
            var contact = Add(new Contact { name = "Контрагент", employe_id = tp, region_id = region }).id;
            using (var db = DashboardDB.Create())
            {
                // Both inserts go in one command on one connection, so LAST_INSERT_ID() returns
                // the delivery just inserted; @p0 (5 November) fills the open, close and shipment
                // dates, and @p3 fills all three sum columns.
                db.Database.ExecuteSqlCommand("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `date`) VALUES (@p0, @p0, @p1, @p0); "
                    + "INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice) VALUES (@p2, LAST_INSERT_ID(), @p3, @p3, @p3)",
                    November.AddDays(4), contact, good, sum);
            }
        }

        /// <summary>
        /// Итоги строки группы groupId ответа GetSubGroups.
        /// </summary>
        private static JObject Aggregates(ActionResult result, object groupId)
        {
            // Parses the ContentResult body as a JSON array and picks the element whose
            // aggregates.groupId, as a string, equals groupId.ToString(). This works both for an
            // int employee id and for a good name. Single throws if no row or more than one row
            // matches.
            return (JObject)JArray.Parse(((ContentResult)result).Content).Single(el => (string)el["aggregates"]?["groupId"] == groupId.ToString())["aggregates"];
        }

        private static decimal? Sum(JObject aggregates, string key)
        {
            // Gives null both when the key is absent (the ?[] short-circuits) and when its sum is
            // a JSON null, which is how the variant checks below tell a missing plan or fact.
            return (decimal?)aggregates[key]?["sum"];
        }

        // План сотрудника - из его планов по производственным месяцам (2800 за месяц со 2 ноября - 28 дней по 100),
        // факт - сумма отгрузок контрагентов его ТП (по строке на фильтр); вид данных (факт, план, оба) решает, что в ответе.
        [Fact]
        public void PlanFactReport_EachDataTypeOnOneEmployeesPlanAndFact()
        {
            var position = Add(new Position { name = "Менеджер " + mark }).id;
            var director = Add(new Employee { surname = "Директор" + mark, name = "Иван", position_id = position, isVisible = true, treeKey = mark });
            var manager = Add(new Employee { surname = "Петров" + mark, name = "Петр", userName = "tp" + mark, position_id = position, parent_id = director.id, isVisible = true, treeKey = mark + ".2" });
            // Two representatives, each tied to the manager's userName by a hierarchy-9 filter and
            // each with one shipment: 600 + 400 gives the expected fact of 1000.
            foreach (var fact in new[] { 600, 400 })
            {
                var tp = Add(new Ent_Employee { name = "ТП " + mark + fact }).id;
                Add(new MdxFilter { userName = manager.userName, hierarchyId = 9, hierarchyValueId = tp });
                Delivery(tp, Region(), Good().id_good, fact);
            }
            Add(new SalesPlans { indicator_id = 2, employee_id = manager.id, month = new DateTime(2026, 11, 2), plan = 2800 });

            // Traced: variant 1 gives plan0 null and fact0 1000; variant 2 gives plan0 2800 and
            // fact0 null; variant 3 gives both 2800 and 1000.
            for (var variant = 1; variant <= 3; variant++)
            {
                // With the last argument true the keys carry a 0 suffix (plan0, fact0); the call
                // below passes false and reads the plain key fact.
                var row = Aggregates(Act(new PlanFactReportController(), admin, c => c.GetSubGroups(November, November.AddMonths(1).AddDays(-1), 2, variant,
                    PeriodType.CalendarMonth, new KendoGroup { field = "employee" }, null, manager.id, true)), manager.id);
                Assert.Equal(variant == 1 ? (decimal?)null : 2800, Sum(row, "plan0"));
                Assert.Equal(variant == 2 ? (decimal?)null : 1000, Sum(row, "fact0"));
            }
            Assert.Equal(1000, Sum(Aggregates(Act(new PlanFactReportController(), admin, c => c.GetSubGroups(November, November.AddMonths(1).AddDays(-1), 2, 1,
                PeriodType.CalendarMonth, new KendoGroup { field = "employee" }, null, manager.id, false)), manager.id), "fact"));

            // November through December by calendar month gives exactly two value columns, named
            // by each month's first day as dd_MM_yyyy.
            var columns = JArray.FromObject(((JsonResult)Act(new PlanFactReportController(), admin, c => c.GetValueColumns(November, new DateTime(2026, 12, 31), PeriodType.CalendarMonth))).Data);
            Assert.Equal(new[] { "01_11_2026", "01_12_2026" }, columns.Select(el => (string)el["columnName"]));
            // Runs as the manager rather than the administrator, with a lower-case query, so the
            // match on the capitalised surname must not depend on letter case.
            var found = Answer(Act(new PlanFactReportController(), User(manager.userName, "manager"), c => c.FindEmployees("петров" + mark, November)));
            Assert.Equal(manager.id, (int)found["employee"]["id"]);
        }

        // Строки группировки: факт - мера показателя, план - мера планов КС; фильтр региона и интервал дат задают оба.
        [Fact]
        public void PlanFactKS_PlanAndFactOfTheGoodsInARegion()
        {
            // One region, one good and a 1000 shipment by a fresh representative; the plan of 1500
            // for indicator 2 is stored through the KS plans controller itself.
            var region = Region();
            var good = Good();
            Delivery(Add(new Ent_Employee { name = "ТП " + mark }).id, region, good.id_good, 1000);
            Act(new KSPlansController(), admin, c => c.UpdateSalesPlans(region, good.id_good, 2, 1500, November));
            string regionName;
            using (var db = DashboardDB.Create())
            {
                regionName = db.Regions.Find(region).name;
            }

            // Grouped by good name, so the good's name is the groupId looked up; the
            // Contact_Region filter is matched by region name, which is why the name is read back
            // first.
            var row = Aggregates(Act(new PlanFactKSController(), admin, c => c.GetSubGroups(November, November.AddMonths(1).AddDays(-1), 2, 5, PeriodType.CalendarMonth,
                new KendoGroup { field = "Good_name" }, new[] { new KendoGroupFilter { field = "Contact_Region", value = regionName } }, null, false)), good.name);
            Assert.Equal(1500, Sum(row, "plan"));
            Assert.Equal(1000, Sum(row, "fact"));
        }

        // Сохранение плана региона заменяет прежний план месяца и пересчитывает итог месяца (строка без региона);
        // пользователь первого уровня видит только регионы своих фильтров.
        [Fact]
        public void Plan_SavedPerRegion_TotalRowRecomputed_FirstLevelSeesItsRegions()
        {
            // A random January between 2100 and 7099 keeps this month free of other runs' plans,
            // which the count of exactly 3 rows below relies on.
            var month = new DateTime(2100 + new Random().Next(5000), 1, 1);
            var north = Region();
            var south = Region();
            // North is saved twice: the 2000 replaces the 1000, so the total row is 2000 + 500 =
            // 2500 for sum, 10 + 5 = 15 for weight and 100 for profit. Margin stays null because
            // no plan sets it.
            Act(new PlanController(), admin, c => c.SavePlan(new Plan { region_id = north, month = month, sum = 1000, weight = 10 }));
            Act(new PlanController(), admin, c => c.SavePlan(new Plan { region_id = south, month = month, sum = 500, weight = 5, profit = 100 }));
            Act(new PlanController(), admin, c => c.SavePlan(new Plan { region_id = north, month = month, sum = 2000, weight = 10 }));

            using (var db = DashboardDB.Create())
            {
                var total = db.Plans.Single(el => el.month == month && el.region_id == null);
                Assert.Equal(new decimal?[] { 2500, 15, 100, null }, new[] { total.sum, total.weight, total.profit, total.margin });
                // Three rows: north, south and the region-less total, so the second north save did
                // not add a row.
                Assert.Equal(3, db.Plans.Count(el => el.month == month));
            }
            var rows = (JArray)Answer(Act(new PlanController(), admin, c => c.GetRegionRows(month)));
            Assert.Equal(2000, (decimal)rows.Single(el => (int)el["id"] == north)["sum"]);

            // A hierarchy-10 filter ties the user named by the mark to south only; with the
            // FirstHierarchyLevel role that user's list shrinks to that one region.
            Add(new MdxFilter { userName = mark, hierarchyId = 10, hierarchyValueId = south });
            rows = (JArray)Answer(Act(new PlanController(), User(mark, "FirstHierarchyLevel"), c => c.GetRegionRows(month)));
            Assert.Equal(new[] { south }, rows.Select(el => (int)el["id"]));
            // Asked with true, the nearest month is the following one.
            Assert.Equal(month.AddMonths(1), (DateTime)Answer(Act(new PlanController(), admin, c => c.GetNearMonthDate(month, true)))["value"]);
        }

        // План КС товара в регионе сохраняется за пользователем, план 0 удаляет его; регионы страницы - по фильтрам.
        [Fact]
        public void KSPlans_SavedListedAndDeletedByZero_RegionsByFilters()
        {
            // The plan is saved by a manager user named by the mark, so the stored userName is the
            // mark; it is read back by the administrator.
            var region = Region();
            var good = Good().id_good;
            Act(new KSPlansController(), User(mark, "manager"), c => c.UpdateSalesPlans(region, good, 6, 12.5m, November));
            var plan = Answer(Act(new KSPlansController(), admin, c => c.GetPlans(region, 6, November)))["goods"].Single(el => (int)el["id_good"] == good);
            Assert.Equal(12.5m, (decimal)plan["plan"]);
            Assert.Equal(mark, (string)plan["userName"]);

            // A zero plan removes the row rather than storing 0; checking by good id alone is
            // enough because the good belongs only to this test.
            Act(new KSPlansController(), admin, c => c.UpdateSalesPlans(region, good, 6, 0, November));
            using (var db = DashboardDB.Create())
            {
                Assert.False(db.KSPlans.Any(el => el.good_id == good));
            }

            Add(new MdxFilter { userName = mark, hierarchyId = 10, hierarchyValueId = region });
            // The page takes the indicator and a mid-month date as strings; the ViewBag month
            // comes back as the month's first day, and the region list holds only the user's
            // filtered region.
            var page = (ViewResult)Act(new KSPlansController(), User(mark, "manager"), c => c.Index("6", "2026-11-15"));
            Assert.Equal(new[] { region.ToString() }, ((SelectList)page.ViewBag.Regions).Select(el => el.Value));
            Assert.Equal(November, page.ViewBag.month);
        }

        // Ошибка матрицы КПР (месяц не разобран) на GET - JSON неудачи, а не исключение MVC.
        [Fact]
        public void SalesPlansKpi_FailureAnsweredToGet()
        {
            var controller = new SalesPlansKpiController();
            // -1 ids and a month string that is not a date make the KPI matrix fail.
            var result = Act(controller, admin, c => c.GetSalesPlans(-1, -1, "не дата", false));
            Assert.False((bool)Answer(result)["success"]);
            // Executing the result against the controller's own context is the actual check: the
            // test fails if serving the failure answer throws.
            result.ExecuteResult(controller.ControllerContext);
        }

        /// <summary>
        /// Книга .xlsx со строкой заголовков captions и строками rows.
        /// </summary>
        private static string Workbook(string[] captions, params object[][] rows)
        {
            // Column types are taken from the first row's values. Later rows must fit those types,
            // or be DBNull, which any column accepts. The empty-good row is third, so its column
            // is already typed string.
            var table = new DataTable();
            foreach (var value in rows[0])
            {
                table.Columns.Add("c" + table.Columns.Count, value.GetType());
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            // Copies the embedded template workbook to a new temp file with a GUID name; sheet 1
            // is then written into that copy and its path returned.
            var file = ResourceManager.CopyResourceToFile("Exports.Excel.BaseExcelWorkbook.xlsx", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx"));
            using (var reader = table.CreateDataReader())
            {
                ExcelWorkbookCreator.AddSheet1ToArchive(file, new SqlProviderExcelDataRowInfos(reader, captions, 0), "");
            }
            return file;
        }

        /// <summary>
        /// Ответ ImportExcel на загрузку файла workbook.
        /// </summary>
        private JToken Import(string workbook)
        {
            // Replaces the controller context with one whose HttpContext is the fake Upload. It
            // keeps the route data of the current context, so it must run inside the action lambda
            // after that context exists.
            return Answer(Act(new KSPlansExcelImportController(), admin, c =>
            {
                c.ControllerContext = new ControllerContext(new Upload(workbook), c.ControllerContext.RouteData, c);
                return c.ImportExcel();
            }));
        }

        // Строка известного товара и региона пишет планы показателей 2, 6, 25; неизвестный или пустой товар, месяц не
        // датой - проблема строки; файл без нужных колонок не импортируется.
        [Fact]
        public void KSPlansExcelImport_GoodRowWritten_UnknownGoodOrMonthReported_BadHeaderRefused()
        {
            var region = Region();
            var good = Good();
            string regionName;
            using (var db = DashboardDB.Create())
            {
                regionName = db.Regions.Find(region).name;
            }
            // Six headed columns; the import maps the sales sum to indicator 2, the weight to 6
            // and the gross profit to 25, as the stored plans below show.
            var captions = new[] { "Номенклатура", "Регион", "Месяц", "Вес, кг", "Сумма продаж, руб", "Валовая прибыль, руб" };
            var answer = Import(Workbook(captions,
                new object[] { good.name, regionName, November, 10.0, 1000.0, 300.0 },
                new object[] { "Нет такого " + mark, regionName, November, 1.0, 1.0, 1.0 },
                new object[] { DBNull.Value, regionName, November, 1.0, 1.0, 1.0 }));

            Assert.True((bool)answer["Success"]);
            Assert.Equal(new[] { 1, 0, 2, 3 }, answer["MessageInfo"].Select(el => (int)el));
            // Messages number data rows from 1 without the header, so the unknown good is row 2
            // and the empty good row 3.
            Assert.Equal(new[] { "Не найден товар или регион в 2 строке", "Не найден товар или регион в 3 строке" }, answer["Messages"].Select(el => (string)el));
            using (var db = DashboardDB.Create())
            {
                var plans = db.KSPlans.Where(el => el.good_id == good.id_good && el.region_id == region && el.month == November).ToDictionary(el => el.indicator_id, el => el.plan);
                Assert.Equal(new[] { 1000m, 10m, 300m }, new[] { plans[2], plans[6], plans[25] });
            }

            // A single-row book whose month is the text "ноябрь", so the column is typed string
            // and the row's date cannot be read.
            answer = Import(Workbook(captions, new object[] { good.name, regionName, "ноябрь", 20.0, 2000.0, 600.0 }));
            Assert.Equal(new[] { 0, 0, 1, 1 }, answer["MessageInfo"].Select(el => (int)el));
            Assert.Equal(new[] { "Не удалось получить значение даты в 1 строке" }, answer["Messages"].Select(el => (string)el));

            // Three columns with a differently named first caption are refused as a whole: Success
            // is false and nothing row-level is reported.
            answer = Import(Workbook(new[] { "Товар", "Регион", "Месяц" }, new object[] { good.name, regionName, November }));
            Assert.False((bool)answer["Success"]);
            Assert.Equal(new[] { "Сверьте столбцы с образцом" }, answer["Messages"].Select(el => (string)el));
        }

        /// <summary>
        /// Запрос с одним загруженным файлом; папка загрузок - временная.
        /// </summary>
        private class Upload : HttpContextBase
        {
            /// <summary>
            /// Overrides only Request and Server; any other HttpContextBase member still has the
            /// base behaviour, which throws NotImplementedException.
            /// </summary>
            private readonly UploadRequest _request;

            public Upload(string workbook)
            {
                _request = new UploadRequest(workbook);
            }

            public override HttpRequestBase Request
            {
                get { return _request; }
            }

            public override HttpServerUtilityBase Server
            {
                get { return new TempServer(); }
            }
        }

        /// <summary>
        /// Fake request whose only overridden member is Files, backed by one UploadFiles built for
        /// the workbook path.
        /// </summary>
        private class UploadRequest : HttpRequestBase
        {
            private readonly UploadFiles _files;

            public UploadRequest(string workbook)
            {
                _files = new UploadFiles(workbook);
            }

            public override HttpFileCollectionBase Files
            {
                get { return _files; }
            }
        }

        /// <summary>
        /// Enumeration yields the single key "file", and the indexer returns the same workbook for
        /// any name, so the controller sees exactly one upload whatever key it uses.
        /// </summary>
        private class UploadFiles : HttpFileCollectionBase
        {
            private readonly string _workbook;

            public UploadFiles(string workbook)
            {
                _workbook = workbook;
            }

            public override IEnumerator GetEnumerator()
            {
                return new[] { "file" }.GetEnumerator();
            }

            public override HttpPostedFileBase this[string name]
            {
                get { return new UploadFile(_workbook); }
            }
        }

        /// <summary>
        /// Posted file that reports a fixed .xlsx name and saves by copying the workbook. File.Copy
        /// without overwrite fails if the target path already exists.
        /// </summary>
        private class UploadFile : HttpPostedFileBase
        {
            private readonly string _workbook;

            public UploadFile(string workbook)
            {
                _workbook = workbook;
            }

            public override string FileName
            {
                get { return "планы.xlsx"; }
            }

            public override void SaveAs(string filename)
            {
                File.Copy(_workbook, filename);
            }
        }

        /// <summary>
        /// MapPath ignores the virtual path and answers the temp folder, so uploads are saved
        /// there.
        /// </summary>
        private class TempServer : HttpServerUtilityBase
        {
            public override string MapPath(string path)
            {
                return Path.GetTempPath();
            }
        }
    }
}
