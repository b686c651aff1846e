/*
 * Manages employee records for the dashboard: a grid listing, viewing, creating, editing,
 * dismissal by end date, and restoring. Each employee keeps a dotted treeKey, which is its
 * superior's key followed by its own id. Create and Edit first check through IsValidParentId that
 * the superior's position lies above the employee's position, then build the key through
 * ParentTreeKey. Before a form is shown again, InitLists fills its drop-down lists. All data
 * access goes through the db context inherited from the base controller. Failures are logged and
 * answered with the Error view, or with a JSON success flag for the script-driven actions.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Core.Web;
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB.Models;
using Dashboard.Models;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using WebGrease.Css.Extensions;

namespace Dashboard.Controllers
{
    public class EmployeesController : Reports.BaseController
    {       
        /// <summary>
        /// Загружает начальное представление отчета
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            try
            {
                return View();
            }
            catch (Exception e)
            {
                NLogExt.WebError(logger, String.Format("При обращении к Index произошла ошибка {0}", e));
                return View("Error");
            }
        }

        /// <summary>
        /// Полный список записей
        /// </summary>
        /// <returns></returns>
        public ActionResult AllEmployees(int page, [DataSourceRequest] DataSourceRequest request, string sort = null)
        {
            try
            {
                // ToArray loads the projection for every employee first, so ToDataSourceResult
                // applies the grid request's paging, sorting and filtering in memory rather than
                // in SQL. The superior's name is built from two columns of the related row.
                DataSourceResult res = db.Employees.Select(
                    s => new EmployeeViewModel
                    {
                        Position = s.Position.name,
                        surname = s.surname,
                        name = s.name,
                        patron = s.patron,
                        userName = s.userName,
                        endDate = s.endDate,
                        Parent = s.Parent.surname + " " + s.Parent.name,
                        id = s.id
                    }
                    ).ToArray().ToDataSourceResult(request);
                return Json(res);
            }
            catch (Exception e)
            {
                NLogExt.WebError(logger, String.Format("При запросе полного списка записей для справочника {0} произошла ошибка {1}", "Employees", e));
                return View("Error");
            }
        }
        
        /// <summary>
        /// Просмотр записи.
        /// </summary>
        /// <returns></returns>
        public ActionResult Details(int? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    NLogExt.WebError(logger, String.Format("В метод {0} - 'Details' передан параметр id = null", "Employees"));
                    return View("Error");
                }
                // The id was checked for a value just above, so this lookup returns either the
                // single matching row or null.
                var emp = db.Employees.FirstOrDefault(el => el.id == id);
                if (emp == null)
                {
                    NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "Employees", id));
                    return View("Error");
                }
                // The tracked entity itself is the view model. Navigation properties such as the
                // position are read from it when the view renders.
                return View(emp);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При запросе записи с id= {0} ошибка {1}", id, e));
                return View("Error");
            }            
        }

        /// <summary>
        /// Форма добавления записи.
        /// </summary>
        /// <returns></returns>
        public ActionResult Create()
        {
            try
            {
                InitLists();
                return View();
            }
            catch (Exception e)
            {
                logger.Error(String.Format("при выполнении операции Create ошибка {0}", e));
                return View("Error");
            }
        }

        /// <summary>
        /// Добавляет запись.
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "id,surname,name,patron,userName,position_id,parent_id")] Employee employee)
        {
            try
            {
                // InitLists adds a blank entry with id -1 to the superior list to mean "no
                // superior". It is mapped back to null here, so a top-level employee stores no
                // parent.
                employee.parent_id = employee.parent_id == -1 ? null : employee.parent_id;
                // isVisible is not in the Bind list, so it is set here for every new record.
                employee.isVisible = true;
                // The superior check runs before ModelState is consulted. On failure the message
                // is attached to the parent_id field, and the lists are rebuilt with the posted
                // choices preselected.
                if (!IsValidParentId(employee))
                {
                    // The expected position is the parent of the employee's position in the
                    // position tree. The null-conditional chain lets the message still be written
                    // when either is missing; String.Format then prints an empty name.
                    var expectedPosition = db.Positions.FirstOrDefault(p => p.id == employee.position_id)?.Parent?.name;
                    NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'Create'. Ошибка назначения вышестоящего сотрудника. Проверьте подчинение по должностям! Ожидается должность: {1}", "Employees", expectedPosition));
                    ModelState.AddModelError("parent_id", String.Format("Ожидается сотрудник с должностью: {0}", expectedPosition));
                    InitLists(employee);
                    return View(employee);
                }
                if (ModelState.IsValid)
                {
                    try
                    {
                        // The key includes the employee's own id, so it is built only after the
                        // first SaveChanges has stored the row, and a second save then writes it.
                        // For example, a superior with key ".3" and id 17 give ".3.17". With no
                        // superior, ParentTreeKey returns "", so the key is ".17".
                        db.Employees.Add(employee);
                        db.SaveChanges();
                        employee.treeKey = ParentTreeKey(employee) + "." + employee.id;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception e)
                    {
                        // This catch also receives the exception that ParentTreeKey throws when
                        // the chosen superior id has no row.
                        NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'Create'. Ошибка: {1}", "Employees", e));
                        return View("Error");
                    }
                }
                InitLists(employee);
                return View(employee);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При создании сотрудника с id = {0} ошибка {1}", employee.id, e));
                return View("Error");
            }
        }

        /// <summary>
        /// Форма изменения записи.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Edit(int? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    NLogExt.WebError(logger, String.Format("В метод {0} - 'Edit' передан параметр id = null", "Employees"));
                    return View("Error");
                }
                // The same entity is the form model and the source of the preselected values in
                // the lists.
                var emp = db.Employees.FirstOrDefault(el => el.id == id);
                if (emp == null)
                {
                    logger.Error(String.Format("Не удалось найти запись {0} с id = {1}", "Employees", id));
                    return View("Error");
                }
                InitLists(emp);
                return View(emp);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При редактировании записи с id = {0} ошибка {1}", id, e));
                return View("Error");
            }
        }

        /// <summary>
        /// Изменяет запись.
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,surname,name,patron,userName,position_id,parent_id")] Employee employee)
        {
            try
            {
                // Unlike Create, Edit checks ModelState first; the -1 mapping and the superior
                // check run only for a valid post.
                if (ModelState.IsValid)
                {
                    try
                    {
                        employee.parent_id = employee.parent_id == -1 ? null : employee.parent_id;
                        if (!IsValidParentId(employee))
                        {
                            var expectedPosition = db.Positions.FirstOrDefault(p => p.id == employee.position_id)?.Parent?.name;
                            NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'Edit'. Ошибка назначения вышестоящего сотрудника. Проверьте подчинение по должностям! Ожидается должность: {1}", "Employees", expectedPosition));
                            InitLists(employee);
                            ModelState.AddModelError("parent_id", String.Format("Ожидается сотрудник с должностью: {0}", expectedPosition));
                            return View(employee);
                        }
                        // The posted employee is built from the form and is not tracked. Its bound
                        // fields are copied onto the loaded entity, so treeKey, endDate and
                        // isVisible keep their stored values unless changed below.
                        var emp = db.Employees.FirstOrDefault(el => el.id == employee.id);
                        if (emp == null)
                        {
                            logger.Error(String.Format("Не удалось найти запись {0} с id = {1}", "Employees", employee.id));
                            return View("Error");
                        }
                        // Keys are rebuilt only when the superior changes. Example: old key
                        // ".3.17" and new superior key ".8" give ".8.17", and a subordinate
                        // ".3.17.40" becomes ".8.17.40". StartsWith also matches the employee
                        // itself and keys such as ".3.170", but neither contains ".3.17.", so
                        // Replace leaves them unchanged. The employee's own key is set just after.
                        if (emp.parent_id != employee.parent_id)
                        {
                            string oldKey = emp.treeKey;
                            // ParentTreeKey reads the posted parent_id, so this is the new
                            // superior's key.
                            string newKey = ParentTreeKey(employee) + "." + employee.id;
                            db.Employees.Where(el => el.treeKey.StartsWith(oldKey)).ToArray()
                                .ForEach(el => el.treeKey = el.treeKey.Replace(oldKey + ".", newKey + "."));
                            emp.treeKey = newKey;
                        }
                        emp.surname = employee.surname;
                        emp.name = employee.name;
                        emp.patron = employee.patron;
                        emp.userName = employee.userName;
                        emp.position_id = employee.position_id;
                        emp.parent_id = employee.parent_id;
                        // The subtree keys and the copied fields are saved in this single
                        // SaveChanges.
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception e)
                    {
                        logger.Error(String.Format("Не удалось выполнить операцию {0} - 'Edit'. Ошибка: {1}", "Employees", e));
                        return View("Error");
                    }
                }
                InitLists(employee);
                return View(employee);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("при выполнении операции Edit для сотрудника с id = {0} ошибка {1}", employee.id, e));
                return View("Error");
            }
        }

        /// <summary>
        /// Проверяет, что должность вышестоящего сотрудника выше должности сотрудника.
        /// </summary>
        private bool IsValidParentId(Employee employee)
        {
            // With no parent_id, or one that matches no row, the check passes, so top-level
            // employees are always valid. A missing superior is caught later by ParentTreeKey.
            var parent = db.Employees.FirstOrDefault(el => el.id == employee.parent_id);
            if (parent == null)
            {
                return true;
            }
            var position = db.Positions.FirstOrDefault(el => el.id == employee.position_id);
            if (position == null)
            {
                // The caller's catch turns this into the Error view.
                throw new Exception(String.Format("Не найдена должность с id = {0}", employee.position_id));
            }
            // A position at the root of the position tree has no higher position, so any superior
            // is rejected.
            if (position.Parent == null)
            {
                return false;
            }
            // Example: if the superior's position has key "1.2", the employee's position "1.2.7"
            // passes and "1.23" fails.
            string positionKey = position.treeKey;
            string parentPositionKey = parent.Position.treeKey;
            // The employee's position must lie strictly below the superior's position, anywhere in
            // that subtree, not only one level down. The prefix ends with the separator, so a
            // sibling key that shares leading digits does not match.
            return positionKey.StartsWith(parentPositionKey + ".");
        }

        /// <summary>
        /// Возвращает ключ иерархии вышестоящего сотрудника.
        /// </summary>
        private string ParentTreeKey(Employee employee)
        {
            // An empty key for a top-level employee makes its own key "." followed by its id.
            if (!employee.parent_id.HasValue)
            {
                return "";
            }
            var parent = db.Employees.FirstOrDefault(el => el.id == employee.parent_id);
            if (parent != null)
            {
                return parent.treeKey;
            }
            string fullName = String.Format("{0} {1} {2}", employee.surname, employee.name, employee.patron);
            // The caller's catch turns this into the Error view.
            throw new Exception(String.Format("Ошибка построения иерархии сотрудников. Для сотрудника {0} не найден вышестоящий сотрудник с id = {1}", fullName, employee.parent_id));
        }

        /// <summary>
        /// Заполняет выпадающие списки на форме добавления/изменения записи.
        /// </summary>
        private void InitLists(Employee employee = null)
        {
            //Формирование списка для выпадающего списка 'Вышестоящее лицо'
            var list = db.Employees.ToArray().Select(el => new
                       {
                           id = el.id,
                           name = el.surname + " " + el.name + (el.Position != null ? " (" + el.Position.shortName + ")" : "")
                       }).
                       OrderBy(el => el.name).
                       ToList();
            // The blank entry is added after sorting, so it comes last in the list. Create and
            // Edit map its -1 back to null.
            list.Add(new { id = -1, name = " " });
            // The employee's current superior is preselected, or the blank entry on a new form or
            // for a top-level employee. The list draws on every employee row, whatever its end
            // date.
            ViewBag.parent_id = new SelectList(list, "id", "name", employee != null && employee.parent_id.HasValue ? employee.parent_id : -1);

            //Формирование списка для выпадающего списка 'Должность'
            ViewBag.position_id = new SelectList(db.Positions, "id", "name", employee == null ? -1 : employee.position_id);

            //Формирование списка для выпадающего списка 'Логин'
            var users = UserManagerWrapper.GetAllUsers().OrderBy(u => u.UserName).ToArray();
            // The employee's own login is preselected; a new form starts with the first user in
            // alphabetical order.
            ViewBag.Users = new SelectList(users, "UserName", "UserName", employee != null ? employee.userName : users.First().UserName);
        }
        /// <summary>
        /// Удаляет запись.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Delete(int? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    logger.Error(String.Format("В метод {0} - 'Delete' передан параметр id = null", "Employees"));
                    return View("Error");
                }
                // The GET only shows a confirmation page with the record; nothing is changed until
                // the POST.
                var emp = db.Employees.FirstOrDefault(el => el.id == id);
                if (emp == null)
                {
                    logger.Error(String.Format("Не удалось найти запись {0} с id = {1}", "Employees", id));
                    return View("Error");
                }
                return View(emp);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При удалении записи с id = {1} ошибка {0}", e, id));
                return View("Error");
            }
        }

        /// <summary>
        /// Удаляет запись.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id, DateTime? date = null)
        {
            try
            {
                var emp = db.Employees.FirstOrDefault(el => el.id == id);
                if (emp == null)
                {
                    logger.Error(String.Format("Не удалось найти запись {0} с id = {1}", "Employees", id));
                    return View("Error");
                }
                // No row is deleted. Dismissal is recorded as an end date, the posted date or the
                // server's current time, and Restore clears it again.
                emp.endDate = date.HasValue ? date.Value : DateTime.Now;
                db.SaveChanges();
                logger.Error("Увольнение сотрудника {0} (id={1} пользователем {2})", emp.userName, emp.id, User.Identity.Name);
                // The reply is JSON, so the confirmation is sent by script and the page decides
                // what to show.
                return Json(new { success = true });
            }
            catch (Exception e)
            {
                logger.Error(String.Format("Не удалось выполнить операцию {0} - 'DeleteConfirmed'. Ошибка: {1}", "Employees", e));
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// Восстанавливает уволенного сотрудника.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Restore(int id)
        {
            try
            {
                // Find can return an entity the context already tracks without querying. For an
                // unknown id it returns null, RestoreEmployee then throws, and the catch replies
                // with success false.
                Employee emp = db.Employees.Find(id);
                RestoreEmployee(emp);
                return Json(new { success = true });
            }
            catch (Exception e)
            {
                logger.Error(String.Format("Не удалось выполнить операцию {0} - 'Restore'. Ошибка: {1}", "Employees", e));
                return Json(new { success = false });
            }
        }
        /// <summary>
        /// Восстановление сотрудника.
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        private void RestoreEmployee(Employee employee)
        {
            // Clearing the end date undoes DeleteConfirmed, and the change is saved straight away.
            employee.endDate = null;
            db.SaveChanges();
        }
    }

}
