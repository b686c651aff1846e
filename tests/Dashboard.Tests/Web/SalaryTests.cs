/*
 * Exercises salary motivation through SalesSalaryController and GeneralStatementController against
 * the database. Each test instance builds its own KpiData set and an accountant role that holds a
 * right on the motivation-calculation module. Each test then seeds employees, plans, deliveries
 * and salaries through DashboardDB before calling controller actions. Salary runs an action as the
 * accountant and parses its string result as JSON, and the assertions check that JSON or rows
 * reread from the database. Months come from OpenMonth, so the data lands in the month the tests
 * may recalculate, while two production months back counts as closed.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Newtonsoft.Json.Linq;
using SystemExt;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Мотивация сотрудника, штрафы и премии, общая ведомость через контроллеры с MariaDB и кубом.
    /// </summary>
    [Collection("System.Web")]
    public class SalaryTests
    {
        // Пересчитывать можно месяц, начавшийся в этом календарном месяце (MotivationCalcPeriod тестов - 0).
        private static readonly DateTime open = OpenMonth();

        /// <summary>
        /// Test data from KpiData: the Mark suffix, the indicator, the variant and the employee
        /// factory that every test here uses.
        /// </summary>
        private readonly KpiData data;
        private readonly string accountant;

        public SalaryTests()
        {
            using (var db = DashboardDB.Create())
            {
                data = new KpiData(db);
                // xUnit builds a new instance for every test, so this runs before each one. The
                // role name carries data.Mark, so the right granted below belongs to this instance
                // alone.
                accountant = "Бухгалтер" + data.Mark;
                // Without this row the accountant is refused in the same way as the employee in
                // Changes_WithoutEditRightOrOutsideWindow_AreRefused. The right value is used as
                // stored.
                db.ModulesRights.Add(new ModulesRight { role = accountant, module_id = db.Modules.Single(el => el.name == "РасчетМотивации").id, right = 15 });
                db.SaveChanges();
            }
        }

        private static DateTime OpenMonth()
        {
            // Takes the production month that holds the first day of the current calendar month.
            // If that month started in an earlier calendar month, the following production month
            // is taken, so the result begins in this calendar month.
            var month = DateTime.Today.BeginOfMonth().BeginProductionMonth();
            return month.Month == DateTime.Today.Month ? month : month.NextProductionMonth();
        }

        private JToken Salary(Func<SalesSalaryController, string> action)
        {
            // The action's string is wrapped in a ContentResult so that WebActions.Act can run it
            // as the accountant and KpiData.Json can read the content as JSON.
            return KpiData.Json(WebActions.Act(new SalesSalaryController(), WebActions.User(accountant), c => new ContentResult { Content = action(c) }));
        }

        private static Salary AddSalary(DashboardDB db, Employee employee, DateTime month, decimal staticPart, decimal bonusPart)
        {
            // amount starts equal to staticPart, so a seeded salary totals only its fixed part
            // until the controller recalculates it.
            var salary = new Salary { employee_id = employee.id, month = month, staticPart = staticPart, bonusPart = bonusPart, amount = staticPart };
            db.Salary.Add(salary);
            db.SaveChanges();
            return salary;
        }

        // Новая зарплата месяца берет части прошлого месяца; премия по показателю - от плана, факта месяца и прошлого.
        [Fact]
        public void GetSalary_CopiesPartsAndCalculatesBonusFromPlanAndFacts()
        {
            Employee employee;
            using (var db = DashboardDB.Create())
            {
                employee = data.Employee(db, "Продавец", null, open);
                // Sets the variant value and a plan of 4000 for the open month. With current
                // deliveries of 1000 + 2000 = 3000, the expected factPercent is 3000 / 4000 = 75.
                db.KpiMatrix.Add(new KpiMatrix { indicator_id = data.Indicator.id, variant_id = data.Variant.id, month = open, value = 100 });
                db.SalesPlans.Add(new SalesPlans { employee_id = employee.id, indicator_id = data.Indicator.id, month = open, plan = 4000 });
                // The previous month's parts, 30000 and 10000, are what GetSalary is expected to
                // copy into the new salary.
                AddSalary(db, employee, open.PrevProductionMonth(), 30000, 10000);
                data.Deliveries(db, employee, open.AddDays(2), 1000, 2000);
                // The previous month's fact of 2000, reported back as factPrev.
                data.Deliveries(db, employee, open.PrevProductionMonth().AddDays(2), 2000);
            }

            // The first call creates the salary. Its flags and copied parts are read from this
            // answer, before SetPayedMaxPercent changes anything.
            var created = Salary(c => c.GetSalary(employee.id, KpiData.Month(open)));
            var id = (int)created["salary"]["id"];
            // Raises the payed maximum for the indicator to 120, so the second GetSalary returns
            // the recalculated bonus.
            WebActions.Act(new SalesSalaryController(), WebActions.User(accountant), c => { c.SetPayedMaxPercent(id, data.Indicator.id, 120); return null; });
            var salary = Salary(c => c.GetSalary(employee.id, KpiData.Month(open)))["salary"];

            Assert.True((bool)created["isNeedRecalculate"] && (bool)created["canEditSalary"]);
            Assert.Equal(new[] { 30000m, 10000m }, new[] { (decimal)created["salary"]["staticPart"], (decimal)created["salary"]["bonusPart"] });
            var bonus = salary["bonusDetails"].Single();
            // charge 5000 is payedPercent 50 of the copied bonusPart 10000. amount 35000 is
            // staticPart 30000 plus that charge.
            Assert.Equal(new[] { 4000m, 3000m, 75m, 2000m, 50m, 5000m },
                new[] { "plan", "factCurrent", "factPercent", "factPrev", "payedPercent", "charge" }.Select(el => (decimal)bonus[el]));
            Assert.Equal(new[] { 5000m, 35000m }, new[] { (decimal)salary["bonusPartCalculates"], (decimal)salary["amount"] });
        }

        // Вне окна MotivationCalcPeriod части не сохраняются и зарплата не заводится.
        [Fact]
        public void Recalculation_OutsideWindow_IsRefused()
        {
            // Two production months before the open one lies outside the recalculation window.
            var closed = open.PrevProductionMonth().PrevProductionMonth();
            Employee employee;
            Salary salary;
            using (var db = DashboardDB.Create())
            {
                employee = data.Employee(db, "Продавец", null, closed);
                data.Deliveries(db, employee, closed);
                salary = AddSalary(db, employee, closed, 100, 0);
            }

            // If accepted, the 999 values would replace staticPart 100; the database read below
            // shows they were not stored.
            var saved = Salary(c => c.SaveSalaryParts(salary.id, 999, 999));
            // This month has no salary. A refused creation is answered with salary id 0.
            var other = Salary(c => c.GetSalary(employee.id, KpiData.Month(closed.PrevProductionMonth())));

            Assert.False((bool)saved["isNeedRecalculate"]);
            Assert.Equal(0, (int)other["salary"]["id"]);
            using (var db = DashboardDB.Create())
            {
                Assert.Equal(100m, db.Salary.Where(el => el.employee_id == employee.id).Select(el => el.staticPart).Single());
            }
        }

        // Штраф (минус) и премия (плюс) входят в итог; правка и удаление его пересчитывают.
        [Fact]
        public void FinesAndRewards_ChangeTheTotal()
        {
            Salary salary;
            using (var db = DashboardDB.Create())
            {
                var employee = data.Employee(db, "Продавец", null, open);
                data.Deliveries(db, employee, open);
                salary = AddSalary(db, employee, open, 30000, 0);
            }

            // Fines are signed: -500 lowers the total and 1000 raises it.
            Salary(c => c.AddSalaryFine(salary.id, "Опоздание", -500));
            var both = Salary(c => c.AddSalaryFine(salary.id, "Премия", 1000))["salary"];
            // Ids are taken in the order finesDetails lists them. The expected totals assume
            // fines[0] is the -500 entry.
            var fines = both["finesDetails"].Select(el => (int)el["id"]).ToArray();
            var edited = Salary(c => c.EditSalaryFine(fines[0], "Опоздание", -700))["salary"];
            var deleted = Salary(c => c.DeleteSalaryFine(fines[1]))["salary"];

            // 30000 - 500 + 1000 = 30500 with finesSum 500. Editing to -700 gives 30000 - 700 +
            // 1000 = 30300, and deleting the 1000 leaves 29300.
            Assert.Equal(new[] { 30500m, 500m }, new[] { (decimal)both["amount"], (decimal)both["finesSum"] });
            Assert.Equal(30300m, (decimal)edited["amount"]);
            Assert.Equal(29300m, (decimal)deleted["amount"]);
        }

        // Без права РасчетМотивации штрафы, максимумы и флаги показателей не меняются, части не копируются; штраф в
        // закрытом месяце не добавляется и с правом.
        [Fact]
        public void Changes_WithoutEditRightOrOutsideWindow_AreRefused()
        {
            var closed = open.PrevProductionMonth().PrevProductionMonth();
            Employee employee;
            Salary salary, old;
            SalaryFines fine;
            using (var db = DashboardDB.Create())
            {
                employee = data.Employee(db, "Продавец", null, open);
                data.Deliveries(db, employee, open);
                // The previous month's salary carries payedMax 150, so a copy that went through
                // would change the current parameter from 100.
                var prev = AddSalary(db, employee, open.PrevProductionMonth(), 100, 0);
                salary = AddSalary(db, employee, open, 100, 0);
                old = AddSalary(db, employee, closed, 100, 0);
                fine = db.SalaryFines.Add(new SalaryFines { salary_id = salary.id, fineName = "Опоздание", fineValue = -500 });
                db.SalaryIndicatorParametrs.Add(new SalaryIndicatorParametrs { salary_id = prev.id, indicator_id = data.Indicator.id, payedMax = 150 });
                db.SalaryIndicatorParametrs.Add(new SalaryIndicatorParametrs { salary_id = salary.id, indicator_id = data.Indicator.id, payedMax = 100 });
                db.SaveChanges();
            }
            var indicator = data.Indicator.id;

            // The employee acts as himself with role manager and no motivation right. Each call's
            // result is ignored, and only the stored rows are checked.
            WebActions.Act(new SalesSalaryController(), WebActions.User(employee.userName, "manager"), c =>
            {
                c.AddSalaryFine(salary.id, "Премия", 1000);
                c.EditSalaryFine(fine.id, "Опоздание", -1);
                c.CopySalaryPartsByPrevMonths(salary.id);
                c.SetPayedMaxPercent(salary.id, indicator, 5);
                c.SetToLower(indicator, salary.id, true);
                c.DeleteSalaryFine(fine.id);
                return null;
            });
            // The accountant has the right, but old lies in a closed month, so this fine must not
            // be stored either.
            Salary(c => c.AddSalaryFine(old.id, "Премия", 1000));

            using (var db = DashboardDB.Create())
            {
                // Only the seeded -500 fine remains across both salaries: the 1000 additions, the
                // -1 edit and the deletion were all refused.
                Assert.Equal(new[] { -500m }, db.SalaryFines.Where(el => el.salary_id == salary.id || el.salary_id == old.id).Select(el => el.fineValue).ToArray());
                var parameter = db.SalaryIndicatorParametrs.Single(el => el.salary_id == salary.id);
                // Neither the 5 from SetPayedMaxPercent nor the copied 150 reached the parameter.
                Assert.Equal(100m, parameter.payedMax);
                Assert.False(parameter.toLower);
                Assert.Equal(100m, db.Salary.Single(el => el.id == salary.id).amount);
            }
        }

        // Ведомость месяца: руководитель видит свое поддерево, подчиненный - себя, директор - всех.
        [Fact]
        public void GeneralStatement_LimitedToUsersSubtree()
        {
            // A fixed month apart from the open month the other tests fill.
            var month = new DateTime(2031, 3, 10).BeginProductionMonth();
            Employee director, manager, seller;
            using (var db = DashboardDB.Create())
            {
                director = data.Employee(db, "Директор", null, month);
                manager = data.Employee(db, "Руководитель", director, month);
                seller = data.Employee(db, "Продавец", manager, month);
                foreach (var employee in new[] { director, manager, seller })
                {
                    // An amount of 1000 times the id gives each row a distinct value; only the ids
                    // are compared.
                    AddSalary(db, employee, month, 1000 * employee.id, 0);
                }
            }
            // Rows are cut down to these three ids, so salaries left in the shared database by
            // other runs do not affect the result.
            Func<Employee, string, int[]> rows = (user, role) => KpiData.Json(WebActions.Act(new GeneralStatementController(), WebActions.User(user.userName, role),
                c => c.GetGridRows(KpiData.Month(month)))).Select(el => (int)el["id"]).Intersect(new[] { director.id, manager.id, seller.id }).OrderBy(el => el).ToArray();

            Assert.Equal(new[] { seller.id }, rows(seller, "manager"));
            Assert.Equal(new[] { manager.id, seller.id }, rows(manager, "manager"));
            Assert.Equal(new[] { director.id, manager.id, seller.id }, rows(director, "Director"));
        }
    }
}
