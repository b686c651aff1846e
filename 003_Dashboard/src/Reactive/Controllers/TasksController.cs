/*
 * Serves the task planner page: lists tasks for a Kendo grid, creates tasks and their posts
 * (actions) with an optional attached file, closes and deletes tasks and posts, and returns a
 * task's post feed and attachments. Most reads start from one of two scopes: tasks assigned to the
 * current employee, or also tasks that employee created; administrators get every task in both.
 * Write actions first run the validators into ModelState, then fill server-side fields such as the
 * author id before saving. Failures are logged and answered with an error view, a failure JSON or
 * a null result.
 */
using Core.Web.Security.Principal;
using Dashboard.BusinessLogic;
using Dashboard.Components;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.TaskPlanner;
using Dashboard.Extensions;
using Dashboard.Models.ModelExt;
using Exports.Excel;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using LinqExtIn;
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Validate.Validation.Validator;
using Validate.Validation.ValidationCore;

namespace Reactive.Controllers
{
    public class TasksController : BaseController
    {
        /// <summary>
        /// Read from the configuration table on every access and parsed with int.Parse, so a
        /// non-numeric value throws. It is compared with ContentLength, so it is a size in bytes.
        /// </summary>
        private int MaxTaskFileSize 
        {
            get 
            {
                return int.Parse(Dashboard.Models.ConfigurationValueExt.ConfigurationValue(db, ConfigurationFields.MaxTaskFileSize));
            }
        }
        
        public ActionResult Index(int? newPageNumber)
        {
            try
            {
                // Users without an employee record get the NoEmployee view before any lists are
                // built, because the list helpers need the current employee's id.
                if(GetCurrentEmployee() == null)
                {
                    logger.Error($"В методе Index контроллера TasksController произошла ошибка, пользователь = {User.Identity.GetUserName()}. Не является сотрудником.");
                    return View("NoEmployee");
                }
                InitListsForTask();
                InitListsForTaskPosts();
                InitFiltersViewBag();
                return View("TasksEditor");
            } 
            catch(Exception e) 
            {
                logger.Error($"В методе Index контроллера TasksController произошла ошибка, newPageNumber = {newPageNumber}. Исключение: {e}");
                return View("Error");
            }
        }

        public ActionResult GetAllTasksForKendoGrid([DataSourceRequest] DataSourceRequest request, TaskFilters filters, int? id = null)
        {
            try
            {
                // Administrators see every task; other users see only tasks assigned to them.
                // GetIndexOfArray uses the same query, ordering and filtering, so an index found
                // there matches a row position here.
                var tasks = GetTaskByCurrentEmployee()
                    .ToViewModel(db.TaskPosts, db.Contacts)
                    .OrderBy(el => el.CreationDate)
                    .FilterByConfiguration(filters)
                    .ToKendoGridTasks()
                    .ToArray();

                if (id == null)
                {
                    return Json(tasks.ToDataSourceResult(request));
                } 
                else
                {
                    // When an id is given, the grid is moved to the page holding that task. The
                    // page number is also returned in the extended result so the client can follow
                    // it.
                    int pageNumber = GetPageNumber(request, tasks, id);
                    request.Page = pageNumber;
                    DataSourceResultExt dataSource = new DataSourceResultExt(tasks.ToDataSourceResult(request));
                    dataSource.pageNumber = pageNumber;
                    return Json(dataSource);
                }
            }
            catch (Exception e)
            {
                logger.Error($"В методе GetAllTasksForKendoGrid произошла ошибка. request = {request}, filters = {filters}, id = {id}. Исключение: {e}");
                return Json(new { success = false });
            }
        }

