using System;
using System.Linq;
using System.Threading.Tasks;
using Dashboard.Controllers.PlanFactReport;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Models;
using Dashboard.Views.PlanFactReport;
using OLAP.Mdx.Common;
using SystemExt;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// План-факт по сотрудникам (PlanFactReport/GetSubGroups): месяцы плана по роли сотрудника, разбиение плана
    /// по периодам, поиск сотрудников.
    /// </summary>
    [Collection("System.Web")]
    public class PlanFactPeriodCalcFabricTests
    {
        // Менеджер планирует по производственным месяцам, руководители - по календарным; другая роль - ошибка.
        [Fact]
        public void IdentifyPlanType_ByRole()
        {
            Assert.Equal(TypePlan.Production, PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Manager));
            Assert.Equal(TypePlan.Calendar, PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Director));
            Assert.Throws<ArgumentException>(() => PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Accountant));
        }

        // Неделя плана по 10 в день: диапазон по ее конец - одна строка; неделя за концом плана - строка 0, без зацикливания.
        [Fact]
        public void ByPeriods_OneRowPerPeriodOfTheRange_NoPlanAfterThePlansEnd()
        {
            var start = new DateTime(2026, 11, 2);
            var plan = new[] { new ElementaryPlan { Date = start, CountDayInThisPeriod = 7, PlanByDay = 10 } };
            var byWeek = DetermineThePeriod.DeterminePeriod(PeriodType.Week);

            Assert.Equal(new[] { "0|70" }, byWeek.ByPeriods(new Range<DateTime>(start, start.AddDays(6)), 1, plan).Select(el => el.dateIndex + "|" + el.value));
            var twoWeeks = Task.Run(() => byWeek.ByPeriods(new Range<DateTime>(start, start.AddDays(13)), 1, plan));
            Assert.True(twoWeeks.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "0|70", "1|0" }, twoWeeks.Result.Select(el => el.dateIndex + "|" + el.value));
        }

        // Поиск, не нашедший никого под корневым сотрудником, - успешный ответ без сотрудника.
        [Fact]
        public void FindEmployees_NothingFound_AnswersSuccessWithoutEmployee()
        {
            var mark = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var db = DashboardDB.Create())
            {
                var position = db.Positions.Add(new Position { name = "Менеджер " + mark });
                db.Employees.Add(new Employee { surname = "Петров" + mark, name = "Петр", userName = "tp" + mark, Position = position, isVisible = true, treeKey = mark });
                db.SaveChanges();
            }

            var found = Answer(Act(new PlanFactReportController(), User("tp" + mark, "manager"), c => c.FindEmployees("нет" + mark, new DateTime(2026, 11, 1))));
            Assert.Equal("True|", found["success"] + "|" + found["employee"]);
        }
    }
}
