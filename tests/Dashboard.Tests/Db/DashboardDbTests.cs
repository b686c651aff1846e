/*
 * Checks, against a MariaDB database through DashboardDB, queries that the data layer builds:
 * per-indicator sums of subordinates' plans from KPIVariantsDBManager, the lookup of a user's
 * access filters, stored-procedure output streamed by DataProvider, and TaskPost lookup by id.
 * Each test opens its own context with DashboardDB.Create. Names carry a random mark so that
 * lookups match only this run's rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Xunit;

namespace Dashboard.Tests.Db
{
    /// <summary>
    /// Запросы, которые строит код, через DashboardDB к MariaDB (db/mariadb.sh start и load).
    /// Каждый тест заводит свои строки с уникальной меткой.
    /// </summary>
    public class DashboardDbTests
    {
        /// <summary>
        /// Eight hex characters of a new Guid in "N" format, which has 32 hex digits and no dashes.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// One SaveChanges stores the employee together with a new Position; parentId makes the
        /// employee a subordinate of that chief, and the mark keeps userName unique across runs.
        /// </summary>
        private Employee AddEmployee(DashboardDB db, string userName, int? parentId = null)
        {
            var position = new Position { name = "Менеджер " + mark };
            var employee = new Employee { surname = "Иванов", name = userName, userName = userName + mark, Position = position, parent_id = parentId, isVisible = true };
            db.Employees.Add(employee);
            db.SaveChanges();
            return employee;
        }

        // Планы подчинённых по показателям за месяц (KPIVariantsDBManager.GetChildPlans): соединение, группировка, сумма.
        [Fact]
        public void ChildPlans_AreSummedPerIndicator()
        {
            using (var db = DashboardDB.Create())
            {
                var chief = AddEmployee(db, "chief");
                var first = AddEmployee(db, "first", chief.id);
                var second = AddEmployee(db, "second", chief.id);
                var kategory = new Kategory { Name = "Продажи " + mark };
                var rub = new IndicatorsByPeriodRpt { name = "Отгрузка, руб " + mark, Kategory = kategory };
                var kg = new IndicatorsByPeriodRpt { name = "Отгрузка, кг " + mark, Kategory = kategory };
                var month = new DateTime(2026, 2, 23);
                db.SalesPlans.Add(new SalesPlans { Employee = first, Indicator = rub, month = month, plan = 100.5m });
                db.SalesPlans.Add(new SalesPlans { Employee = second, Indicator = rub, month = month, plan = 200m });
                db.SalesPlans.Add(new SalesPlans { Employee = second, Indicator = kg, month = month, plan = 7m });
                // Twenty-eight days after the 23rd falls in the next month, so this 1000 must not
                // be counted. Rubles sum to 100.5 + 200 = 300.5; kilograms give only 7.
                db.SalesPlans.Add(new SalesPlans { Employee = second, Indicator = kg, month = month.AddDays(28), plan = 1000m });
                db.SaveChanges();

                // Keyed by indicator_id; ToDictionary throws if one indicator comes back twice, so
                // this also checks the grouping.
                var plans = new KPIVariantsDBManager(db, chief.id, month).GetChildPlans().ToDictionary(el => el.indicator_id, el => el.childPlan);

                Assert.Equal(2, plans.Count);
                Assert.Equal(300.5m, plans[rub.id]);
                Assert.Equal(7m, plans[kg.id]);
            }
        }

        // Фильтры доступа пользователя (MdxSecurityProvider: filters.Any()).
        [Fact]
        public void Filters_AreFoundByUserName()
        {
            using (var db = DashboardDB.Create())
            {
                var user = "user" + mark;
                Assert.False(db.mdxFilters.ByUserName(user).Any());
                // Stored in upper case while the lookup uses the mark's lower-case hex, so the
                // next assertion needs ByUserName to match regardless of case.
                db.mdxFilters.Add(new MdxFilter { userName = user.ToUpper(), hierarchyId = 10, hierarchyValueId = 1 });
                db.SaveChanges();
                Assert.True(db.mdxFilters.ByUserName(user).Any());
            }
        }

        // Справочник контактов для отчёта (SharedReportController.GetContacts): процедура отдаёт windows-1251, поток - UTF-8.
        [Fact]
        public void StoredToStream_WritesContactsAsUtf8()
        {
            using (var db = DashboardDB.Create())
            {
                db.Contacts.Add(new Contact { name = "Пекарня " + mark });
                db.SaveChanges();
            }
            var stream = new MemoryStream();
            // The returned length must equal the number of bytes written to the stream, as checked
            // below.
            var length = new DataProvider().StoredToStream(stream, "[rpt_GetContacts]", false);

            var text = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Equal(stream.Length, length);
            Assert.Contains("\"name\": \"Пекарня " + mark + "\"", text);
        }

        // Процедура с аргументами: значения параметров доходят до неё в их порядке.
        [Fact]
        public void StoredToStream_PassesTheParametersToTheProcedure()
        {
            using (var db = DashboardDB.Create())
            {
                // CREATE OR REPLACE lets repeated runs redefine the procedure; CAST AS BINARY
                // returns the concatenation as raw bytes, which are decoded as UTF-8 below.
                db.Database.ExecuteSqlCommand("CREATE OR REPLACE PROCEDURE tst_Concat(IN a VARCHAR(50), IN b VARCHAR(50)) SELECT CAST(CONCAT(a, b) AS BINARY)");
            }
            var stream = new MemoryStream();
            // One parameter name has "@" and one does not; both must reach the procedure in order,
            // which gives the mark followed by "-b".
            new DataProvider().StoredToStream(stream, "tst_Concat", false,
                new MySqlConnector.MySqlParameter("@a", mark), new MySqlConnector.MySqlParameter("b", "-b"));

            Assert.Equal(mark + "-b", Encoding.UTF8.GetString(stream.ToArray()));
        }

        // Пост задачи по id: нет такого - исключение, а не null.
        [Fact]
        public void TaskPostById_ThrowsWhenNoPostHasTheId()
        {
            // Assert.Throws requires exactly Exception, not a derived type, when the sequence is
            // empty.
            Assert.Throws<Exception>(() => new Dashboard.DB.Models.TaskPlanner.TaskPost[0].AsQueryable().GetById(1));
        }
    }
}