        [HttpGet]
        public ActionResult GetIndexOfArray(int id, [DataSourceRequest] DataSourceRequest request, TaskFilters filters, string sort = null)
        {
            try
            {
                // FindIndex returns -1 when the task is not in the filtered list, for example when
                // a filter hides it. The sort argument is only written to the log.
                int index = GetTaskByCurrentEmployee()
                    .ToViewModel(db.TaskPosts, db.Contacts)
                    .OrderBy(el => el.CreationDate)
                    .FilterByConfiguration(filters)
                    .ToKendoGridTasks()
                    .ToList()
                    .FindIndex(el => el.id == id);
                return Json(index, JsonRequestBehavior.AllowGet);
            }
            catch(Exception e)
            {
                logger.Error($"В методе GetIndexOfArray произошла ошибка. request = {request}, filters = {filters}, id = {id}, sort = {sort}. Исключение: {e}");
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CreateTask([Bind(Include = "PlannedDate,Theme,employeeTo_id")] TaskViewModel taskViewModel, HttpPostedFileBase attachedFile)
        {
            // The validators and the file-size check both write into ModelState, so IsValid below
            // covers both.
            ValidateTask(taskViewModel, attachedFile);

            if (ModelState.IsValid)
            {
                try
                {
                    // Called even without an upload, in which case the default post gets an empty
                    // TaskFile.
                    TaskFile taskFile = CreateAttachedTaskFile(attachedFile);
                    taskViewModel = InitTaskViewModalAdditionalValues(taskViewModel);

                    var task = taskViewModel.CreateTask();
                    var defaultPost = task.CreateDefaultPost(taskViewModel.PlannedDate, taskFile);

                    // The task is saved on its own before its default post is added. newTaskId is
                    // read after this save, once the database has assigned the id.
                    db.Tasks.Add(task);
                    db.SaveChanges();

                    db.TaskPosts.Add(defaultPost);
                    db.SaveChanges();

                    return Json(new { success = true, newTaskId = task.id });
                } 
                catch(Exception e)
                {
                    logger.Error($"Не удалось выполнить операцию {"Tasks"} - 'CreateTask'. Ошибка: {e}");
                    ModelState.AddModelError("CreateTaskError", "Не удалось создать задачу");
                }
            }
            // Reached on validation errors and on a failed save: the lists are rebuilt with the
            // posted assignee preselected, and the form is returned with its errors.
            InitListsForTask(taskViewModel);
            return PartialView("CreateTaskFormHorizontal", taskViewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CreateTaskPost([Bind(Include = "PlannedDate,Body,taskState_id,task_id")] TaskPost taskPost, HttpPostedFileBase attachedFile)
        {
            ValidateTaskPost(taskPost, attachedFile);

            if (ModelState.IsValid)
            {
                try
                {
                    taskPost = InitTaskPostAdditionalValues(taskPost);

                    if (attachedFile != null)
                    {
                        // Unlike CreateTask, a file is attached only when one was uploaded.
                        taskPost.AttachedFiles.Add(CreateAttachedTaskFile(attachedFile));
                    }

                    // The task is taken from the tasks the user works with, including tasks they
                    // created, so a post can be added to a task the user assigned to someone else.
                    GetTasksWithCurrentEmployee().ById(taskPost.task_id).AddNewPost(taskPost);

                    db.TaskPosts.Add(taskPost);
                    db.SaveChanges();

                    return Json(new { success = true });
                }
                catch (Exception e)
                {
                    logger.Error($"Не удалось выполнить операцию {"Tasks"} - 'CreateTaskPost'. Ошибка: {e}");
                    ModelState.AddModelError("CreateTaskPostError", "Не удалось создать действие для задачи");
                }
            }
            InitListsForTaskPosts(taskPost);
            return PartialView("CreateTaskPostFormHorizontal", taskPost);
        }

        [Authorize(Roles = "Administrator")]
        public ActionResult CloseTask(int task_id)
        {
            // The lookup is outside the try, so a failure there is not logged here.
            var task = db.Tasks.ById(task_id);
            try
            {
                // The task builds the closing post itself from the current employee's id; only
                // that post is added and saved.
                TaskPost post = task.CloseTask(GetEmployeeIdCurrentUser());
                db.TaskPosts.Add(post);
                db.SaveChanges();
                return PartialView("Success");
            }
            catch(Exception e)
            {
                logger.Error($"Не удалось выполнить операцию {"Tasks"} - 'CloseTask'. Ошибка: {e}");
                return PartialView("Error");
            }
        }

        [Authorize(Roles ="Administrator")]
        public ActionResult DeleteTask(int task_id)
        {
            try
            {
                // Find returns null for an unknown id, and Remove then throws, so a missing task
                // ends in the Error view.
                var task = db.Tasks.Find(task_id);
                db.Tasks.Remove(task);
                db.SaveChanges();
                return PartialView("Success");
            }
            catch(Exception e)
            {
                logger.Error($"Не удалось выполнить операцию {"Tasks"} - 'DeleteTask'. Ошибка: {e}");
                return PartialView("Error");
            }
        }

        public ActionResult DeleteTaskPost(int taskPost_id)
        {
            try
            {
                var taskPost = db.TaskPosts.Find(taskPost_id);
                var task = db.Tasks.ById(taskPost.task_id);

                // Deletion needs two things: the current employee must be the post's author, and
                // the task's posts must not pass ContainsSigleDefaultPost. The task is told first
                // through DeletePost, and then the row is removed.
                if (CurrentUserCanEditTaskPost(taskPost) && !task.TaskPosts.ContainsSigleDefaultPost())
                {
                    task.DeletePost(taskPost);
                    db.TaskPosts.Remove(taskPost);
                    db.SaveChanges();
                    return PartialView("Success");
                } 
                else
                {
                    logger.Error("Вы не имеете право или этот пост нельзя удалить");
                    return PartialView("Error");
                }
                
            }
            catch(Exception e)
            {
                logger.Error($"Не удалось выполнить операцию {"Tasks"} - 'DeleteTaskPost'. Ошибка: {e}");
                return PartialView("Error");
            }
        }

        public ActionResult GetAttachedFile(int taskPost_id)
        {
            try
            {
                var tasks = GetTasksWithCurrentEmployee();
                // The post's task must be among the tasks the user works with. Only the first
                // matching file is returned.
                TaskFile file = db.TaskFiles.FirstOrDefault(el => el.taskPost_id == taskPost_id && tasks.Any(t => t.id == el.TaskPost.task_id));

                // File sends the bytes as a download under the stored name and content type. A
                // null result gives the client an empty response.
                return file != null ? File(file.FileContent, file.Type, file.Name) : null;
            }
            catch (Exception e)
            {
                logger.Error($"В методе GetAttachedFile произошла ошибка. taskPost_id = {taskPost_id}. Исключение: {e}");
                return null;
            }
        }

        public ActionResult GetTaskPosts(int task_id)
        {
            try
            {
                db.TaskPosts.IncludeExt(el => el.State).ToArray();
                db.TaskPosts.IncludeExt(el => el.State).IncludeExt(el => el.From).ToArray();
                db.TaskPosts.IncludeExt(el => el.State).IncludeExt(el => el.From).ByTaskId(task_id).ToArray();
                db.TaskPosts.IncludeExt(el => el.State).IncludeExt(el => el.From).ByTaskId(task_id).ReplaceUrl(HttpRuntime.AppDomainAppVirtualPath).ToArray();
                // Posts are loaded with their state and author. Links are rewritten with the
                // application's virtual path, and the stored line breaks are turned into HTML line
                // breaks.
                TaskPost[] taskPosts = db.TaskPosts.IncludeExt(el => el.State).IncludeExt(el => el.From).ByTaskId(task_id).ReplaceUrl(HttpRuntime.AppDomainAppVirtualPath).ConvertSqlMultilineToHtmlMultiline().ToArray();

                ViewBag.task = GetTasksWithCurrentEmployee().IncludeExt(el => el.From)
                    .ToViewModel(db.TaskPosts, db.Contacts)
                    .ById(task_id);

                // The delete button is offered only when the current employee wrote the newest
                // post and the feed does not pass ContainsSigleDefaultPost. This mirrors the check
                // DeleteTaskPost applies to the post being removed.
                ViewBag.userCanDeletePosts = CurrentUserCanEditTaskPost(taskPosts.GetLastPost()) && !taskPosts.ContainsSigleDefaultPost();
                return PartialView("TaskPostsTape", taskPosts);
            }
            catch(Exception e)
            {
                logger.Error($"В методе GetTaskPosts произошла ошибка. task_id = {task_id}. Исключение: {e}");
                return PartialView("Error");
            }
        }

        private static TaskFile CreateAttachedTaskFile(HttpPostedFileBase attachedFile)
        {
            TaskFile taskFile = new TaskFile();
            if (attachedFile != null)
            {
                using (var reader = new BinaryReader(attachedFile.InputStream))
                {
                    // ContentLength bytes are read from the request stream. The upload has already
                    // been checked against MaxTaskFileSize during validation.
                    taskFile.FileContent = reader.ReadBytes(attachedFile.ContentLength);
                    taskFile.Name = attachedFile.FileName;
                    taskFile.Type = attachedFile.ContentType;
                }
            }
            return taskFile;
        }

        private TaskViewModel InitTaskViewModalAdditionalValues(TaskViewModel taskViewModel)
        {
            taskViewModel.employeFrom_id = GetEmployeeIdCurrentUser();
            taskViewModel.CreationDate = DateTime.Now;
            return taskViewModel;
        }

        private void InitListsForTask(TaskViewModel task = null)
        {
            // Employees are ordered by name with position but shown by name. -1 preselects nothing
            // for a new form; a re-shown form keeps the posted assignee.
            ViewBag.employeeTo_id = new SelectList(db.Employees.ToShortEmployes().OrderBy(el => el.nameWithPosition), "id", "name", task == null ? -1 : task.employeeTo_id);
            InitSelectedContactToViewBag(task);
        }

        private void InitListsForTaskPosts(TaskPost taskPost = null)
        {
            // A state id of 0 counts as unset and, like a missing post, preselects nothing.
            ViewBag.taskState_id = new SelectList(db.TaskStates.ForSelectedList(), "id", "name", (taskPost == null || taskPost.taskState_id == 0) ? -1 : taskPost.taskState_id);
        }

        private void InitFiltersViewBag()
        {
            // Both filter lists come from GetEmployees, which adds an empty employee entry so a
            // filter can be left blank.
            ViewBag.taskFilterEmployeeFrom_id = new SelectList(GetEmployees(), "id", "name");
            ViewBag.taskFilterEmployeeTo_id = new SelectList(GetEmployees(), "id", "name");
            var taskStates = TaskViewModelExt.GetAllTaskStatesFilters().Select(el => {
                return new { id = el.id, Name = el.Name };
            });
            ViewBag.IsEmployee = (GetCurrentEmployee() != null);
            ViewBag.taskFilters = new SelectList(taskStates, "id", "Name");
        }

        private void InitSelectedContactToViewBag(TaskViewModel task)
        {
            // The task argument is not read; the view always gets the empty contact with id 0.
            SetEmptyContactToViewBag();
        }

        private IQueryable<Dashboard.DB.Models.TaskPlanner.Task> GetTaskByCurrentEmployee()
        {
            // Only tasks assigned to the employee count here. Tasks they created are added in
            // GetTasksWithCurrentEmployee.
            return User.IsInRole("Administrator") ? db.Tasks : db.Tasks.ByEmployeeTo(GetEmployeeIdCurrentUser());
        }

        /// <summary>
        /// Задачи, с которыми работает пользователь: поставленные ему и им самим (ленту поставленной задачи страница
        /// открывает сразу после создания); администратору - все
        /// </summary>
        private IQueryable<Dashboard.DB.Models.TaskPlanner.Task> GetTasksWithCurrentEmployee()
        {
            if (User.IsInRole("Administrator"))
            {
                return db.Tasks;
            }
            var employee_id = GetEmployeeIdCurrentUser();
            return db.Tasks.Where(el => el.employeeTo_id == employee_id || el.employeeFrom_id == employee_id);
        }
        
        private int GetPageNumber(DataSourceRequest request, Dashboard.DB.Models.TaskPlanner.TaskKendoGrid[] tasks, int? id)
        {
            // Without a sort list, the task's position is not looked up and the last page is
            // returned: for 45 tasks at 20 per page, the result is ceil(45 / 20) = 3.
            if(request.Sorts == null)
            {
                return (int)Math.Ceiling((double)tasks.Count() / (double)request.PageSize);
            } 
            int pageSize = request.PageSize;
            // PageSize is set to the full count for a moment, so that ToDataSourceResult returns
            // every row in the grid's sort order. It is restored right after, before the caller
            // sets request.Page.
            request.PageSize = tasks.Count();
            int idIndex = tasks
                .ToDataSourceResult(request)
                .Data.AsQueryable<Dashboard.DB.Models.TaskPlanner.TaskKendoGrid>()
                .ToList()
                .FindIndex(task => task.id == id);
            request.PageSize = pageSize;
            // The zero-based index becomes a one-based page. Index 20 at 20 per page gives ceil(21
            // / 20) = 2. An id not found gives index -1, which yields page 0.
            return (int)Math.Ceiling((double)(idIndex + 1) / (double)pageSize);
        }

        private int GetEmployeeIdCurrentUser()
        {
            // The employee is looked up by the signed-in user name on every call. Actions that use
            // it several times query the database each time.
            return db.Employees.ByUserName(IPrincipalExt.GetUserName()).id;
        }

        private void SetContactToViewBag(Contact contact)
        {
            SetShortContactToViewBag(contact.ToShortContact());
        }

        private void SetEmptyContactToViewBag()
        {
            SetShortContactToViewBag(new ShortContact()
            {
                id = 0,
                name = ""
            });
        }

        private void SetShortContactToViewBag(ShortContact contact)
        {
            ViewBag.SelectedContact = contact;
        }

        private bool CurrentUserCanEditTaskPost(TaskPost taskPost)
        {
            // Only authorship is checked here, with no role exception. This makes administrators
            // subject to the same rule.
            return taskPost.employeFrom_id == GetEmployeeIdCurrentUser();
        }

        private IEnumerable<ShortEmployee> GetEmployees()
        {
            // GetAllEmployeesWithEmptyEmployee adds the blank entry that the filter dropdowns rely
            // on.
            return db.Employees.GetAllEmployeesWithEmptyEmployee().OrderBy(el => el.name);
        }

        private void ValidateTaskPost(TaskPost taskPost, HttpPostedFileBase attachedFile)
        {
            // The validation engine writes its errors into this controller's ModelState through
            // the wrapper.
            new ModelStateValidationEngine(new TaskPostValidatorGetter(taskPost)).Validate(new ModelStateWrapper(ModelState));
            validateAttachedFile(attachedFile);
        }

        private void ValidateTask(TaskViewModel taskViewModel, HttpPostedFileBase attachedFile)
        {
            new ModelStateValidationEngine(new TaskViewModelValidatorGetter(taskViewModel)).Validate(new ModelStateWrapper(ModelState));
            validateAttachedFile(attachedFile);
        }

        private void validateAttachedFile(HttpPostedFileBase attachedFile)
        {
            // A missing file is allowed. Only a file larger than the configured byte limit adds an
            // error, under the key AttachedFile.
            if (attachedFile != null && attachedFile.ContentLength > MaxTaskFileSize)
            {
                ModelState.AddModelError("AttachedFile", $"Максимальный размер файла 10Мб.");
            }
        }

        private TaskPost InitTaskPostAdditionalValues(TaskPost taskPost)
        {
            // The author is always the current employee, because Bind in CreateTaskPost leaves
            // employeFrom_id out of the posted fields.
            taskPost.employeFrom_id = GetEmployeeIdCurrentUser();
            return taskPost;
        }
    }
}
