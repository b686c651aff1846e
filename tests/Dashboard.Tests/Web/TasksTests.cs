/*
 * Drives TasksController and the task-notification path against the database. Each instance
 * creates an author and an addressee who share a new position. Helpers create tasks through the
 * controller or directly, post answers as a given user and reread posts in id order, so tests can
 * compare what the controller returns with what is stored. The notification test replaces the
 * SignalR connection manager in GlobalHost with Pages, which records each client call as user,
 * method and argument. The hub's OnConnected must run first so the user's connection is known, and
 * the previous manager is restored afterward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.TaskPlanner;
using Dashboard.Hub;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Newtonsoft.Json.Linq;
using Notifiers.Core;
using Reactive.Controllers;
using Reactive.Providers.Notifications;
using Xunit;
using Task = Dashboard.DB.Models.TaskPlanner.Task;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Задачи (TasksController) с MariaDB: сотрудники с метками теста, действия в запросе их пользователей; уведомления о
    /// задачах - подключённым к NotificationHub пользователям.
    /// </summary>
    [Collection("System.Web")]
    public class TasksTests
    {
        /// <summary>
        /// A random suffix that keeps the user names, themes and position of this instance apart in
        /// the shared database.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Created for each test instance; SaveChanges fills their ids, which every helper uses.
        /// </summary>
        private readonly Employee author, addressee;

        public TasksTests()
        {
            using (var db = DashboardDB.Create())
            {
                var position = new Position { name = "Менеджер " + mark };
                // The list test expects EmployeeFromName as surname then name.
                author = new Employee { surname = "Петров", name = "Пётр", userName = "a" + mark, Position = position, isVisible = true };
                addressee = new Employee { surname = "Иванов", name = "Иван", userName = "b" + mark, Position = position, isVisible = true };
                db.Employees.Add(author);
                db.Employees.Add(addressee);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Runs the action in a request from the employee's user with the given role and casts the
        /// result. A result of another type throws InvalidCastException.
        /// </summary>
        private static T As<T>(Employee employee, Func<TasksController, ActionResult> action, string role = "manager") where T : ActionResult
        {
            return (T)WebActions.Act(new TasksController(), WebActions.User(employee.userName, role), action);
        }

        // Файл поста: содержимое, имя и тип.
        private class PostedFile : HttpPostedFileBase
        {
            /// <summary>
            /// The bytes the controller receives as the uploaded file.
            /// </summary>
            private readonly byte[] content;

            public PostedFile(byte[] content)
            {
                this.content = content;
            }

            /// <summary>
            /// Comes from the byte array, so it is the length compared with MaxTaskFileSize.
            /// </summary>
            public override int ContentLength => content.Length;
            public override string FileName => "отчёт.txt";
            public override string ContentType => "text/plain";
            /// <summary>
            /// Returns a new stream on each read, so the controller can read the content more than
            /// once from the start.
            /// </summary>
            public override Stream InputStream => new MemoryStream(content);
        }

        // Задача автора адресату (CreateTask, без файла); её id.
        private int CreateTask(DateTime plannedDate)
        {
            As<JsonResult>(author, c => c.CreateTask(new TaskViewModel { Theme = "Задача " + mark, PlannedDate = plannedDate, employeeTo_id = addressee.id }, null));
            using (var db = DashboardDB.Create())
            {
                // The largest id among the addressee's tasks, taken to be the one just created by
                // the call above.
                return db.Tasks.Where(t => t.employeeTo_id == addressee.id).Max(t => t.id);
            }
        }

        private ActionResult Post(Employee from, int taskId, HttpPostedFileBase file)
        {
            // The answer moves the task to InWork with a planned date three days ahead, so the
            // past-date check passes.
            var post = new TaskPost { task_id = taskId, taskState_id = (int)TaskStates.InWork, PlannedDate = DateTime.Now.AddDays(3), Body = "Ответ " + mark };
            return As<ActionResult>(from, c => c.CreateTaskPost(post, file));
        }

        private static TaskPost[] Posts(int taskId)
        {
            using (var db = DashboardDB.Create())
            {
                // Ordered by id: index 0 is the task's first post, and later entries are answers.
                return db.TaskPosts.ByTaskId(taskId).OrderBy(p => p.id).ToArray();
            }
        }

        [Fact]
        public void Task_CreatedForAddressee_ListedToHim_AnsweredWithFile_FileComesBack()
        {
            var file = new byte[] { 1, 2, 3, 250 };
            // Created with a file, which the first post keeps.
            var created = As<JsonResult>(author, c => c.CreateTask(new TaskViewModel { Theme = "Позвонить " + mark, PlannedDate = DateTime.Now.AddDays(2), employeeTo_id = addressee.id }, new PostedFile(file)));
            var taskId = (int)WebActions.Answer(created)["newTaskId"];

            // With this filter the addressee sees the new task and the author does not.
            var filters = new TaskFilters { TaskStateFilter = 1 };
            Func<TasksController, ActionResult> list = c => c.GetAllTasksForKendoGrid(new DataSourceRequest { Page = 1, PageSize = 100 }, filters);
            Assert.Contains(WebActions.Rows(As<JsonResult>(addressee, list)), t => (int)t["id"] == taskId && (string)t["EmployeeFromName"] == "Петров Пётр");
            Assert.DoesNotContain(WebActions.Rows(As<JsonResult>(author, list)), t => (int)t["id"] == taskId);

            Assert.IsType<JsonResult>(Post(addressee, taskId, new PostedFile(new byte[] { 7 })));
            var tape = As<PartialViewResult>(addressee, c => c.GetTaskPosts(taskId));
            Assert.Equal("TaskPostsTape", tape.ViewName);
            // The tape holds the opening post in state Open and the answer in InWork, in that
            // order.
            Assert.Equal(new[] { (int)TaskStates.Open, (int)TaskStates.InWork }, ((IEnumerable<TaskPost>)tape.Model).Select(p => p.taskState_id));
            Assert.True((bool)tape.ViewData["userCanDeletePosts"]);

            var posts = Posts(taskId);
            // posts[0] returns the file sent with CreateTask, name included. The author may also
            // read the file on the addressee's answer.
            var first = As<FileContentResult>(addressee, c => c.GetAttachedFile(posts[0].id));
            Assert.Equal(file, first.FileContents);
            Assert.Equal("отчёт.txt", first.FileDownloadName);
            Assert.Equal(new byte[] { 7 }, As<FileContentResult>(author, c => c.GetAttachedFile(posts[1].id)).FileContents);
        }

        // Задача, не поставленная пользователю и не им: ни ленты, ни файла, ни нового поста.
        [Fact]
        public void OthersTask_PostsFileAndNewPost_AreRefused()
        {
            var created = As<JsonResult>(author, c => c.CreateTask(new TaskViewModel { Theme = "Чужая " + mark, PlannedDate = DateTime.Now.AddDays(2), employeeTo_id = addressee.id }, new PostedFile(new byte[] { 1 })));
            var taskId = (int)WebActions.Answer(created)["newTaskId"];
            // Shares the position but is neither the author nor the addressee of the task.
            var stranger = new Employee { surname = "Сидоров", name = "Сидор", userName = "c" + mark, position_id = author.position_id, isVisible = true };
            using (var db = DashboardDB.Create())
            {
                db.Employees.Add(stranger);
                db.SaveChanges();
            }

            Assert.Equal("Error", As<PartialViewResult>(stranger, c => c.GetTaskPosts(taskId)).ViewName);
            // For a foreign task, GetAttachedFile gives null instead of a file.
            Assert.Null(As<ActionResult>(stranger, c => c.GetAttachedFile(Posts(taskId)[0].id)));
            // A partial view rather than JSON means the post was refused; the count below shows
            // nothing was stored.
            Assert.IsType<PartialViewResult>(Post(stranger, taskId, null));
            Assert.Single(Posts(taskId));
        }

        [Fact]
        public void Post_WithFileOverConfiguredSize_IsRefusedWithItsMessage()
        {
            var taskId = CreateTask(DateTime.Now.AddDays(2));
            int max;
            using (var db = DashboardDB.Create())
            {
                // The limit is read from configuration, so the test follows whatever size is set.
                max = int.Parse(Models.ConfigurationValueExt.ConfigurationValue(db, ConfigurationFields.MaxTaskFileSize));
            }

            // One byte over the limit is refused with the form view and an AttachedFile error. A
            // file of exactly max bytes is accepted below, so the limit is inclusive.
            var refused = (PartialViewResult)Post(addressee, taskId, new PostedFile(new byte[max + 1]));
            Assert.Equal("CreateTaskPostFormHorizontal", refused.ViewName);
            Assert.Equal("Максимальный размер файла 10Мб.", refused.ViewData.ModelState["AttachedFile"].Errors.Single().ErrorMessage);
            Assert.Single(Posts(taskId));
            Assert.IsType<JsonResult>(Post(addressee, taskId, new PostedFile(new byte[max])));
        }

        [Fact]
        public void Post_IsDeletedOnlyByItsAuthor()
        {
            var taskId = CreateTask(DateTime.Now.AddDays(2));
            Post(addressee, taskId, null);
            // Index 1 is the addressee's answer, after the opening post.
            var answerId = Posts(taskId)[1].id;

            Assert.Equal("Error", As<PartialViewResult>(author, c => c.DeleteTaskPost(answerId)).ViewName);
            Assert.Equal(2, Posts(taskId).Length);

            Assert.Equal("Success", As<PartialViewResult>(addressee, c => c.DeleteTaskPost(answerId)).ViewName);
            // Once the answer is gone, the opening post is marked as the last post again.
            Assert.True(Posts(taskId).Single().IsLastPost);
        }

        // Не администратору фильтры действия, как их вызывает MVC, отвечают 401, и задача остаётся.
        [Fact]
        public void CloseAndDelete_OnlyForAdministrator()
        {
            var taskId = CreateTask(DateTime.Now.AddDays(2));
            // Права на модуль Tasks (фильтр DynamicPermission) - по имени пользователя, как роль.
            using (var db = DashboardDB.Create())
            {
                db.ModulesRights.Add(new ModulesRight { role = author.userName, module_id = db.Modules.Single(m => m.name == "Tasks").id, right = 15 });
                db.SaveChanges();
            }
            foreach (var action in new[] { "CloseTask", "DeleteTask" })
            {
                var controller = new TasksController();
                WebActions.Act(controller, WebActions.User(author.userName, "manager"), c =>
                {
                    c.RouteData.Values["task_id"] = taskId;
                    // InvokeAction runs the action's filters the way MVC does, unlike a direct
                    // call. The task id is placed in route data for the invoker to bind.
                    new ControllerActionInvoker().InvokeAction(c.ControllerContext, action);
                    return null;
                });
                // Each refusal shows as 401 on the response, and the task keeps its Open state.
                Assert.Equal(401, controller.Response.StatusCode);
            }
            Assert.Equal((int)TaskStates.Open, Posts(taskId).Single().taskState_id);

            // Called directly with role Administrator, so no filters run and the action itself
            // closes the task.
            Assert.Equal("Success", As<PartialViewResult>(author, c => c.CloseTask(taskId), "Administrator").ViewName);
            Assert.Equal((int)TaskStates.Closed, Posts(taskId).Single(p => p.IsLastPost).taskState_id);
            Assert.Equal("Success", As<PartialViewResult>(author, c => c.DeleteTask(taskId), "Administrator").ViewName);
            // Deleting the task removes all its posts.
            Assert.Empty(Posts(taskId));
        }

        // Задача сотруднику to с первым постом на plannedDate и, если задан, следующим постом в состоянии next на nextDate.
        private int AddTask(Employee to, DateTime plannedDate, TaskStates? next = null, DateTime nextDate = default(DateTime))
        {
            using (var db = DashboardDB.Create())
            {
                var task = new Task { CreationDate = DateTime.Now, Theme = "Уведомление " + mark, employeeFrom_id = author.id, employeeTo_id = to.id };
                // The default post holds plannedDate. The task is saved first, so the optional
                // second post is added to a stored task.
                task.CreateDefaultPost(plannedDate);
                db.Tasks.Add(task);
                db.SaveChanges();
                if (next != null)
                {
                    var post = new TaskPost { taskState_id = (int)next, PlannedDate = nextDate, Body = "" };
                    // The second post carries the new state and date.
                    task.AddNewPost(post);
                    db.TaskPosts.Add(post);
                    db.SaveChanges();
                }
                return task.id;
            }
        }

        // Поставщики, на которых Global.asax подписывает рассылку, и уведомление выгрузки Excel (SignalRCustomSender):
        // вызовы доходят до клиентов NotificationHub тех пользователей, чьи подключения записал его OnConnected.
        [Fact]
        public void DueAndOverdueTasks_AndExcelNotice_GoToClientsOfConnectedUser()
        {
            var now = DateTime.Now;
            // A task due in 57 minutes is expected in the before-notification; tomorrow's task is
            // not.
            var due = AddTask(addressee, now.AddMinutes(57));
            var overdue = AddTask(addressee, now.AddHours(-1));
            // Planned for tomorrow but moved to InWork with a date three hours ago, so its last
            // post makes it overdue.
            var overdueInWork = AddTask(addressee, now.AddDays(1), TaskStates.InWork, now.AddHours(-3));
            // Без уведомлений: закрытая после срока, на завтра, перенесённая на послезавтра, задача неподключённого.
            AddTask(addressee, now.AddHours(-2), TaskStates.Closed);
            AddTask(addressee, now.AddDays(1));
            AddTask(addressee, now.AddHours(-1), TaskStates.Open, now.AddDays(2));
            AddTask(author, now.AddHours(-1));

            // Registers the application's types before the providers and the sender below are
            // used.
            MvcApplication.RegisterTypes();
            var pages = new Pages();
            // Saved before the replacement, so finally can put it back for other tests.
            var previous = GlobalHost.ConnectionManager;
            GlobalHost.DependencyResolver.Register(typeof(IConnectionManager), () => pages);
            // OnConnected records the addressee's connection. The author never connects, so his
            // overdue task sends nothing.
            var hub = new NotificationHub { Context = new Caller(addressee.userName) };
            hub.OnConnected().Wait();
            try
            {
                // Each provider is polled every 200 ms.
                NotificationManager.Subscribe(new BeforeNotificationDataProvider(60, 5), "showBeforeNotification", TimeSpan.FromMilliseconds(200));
                NotificationManager.Subscribe(new OverdueNotificationDataProvider(), "showOverdueNotification", TimeSpan.FromMilliseconds(200));
                var notice = new CustomSignalRNotificationOptions(addressee.userName);
                notice.AddNotification(new CustomSignalRNotification { typeNotif = SignalRNotificationType.info, text = "Выгрузка готова" });
                new SignalRCustomSender().Send(notice);
                // Waits up to 100 × 100 ms = 10 s, until the before, overdue and notice methods
                // have each been called.
                for (var i = 0; i < 100 && pages.Methods().Length < 3; i++)
                {
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // Disconnecting and restoring run even if a step above throws, so GlobalHost is
                // not left pointing at Pages.
                hub.OnDisconnected(true).Wait();
                GlobalHost.DependencyResolver.Register(typeof(IConnectionManager), () => previous);
            }

            var calls = pages.Calls.ToArray();
            // Every recorded call went to the addressee's page.
            Assert.All(calls, c => Assert.Equal(addressee.userName, c.Item1));
            Assert.Equal(new[] { due }, calls.First(c => c.Item2 == "showBeforeNotification").Item3.Select(n => (int)n["Id"]));
            var overdueSent = calls.First(c => c.Item2 == "showOverdueNotification").Item3;
            // all is 2: the open overdue task and the one moved to InWork. The closed, rescheduled
            // and author's tasks are left out.
            Assert.Equal(2, (int)overdueSent["all"]);
            Assert.Equal(new[] { overdue, overdueInWork }, overdueSent["resultCollection"].Select(n => (int)n["id"]));
            Assert.Equal("info", (string)calls.First(c => c.Item2 == "showNotification").Item3.Single()["type"]);
        }

        // Подключение к хабу пользователя userName.
        private class Caller : HubCallerContext
        {
            private readonly string userName;

            public Caller(string userName)
            {
                this.userName = userName;
            }

            /// <summary>
            /// The connection id follows from userName, so connecting and disconnecting refer to
            /// the same connection.
            /// </summary>
            public override string ConnectionId => "connection-" + userName;
            public override IPrincipal User => WebActions.User(userName);
        }

        // Клиенты хабов вместо SignalR в GlobalHost: вызов метода страницы пользователя записывается (пользователь, метод,
        // аргумент в JSON).
        private class Pages : IConnectionManager, IHubContext, IHubConnectionContext<object>
        {
            /// <summary>
            /// Filled from notification threads as well as the test thread, so Methods and
            /// Page.Invoke lock it.
            /// </summary>
            public readonly List<Tuple<string, string, JToken>> Calls = new List<Tuple<string, string, JToken>>();

            /// <summary>
            /// Distinct method names called so far; the wait loop stops at three.
            /// </summary>
            public string[] Methods()
            {
                lock (Calls)
                {
                    return Calls.Select(c => c.Item2).Distinct().ToArray();
                }
            }

            /// <summary>
            /// GetHubContext, Clients and User route hub calls to a Page. The other members throw
            /// NotSupportedException, so any other route fails the test.
            /// </summary>
            public IHubContext GetHubContext<T>() where T : IHub => this;
            public IHubConnectionContext<object> Clients => this;
            /// <summary>
            /// userId becomes the user name the call is recorded under.
            /// </summary>
            public object User(string userId) => new Page(this, userId);
            public IPersistentConnectionContext GetConnectionContext<T>() where T : PersistentConnection => throw new NotSupportedException();
            public IHubContext<TClient> GetHubContext<T, TClient>() where T : IHub where TClient : class => throw new NotSupportedException();
            public IHubContext GetHubContext(string hubName) => throw new NotSupportedException();
            public IHubContext<TClient> GetHubContext<TClient>(string hubName) where TClient : class => throw new NotSupportedException();
            public IGroupManager Groups => throw new NotSupportedException();
            public object All => throw new NotSupportedException();
            public object AllExcept(params string[] excludeConnectionIds) => throw new NotSupportedException();
            public object Client(string connectionId) => throw new NotSupportedException();
            object IHubConnectionContext<object>.Clients(IList<string> connectionIds) => throw new NotSupportedException();
            object IHubConnectionContext<object>.Group(string groupName, params string[] excludeConnectionIds) => throw new NotSupportedException();
            object IHubConnectionContext<object>.Groups(IList<string> groupNames, params string[] excludeConnectionIds) => throw new NotSupportedException();
            public object Users(IList<string> userIds) => throw new NotSupportedException();
        }

        /// <summary>
        /// Proxy for one user's page that records each call instead of sending it.
        /// </summary>
        private class Page : IClientProxy
        {
            private readonly Pages pages;
            private readonly string userName;

            public Page(Pages pages, string userName)
            {
                this.pages = pages;
                this.userName = userName;
            }

            public System.Threading.Tasks.Task Invoke(string method, params object[] args)
            {
                lock (pages.Calls)
                {
                    // args.Single() expects exactly one argument and stores it as JSON for the
                    // assertions.
                    pages.Calls.Add(Tuple.Create(userName, method, JToken.FromObject(args.Single())));
                }
                // Returns an already completed task, so callers that wait on the send do not
                // block.
                return System.Threading.Tasks.Task.FromResult(0);
            }
        }
    }
}
