/*
 * Serves a monthly pay statement page and the JSON its grid loads. Index fills the view with the
 * current production month's label and bounds. GetGridColumns describes seven columns. GetGridRows
 * returns one row per employee with a salary record for the requested month, built as deferred
 * queries over the shared db context. GetEmployees limits which employees reach that join
 * according to the current user's roles, and the settings overrides supply defaults to the base
 * report controller.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Services;
using Core.Web.Security.Principal;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Extensions;
using Dashboard.Helpers;
using Dashboard.Models;
using Newtonsoft.Json;
using UserSettings.Interfaces;
using System.Collections.Generic;
using Dashboard.DB.Models;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using Exports.Excel;
using SystemExt;
using Newtonsoft.Json.Linq;
using Microsoft.AnalysisServices.AdomdClient;

namespace Dashboard.Controllers.Reports
{
    public class GeneralStatementController : BaseReportController
    {
        public ActionResult Index()
        {
            try
            {

                // The title and the dd.MM.yyyy begin and end dates all come from DateTime.Now, so
                // the page always opens on the production month that contains today.
                ViewBag.ProductionDate = DateMdxHelper.GetProductionMonthYearString(DateTime.Now);
                ViewBag.ProductionDateTitle = DateMdxHelper.GetProductionMonthTitle(DateTime.Now);
                ViewBag.ProductionDateBegin = DateTime.Now.BeginProductionMonth().ToString("dd.MM.yyyy");
                ViewBag.ProductionDateEnd = DateTime.Now.EndProductionMonth().ToString("dd.MM.yyyy");
                return View();
            }
            catch (Exception e)
            {
                logger.Error(@"При получении общей ведомости произошла ошибка: " + e);
                return View("Error");
            }
        }

        #region KendoGrid

        [WebMethod, HttpPost]
        public JsonResult GetGridColumns()
        {
            // Each field must match a property name of the anonymous rows built in GetGridRows,
            // and key names the id property that identifies a row.
            var columns = new[] { new { number = 1, title = "ФИО", field = "name", key = "id" }
                                , new { number = 2, title = "Должность", field = "position", key = "id" }
                                , new { number = 3, title = "Базовая часть", field = "staticPart", key = "id" }
                                , new { number = 4, title = "Бонус", field = "bonusPartCalculates", key = "id" }
                                , new { number = 5, title = "Уменьшение премии", field = "finesSum", key = "id" }
                                , new { number = 6, title = "Премии", field = "rewardSum", key = "id" }
                                , new { number = 7, title = "Итого", field = "amount", key = "id" }
                                };
            return Json(columns);
        }
        [WebMethod, HttpPost]
        public JsonResult GetGridRows(string beginDate)
        {
            try
            {
                // Without a beginDate, or when it cannot be parsed, the month starts on the first
                // day of the current calendar month; a parse failure is only logged, so the
                // request still returns that month's rows.
                var begin = DateTimeExt.BeginOfMonth(DateTime.Now);
                if (beginDate != null)
                {
                    try
                    {
                        begin = DateTimeExt.ParseProductionMonth(beginDate);
                    }
                    catch (Exception)
                    {
                        logger.Error(@"Ошибка парсинга начальной даты. beginDate: " + beginDate);
                    }
                }

                var employees = GetEmployees();
                // Inner join: an employee whose position_id has no matching position is dropped,
                // and the name is surname, name and patron joined by single spaces.
                var employeeProjections = employees
                    .Join(db.Positions,
                        e => e.position_id,
                        p => p.id,
                        (e, p) => new { id = e.id, name = e.surname + " " + e.name + " " + e.patron, position = p.name});

                // Salary rows are matched by exact equality of month with begin, and employees
                // without a matching row for that month do not appear in the result.
                var salaryProjections = db.Salary
                    .Where(s => s.month == begin)
                    .Join(employeeProjections,
                          s => s.employee_id,
                          ed => ed.id,
                          (s, ed) => new 
                          {
                              id = ed.id,
                              name = ed.name,
                              position = ed.position,
                              staticPart = s.staticPart,
                              bonusPartCalculates = s.bonusPartCalculates,
                              finesSum = s.finesSum,
                              rewardSum = s.rewardSum,
                              amount = s.amount
                          });
                return Json(salaryProjections);
            }
            catch (Exception ex)
            {
                // Errors end here, including the exception GetEmployees throws for an unknown
                // user, and the client then receives { success = false } instead of rows.
                Core.Web.NLogExt.WebError(logger, String.Format("Ошибка при получение данных для кендо-грида по диапазону с начальной датой {0}", beginDate), ex);
                return Json(new { success = false });
            }
        }

        #endregion

        /// <summary>
        /// Returns everyone for the Administrator, Director and Accountant roles as judged by
        /// IsInRoles; any other user gets their own record and those below it in the tree.
        /// </summary>
        private IQueryable<Employee> GetEmployees()
        {
            var employees = db.Employees.AsQueryable();
            var principal = System.Web.HttpContext.Current.User;

            if (!principal.IsInRoles("Administrator", "Director", "Accountant"))
            {
                var userName = principal.Identity.Name;
                var userEmployee = db.Employees.FirstOrDefault(e => e.userName == userName);
                if (userEmployee != null)
                {
                    var userTreeKey = userEmployee.treeKey;
                    // IndexOf(...) == 0 keeps keys that start with the user's treeKey; for a user
                    // with treeKey "01.02", both "01.02" and "01.02.05" match while "01.03" does
                    // not.
                    employees = employees.Where(e => e.treeKey.IndexOf(userTreeKey) == 0);
                }
                else
                {
                    // A non-privileged login with no employee record is treated as an error rather
                    // than as an empty list.
                    string error = String.Format("В базе данных не найдена информация по пользователю {0}", userName);
                    Core.Web.NLogExt.WebError(logger, error);
                    throw new Exception(error);
                }

            }
            return employees;
        }
        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.OlapServerSettings; }
        }

        /// <summary>
        /// Defaults handed to the base controller: empty report parameters ("{}") and a date range
        /// from the first of the current month to today.
        /// </summary>
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            return new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>
                {
                    {UserSettingsEnum.OlapReportParameters, "{}"},
                    {UserSettingsEnum.DateRange ,DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(DateTime.Today.BeginOfMonth(), DateTime.Today)}
                });
        }
    }
}
