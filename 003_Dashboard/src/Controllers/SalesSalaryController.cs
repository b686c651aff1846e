/*
 * Drives the sales salary page and its AJAX actions. Index fills the view with production-month
 * dates, an employee tree, and optionally a preselected employee. Salary reads and edits go
 * through SalaryDataManager. Each edit checks two things before it writes: the user holds the
 * motivation permission, and the salary's month is still open for recalculation. Read or edit,
 * every salary response is built by GetSalaryInfo. It recomputes bonus and fine details, saves
 * them under the same checks, and returns JSON with the salary and both flags. Failures are logged
 * and turned into a plain error string, or simply swallowed by the void actions.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Services; // WebMethod
using DashboardModels.Models.HierarchyMenu;
using Dashboard.BusinessLogic;
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB;
using Dashboard.DB.Models;
using DynamicPermissions.DynamicPermissions;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using NLog;
using Newtonsoft.Json;// json преобразования
using Core.Web;
using DashboardModels.Models.SalaryInfo;

using SystemExt;

using Core.Web.Security.Principal;
using OLAP.Mdx.Common;

namespace Dashboard.Controllers
{
    public class SalesSalaryController : Reports.BaseController
    {
        public ActionResult Index(string employee_id)
        {
            try
            {
                DateTime now = DateTime.Now;

                // All four production-month values come from the same now, so the title, the begin
                // and end dates and the month key agree even across midnight.
                ViewBag.ProductionDate = DateMdxHelper.GetProductionMonthYearString(now);
                ViewBag.ProductionDateTitle = DateMdxHelper.GetProductionMonthTitle(now);
                ViewBag.ProductionDateBegin = now.BeginProductionMonth().ToString("dd.MM.yyyy");
                ViewBag.ProductionDateEnd = now.EndProductionMonth().ToString("dd.MM.yyyy");


                // узнать, является ли пользователь администратором?
                bool IsAdmin = System.Web.HttpContext.Current.User.IsInRoles("Administrator", "Director", "Accountant","SmallAdmin");

                // получить список пользователей для меню
                var listEmployees = new HierarchyMenuManager(db, IsAdmin).GetEmployeeMenuItems();
                // The menu items are loaded once and reused below to look up the selected
                // employee's name.
                var treeViewdata = HierarchyMenuInfo.GetTreeViewData(listEmployees);

                if(!string.IsNullOrEmpty(employee_id))
                {
                    // A non-numeric employee_id throws here, and the catch below then shows the
                    // Error view.
                    var employeeIdInt = Int32.Parse(employee_id);
                    ViewBag.employeeId = employeeIdInt;

                    // Single throws unless exactly one menu item has this id, so an employee
                    // outside the user's menu also ends in the Error view.
                    ViewBag.employeeName = listEmployees.Where(empl=> empl.id == employeeIdInt).Select(empl => empl.name).ToList().Single();
                }

                // The tree is serialized twice: first to a JSON string, then that string is
                // encoded again as a JavaScript string literal, so the view receives a quoted
                // string it must parse itself.
                ViewBag.TreeViewData = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(JsonConvert.SerializeObject(treeViewdata));


                return View();
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("При обращении к Index возникла ошибка {0}", ex));
                return View("Error");
            }
        }

        #region Обработка значения Зарплаты


        /// <summary>
        /// Writes the new parts only when the user may edit and the month is still open. Either way
        /// it returns the current salary JSON with both flags, so the client can show why nothing
        /// changed.
        /// </summary>
        private string SetNewSalaryParam(Salary salary, decimal staticPart, decimal bonusPart)
        {
            var mng = new SalaryDataManager(db);
            var isNeedRecalculate = mng.IsNeedRecalculate(salary.month);

            var canEditSalary = CanEditSalary();

            if (canEditSalary && isNeedRecalculate)
            {
                mng.SetStaticAndBonusPart(salary, staticPart, bonusPart);
            }

            return GetSalaryInfo(salary, isNeedRecalculate, canEditSalary);
        }


        [HttpPost]
        public string SaveSalaryParts(int salary_id, decimal? staticPart, decimal? bonusPart)
        {
            try
            {
                // A missing part is stored as zero. Posting only staticPart therefore resets
                // bonusPart to 0.
                if (!staticPart.HasValue)
                {
                    staticPart = default(decimal);
                }
                if (!bonusPart.HasValue)
                {
                    bonusPart = default(decimal);
                }

                var salary = new SalaryDataManager(db).GetSalaryByID(salary_id);
                if(salary == null)
                {
                    // This exception is caught by the catch below, so the caller receives the
                    // error text rather than a 404 status.
                    throw new HttpException(404, "Редактируемый элемент не найден");
                }


                return SetNewSalaryParam(salary, staticPart.Value, bonusPart.Value);

            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("В методе {0} контроллера SalesSalaryController произошла ошибка. salary_id = {1}, staticPart = {2}, bonusPart = {3}. Исключение: {4}",
                    "SaveSalaryParts", salary_id, staticPart, bonusPart, ex));
                return "При сохранении параметров расчета зарплаты произошла ошибка";
            }
        }


        /// <summary>
        /// Скопировать параметры расчета зарплаты с предыдущего месяца
        /// </summary>
        [HttpPost]
        public string CopySalaryPartsByPrevMonths(int salary_id)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                var salary = mngr.GetSalaryByID(salary_id);
                if (salary == null)
                {
                    throw new HttpException(404, "Копируемый элемент не найден");
                }

                // Stepping back one day from salary.month and taking the start of that production
                // month gives the previous month's key. This holds when salary.month is the first
                // day of its production month; if it is the start of a month, the day before falls
                // in the prior month.
                var previousBeginMonth = salary.month.AddDays(-1).BeginProductionMonth();

                var employee_id = salary.employee_id;

                var prevMonthSalary = mngr.GetSalaryByEmployeeAndMonth(employee_id, previousBeginMonth);
                if(prevMonthSalary == null)
                {
                    throw new HttpException(404, "Элемент не найден");
                }
                // The per-indicator maximum percentages are copied under the same edit and
                // open-month check that SetNewSalaryParam applies to the static and bonus parts.
                if (CanEditSalary() && mngr.IsNeedRecalculate(salary.month))
                {
                    mngr.SetPayedMaxPercentByPrevMonth(salary_id, prevMonthSalary.id);
                }

                // The previous month's static and bonus parts are passed on unchanged;
                // SetNewSalaryParam decides whether they are stored.
                return SetNewSalaryParam(salary, prevMonthSalary.staticPart, prevMonthSalary.bonusPart);

            }
            catch (Exception ex)
            {

                logger.WebError(String.Format("В методе {0} контроллера SalesSalaryController произошла ошибка. salary_id = {1}. Исключение: {2}",
                    "CopySalaryPartsByPrevMonths", salary_id, ex));
                return "При копировании параметров расчета зарплаты с предыдущего месяца произошла ошибка";
            }
        }
        #endregion

        #region Обработка Данных Зарплаты

        /// <summary>
        /// Для получения Зарплаты
        /// </summary>
        [HttpPost]
        public string GetSalary(int employee_id, string month, bool recalculate = false)
        {
            try
            {
                // month arrives as a production-month string and is turned into the DateTime key
                // used for every salary lookup below.
                var date = DateTimeExt.ParseProductionMonth(month);

                var dataMngr =  new SalaryDataManager(db);
                var isNeedRecalculate = dataMngr.IsNeedRecalculate(date);

                var canEditSalary = CanEditSalary();

                // recalculate lets the caller force details to be saved even when the month is not
                // open; isNeedRecalculate alone decides that otherwise.
                return GetSalary(employee_id, date, isNeedRecalculate, canEditSalary, recalculate);
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("В методе {0} контроллера SalesSalaryController произошла ошибка. employee_id = {1}, month = {2}, recalculate = {3} . Исключение: {4}",
                    "GetSalary", employee_id, month, recalculate, ex));
                return "При получении данных о расчете зарплаты произошла ошибка";
            }
        }


        private string GetSalary(int employee_id, DateTime date, bool isNeedRecalculate, bool canEditSalary, bool isRecalculate)
        {
            // The salary may be one that was never saved, when the user cannot edit or the month
            // is closed; GetCurrentSalary then returns an in-memory record with zero amounts.
            var salary = GetCurrentSalary(employee_id, date, isNeedRecalculate, canEditSalary);

            return GetSalaryInfo(salary, isNeedRecalculate, canEditSalary, isRecalculate);
        }


        private string GetSalaryInfo(Salary salary, bool isNeedRecalculate, bool canEditSalary, bool isRecalculate = false)
        {
            var dataMngr = new SalaryDataManager(db);

            // Bonus and fine details are recomputed on every call rather than read from stored
            // totals, so the response follows current KPI data.
            var bonusDetails = GetBonusDetails(salary, dataMngr);
            var finesDetails = dataMngr.GetFinesDetails(salary);

            // Values are saved only with edit rights, and only when the month is open or a
            // recalculation was asked for explicitly.
            if (canEditSalary && (isNeedRecalculate || isRecalculate))
            {
                dataMngr.SaveValues(salary, bonusDetails, finesDetails);
            }


            var salaryInfo = new SalaryInfo()
            {
                id = salary.id,
                staticPart = salary.staticPart,
                bonusPart = salary.bonusPart,
                bonusPartCalculates = salary.bonusPartCalculates,
                finesSum = salary.finesAndRewardSum,
                amount = salary.amount,
                bonusDetails = bonusDetails,
                finesDetails = finesDetails
            };

            // Both flags go out with the salary so the client can tell when its edits will be
            // ignored.
            return JsonConvert.SerializeObject(
                new { salary = salaryInfo, isNeedRecalculate = isNeedRecalculate, canEditSalary = canEditSalary });
        }


        /// <summary>
        /// Может ли текущий пользователь редактировать зарплату
        /// </summary>
        private static bool CanEditSalary()
        {
            return PermissionHelper.HasAccess("РасчетМотивации");
        }


        /// <summary>
        /// Изменить штрафы и премии зарплаты и пересчитать ее: только с правом редактирования и в месяце, открытом для пересчета
        /// </summary>
        private string ChangeSalaryFines(Salary salary, Action change)
        {
            var isNeedRecalculate = new SalaryDataManager(db).IsNeedRecalculate(salary.month);
            var canEditSalary = CanEditSalary();

            if (canEditSalary && isNeedRecalculate)
            {
                // The change is passed as a delegate so it runs only after both checks pass; the
                // info built afterwards reflects the state after the change.
                change();
            }

            return GetSalaryInfo(salary, isNeedRecalculate, canEditSalary);
        }


        #region Штрафы

        /// <summary>
        /// Для добавления Штрафа
        /// </summary>
        [HttpPost]
        public string AddSalaryFine(int salary_id, string name, decimal value)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                var salary = mngr.GetSalaryByID(salary_id);
                if (salary == null)
                {
                    throw new HttpException(404, "Редактируемый элемент не найден");
                }

                // The delegate captures mngr, so the fine is added through the same manager that
                // loaded the salary.
                return ChangeSalaryFines(salary, () => mngr.AddFine(salary_id, name, value));
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("В методе AddSalaryFine контроллера SalesSalaryController произошла ошибка. salary_id = {0}, name= {1}, value = {2}  Исключение: {3}",
                    salary_id, name, value, ex));
                return "При редактировании штрафа\\премии произошла ошибка";
            }
        }

        /// <summary>
        /// Изменить Штраф
        /// </summary>
        [HttpPost]
        public string EditSalaryFine(int id, string name, decimal value)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                // If no fine has this id, reading Salary on the result fails, and the catch below
                // returns the error text.
                var salaryFine = mngr.GetSalaryFineFromDb(id);

                return ChangeSalaryFines(salaryFine.Salary, () => mngr.EditFine(salaryFine, name, value));
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("В методе EditSalaryFine контроллера SalesSalaryController произошла ошибка. Исключение: {0}", ex));
                return "При редактировании штрафа\\премии произошла ошибка";
            }
        }

        /// <summary>
        /// Удалить Штраф
        /// </summary>
        [HttpPost]
        public string DeleteSalaryFine(int id)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                var salaryFine = mngr.GetSalaryFineFromDb(id);
                var salary = salaryFine.Salary;

                return ChangeSalaryFines(salary, () => mngr.DeleteFine(salaryFine));
            }
            catch (Exception ex)
            {

                logger.Error(String.Format("В методе {0} контроллера SalesSalaryController произошла ошибка. id = {1}. Исключение: {2}",
                    "DeleteSalaryFine", id, ex));
                return "При удалении штрафа\\премии произошла ошибка";
            }
        }
        #endregion

        /// <summary>
        /// Сохранить максимум с выполнения плана по показателю
        /// </summary>
        [HttpPost]
        public void SetPayedMaxPercent(int salary_id, int indicator_id, decimal value)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                // If the salary id is unknown, reading month throws. The void action only logs the
                // error, so the client gets no error signal.
                if (CanEditSalary() && mngr.IsNeedRecalculate(mngr.GetSalaryByID(salary_id).month))
                {
                    mngr.SetPayedMaxPercent(salary_id, indicator_id, value);
                }
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("В методе {0} контроллера SalesSalaryController произошла ошибка. salary_id = {1}, indicator_id = {2}, value = {3} . Исключение: {4}",
                    "SetPayedMaxPercent", salary_id, indicator_id, value, ex));
            }
        }

        
        #region Получение первичных данных

        private Salary GetCurrentSalary(int employee_id, DateTime month, bool isNeedRecalculate, bool canEditSalary)
        {
            var dataMngr = new SalaryDataManager(db);
            // An existing record is returned as is; only a missing one is created.
            var existsSalary = dataMngr.GetSalaryByEmployeeAndMonth(employee_id, month);
            if (existsSalary != null)
            {
                return existsSalary;
            }

            // если нет записи в базе, создаем с нулевыми значениями и новый id
            var salary = new Salary
            {
                employee_id = employee_id,
                month = month,
                amount = 0,
                bonusPart = 0,
                bonusPartCalculates = 0,
                finesAndRewardSum =0
            };
        
            // The new record is persisted only under the usual edit and open-month check.
            // Otherwise the unsaved, zero-filled salary is returned just for display.
            if (canEditSalary && isNeedRecalculate)
            {
                dataMngr.AddSalary(salary);
                // Its returned string is discarded. If the previous month has no salary, the
                // exception is caught and logged inside that action, and the new record keeps its
                // zero parts.
                CopySalaryPartsByPrevMonths(salary.id);
            }
            return salary;
        }


        private BonusDetailInfo[] GetBonusDetails(Salary salary, SalaryDataManager salaryDataManager)
        {
            // Both the KPI provider and the variants manager are scoped to the same employee and
            // month as the salary.
            var kpiDataProvider = new KpiDataProvider(db, salary.employee_id, salary.month);

            var mng = new KPIVariantsDBManager(db, salary.employee_id, salary.month);

            var bonusDetails = salaryDataManager.GetBonusDetails(salary, kpiDataProvider, mng);

            // The calculator receives bonusPart and the array, and the same array instance is
            // returned afterwards.
            new SalaryCalculator().CalculateBonusDetails(salary.bonusPart, bonusDetails);

            return bonusDetails;
        }

        #endregion

        #region Работа с чекбоксами

        [WebMethod]
        [HttpPost]
        public void SetToLower(int indicator_id, int salary_id, bool toLower)
        {
            try
            {
                var mngr = new SalaryDataManager(db);
                // The same guard as SetPayedMaxPercent: an unknown salary id or a refused write is
                // silent to the client apart from the log.
                if (CanEditSalary() && mngr.IsNeedRecalculate(mngr.GetSalaryByID(salary_id).month))
                {
                    mngr.SetToLower(indicator_id, salary_id, toLower);
                }
            }
            catch (Exception ex)
            {

                logger.WebError(String.Format("В методе SetToLower контроллера SalesSalaryController произошла ошибка.indicator_id = {0},salary_id = {1}, toLower= {2}. Исключение: {3}",
                    indicator_id, salary_id, toLower, ex));
            }
        }

        #endregion


        #endregion

    }
}
