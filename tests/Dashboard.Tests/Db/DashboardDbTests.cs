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
using Dashboard.DB.Models.TaskPlanner;
using Xunit;

namespace Dashboard.Tests.Db
{
    /// <summary>
    /// Запросы, которые строит код, через DashboardDB к MariaDB (db/mariadb.sh start и load).
    /// Каждый тест заводит свои строки с уникальной меткой.
    /// </summary>
    public class DashboardDbTests
    {
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        private Employee AddEmployee(DashboardDB db, string userName, int? parentId = null)
        {
            var position = new Position { name = "Менеджер " + mark };
            var employee = new Employee { surname = "Иванов", name = userName, userName = userName + mark, Position = position, parent_id = parentId, isVisible = true };
            db.Employees.Add(employee);
            db.SaveChanges();
            return employee;
        }

        // Список задач сотрудника, как его строит TasksController: ByUserName, ToViewModel, сортировка и страница.
        [Fact]
        public void Tasks_OfUser_AreJoinedWithLastPostsOrderedAndPaged()
        {
            using (var db = DashboardDB.Create())
            {
                var to = AddEmployee(db, "to");
                var other = AddEmployee(db, "other");
                var start = new DateTime(2026, 3, 2);
                var tasks = new List<Task>();
                foreach (var i in new[] { 3, 1, 2 })
                {
                    var task = new Task { CreationDate = start, Theme = "Задача " + i, employeeFrom_id = other.id, employeeTo_id = to.id };
                    task.CreateDefaultPost(start.AddDays(i));
                    db.Tasks.Add(task);
                    tasks.Add(task);
                }
                var foreign = new Task { CreationDate = start, Theme = "Чужая", employeeTo_id = other.id };
                foreign.CreateDefaultPost(start);
                db.Tasks.Add(foreign);
                db.SaveChanges();

                // Ключи, выданные базой, дошли до задач и их постов
                Assert.All(tasks, t => Assert.Equal(t.id, t.TaskPosts.Single().task_id));
                Assert.Equal(3, tasks.Select(t => t.id).Distinct().Count());

                var page = db.Tasks.ByUserName(new[] { to.userName }).ToViewModel(db.TaskPosts, db.Contacts)
                    .OrderBy(t => t.PlannedDate).Skip(1).Take(2).ToList();

                Assert.Equal(new[] { "Задача 2", "Задача 3" }, page.Select(t => t.Theme));
                Assert.All(page, t => Assert.Equal(to.userName, t.To.userName));
                Assert.All(page, t => Assert.Equal((int)TaskStates.Open, t.State.id));
            }
        }

        // Закрытие задачи (TasksController.CloseTask): задача с постами (Include), обновление прежнего поста и новый пост.
        [Fact]
        public void Task_Closed_GetsClosedLastPost()
        {
            int taskId, closerId;
            using (var db = DashboardDB.Create())
            {
                var employee = AddEmployee(db, "closer");
                closerId = employee.id;
                var task = new Task { CreationDate = new DateTime(2026, 3, 2), Theme = "Закрыть", employeeTo_id = closerId };
                task.CreateDefaultPost(new DateTime(2026, 3, 9));
                db.Tasks.Add(task);
                db.SaveChanges();
                taskId = task.id;
            }
            using (var db = DashboardDB.Create())
            {
                var task = db.Tasks.ById(taskId);
                db.TaskPosts.Add(task.CloseTask(closerId));
                db.SaveChanges();
            }
            using (var db = DashboardDB.Create())
            {
                var posts = db.TaskPosts.ByTaskId(taskId).OrderBy(p => p.id).ToList();
                Assert.Equal(new[] { false, true }, posts.Select(p => p.IsLastPost));
                Assert.Equal((int)TaskStates.Closed, posts[1].taskState_id);
                Assert.Equal(new DateTime(2026, 3, 9), posts[1].PlannedDate);
            }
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
                db.SalesPlans.Add(new SalesPlans { Employee = second, Indicator = kg, month = month.AddDays(28), plan = 1000m });
                db.SaveChanges();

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
            var length = new DataProvider().StoredToStream(stream, "[rpt_GetContacts]", false);

            var text = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Equal(stream.Length, length);
            Assert.Contains("\"name\": \"Пекарня " + mark + "\"", text);
        }
    }
}
