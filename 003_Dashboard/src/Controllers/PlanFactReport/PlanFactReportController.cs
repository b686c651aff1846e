/*
 * Serves a plan-fact analysis page whose grid rows are employees. GetSubGroups picks the
 * employees: one by id, the subordinates of the last selected group by the parent's full name, or
 * the top-level employees or the current user. It passes them to a getter chosen through
 * PlanFactFabric by display variant and writes the per-employee values as Kendo group JSON, with a
 * dateRange element when no group is selected. FindEmployees searches names under the root
 * employee's tree key and links each match to its ancestors in an id-keyed dictionary, then
 * returns the root node. Errors are logged, and the data actions return null.
 */
using Dashboard.Constants;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx.Common;
using SystemExt;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Text;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Core.Web;
using Core.Web.Security.Principal;
using DashboardModels.Models.PlanFactReport;
using UserSettings.Interfaces;
using WebGrease.Css.Extensions;

namespace Dashboard.Controllers.PlanFactReport
{
    public class PlanFactReportController : BaseReportController
    {
        #region Index

        public ActionResult Index(int? indicator
                                  , int? displayIndex
                                  , string date
                                  , int? employee
                                  , int periodType = -1
                                  , bool lastMonth = false
                                  , Guid? guid = null)
        {
            try
            {
                if (employee != null)
                    ViewBag.selectedEmployeeId = employee.Value;
                  
                // The optional guid is passed through to InitViewBag along with the date and
                // period inputs.
                InitViewBag(date
                          , indicator
                          , displayIndex
                          , periodType
                          , lastMonth
                          , guid);

                return View();
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении план-фактного анализа произошла ошибка", ex);
                return View("Error");
            }
        }

        /// <summary>
        /// Serialized by Json as objects with id, columnName and columnTitle.
        /// </summary>
        public class DateColumn
        {
            public int id;
            public string columnName;
            public string columnTitle;
        }

        public ActionResult GetValueColumns(DateTime beginDate
                                            , DateTime endDate
                                            , PeriodType periodType)
        {
            try
            {
                // Each period returned by SplitByPeriodType becomes exactly one grid column, in
                // the order returned.
                var dates = new Range<DateTime>(beginDate, endDate).SplitByPeriodType(periodType);
                // A period type with no title function makes the indexer throw; the catch logs it
                // and null is returned.
                var convertFunc = DateMdxHelper.GetDateTitleByPeriod[periodType];

                var columns = new List<DateColumn>();
                for (int i = 0; i < dates.Count(); i++)
                {
                    columns.Add(new DateColumn()
                    {
                        id = i
                        ,columnName = dates[i].ToString("dd_MM_yyyy")
                        ,columnTitle = convertFunc(dates[i])
                    });
                }

                return Json(columns, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении колонок план-фактного анализа произошла ошибка", ex);
            }

            return null;
        }

        #endregion Index

        #region Get


        public ActionResult GetSubGroups(DateTime beginDate
                                        , DateTime endDate
                                        , int indicator
                                        , int displayVariantId
                                        , PeriodType periodType
                                        , KendoGroup selectGroup
                                        , KendoGroupFilter[] groupIds
                                        , int? employeeId
                                        , bool byPeriods)
        {
            try
            {
                // A single employee is loaded only when employeeId is given and no group is
                // expanded. Otherwise GetEmployees runs, and with null groupIds it returns the
                // top-level employees or the current user.
                var employees = employeeId.HasValue && groupIds == null ?
                    GetEmployee(employeeId.Value, beginDate) :
                    GetEmployees(groupIds, beginDate);

                // An empty employee list skips the getter entirely, so ToJson receives an empty
                // dictionary and returns "[]", plus dateRange when groupIds is null.
                var employeesPlanFactByPeriod = employees.Length == 0 ?
                        new Dictionary<int, Dictionary<string, string>>() :
            PlanFactFabric.GetPlanFactGetter(Const.DisplayVariants.FirstOrDefault(el => el.id == displayVariantId))
                            .GetPlanFactInfo(indicator, employees, new Range<DateTime>(beginDate, endDate), periodType,
                                byPeriods);
                // The requested, unadjusted dates are passed on; only the dateRange element
                // adjusts them by period.
                var json = ToJson(beginDate, endDate, periodType, selectGroup, groupIds, employeesPlanFactByPeriod);
                return Content(json, "text/json");
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении план-фактного анализа произошла ошибка", ex);
                return null;
            }
        }

        /// <summary>
        /// Writes one level-0 group per employee. Its value is the row's "name" entry and its
        /// groupId is the employee id, so the client can expand that employee next. Every other row
        /// pair becomes an aggregate written as "key":{"sum":value}, with the value inserted
        /// without quotes.
        /// </summary>
        private static string ToJson(DateTime beginDate
                            , DateTime endDate
                            , PeriodType periodType
                            , KendoGroup selectGroup
                            , KendoGroupFilter[] groupIds
                            , Dictionary<int, Dictionary<string, string>> employeesPlanFactByPeriod)
        {
            var sb = new StringBuilder();
            sb.Append("[");
            var first = true;
            foreach (var item in employeesPlanFactByPeriod)
            {
                if (first)
                    first = false;
                else
                    sb.Append(",");
                var row = item.Value;
                sb.AppendFormat("{{");
                sb.AppendFormat("\"field\": \"{0}\",", selectGroup.field);
                // Every row must contain a "name" key; a missing one throws KeyNotFoundException,
                // which GetSubGroups logs before returning null.
                sb.AppendFormat("\"value\":\"{0}\",", row["name"]);
                sb.Append("\"items\": [], \"hasSubgroups\":\"true\",");
                sb.Append("\"aggregates\":{");
                //Выставляется id группы как id сотрудника     
                sb.AppendFormat("\"groupId\": \"{0}\",", item.Key);
                var firstRecord = true;
                row.Where(el => el.Key != "name").ForEach(el =>
                {
                    if (firstRecord)
                        firstRecord = false;
                    else
                        sb.Append(",");
                    sb.AppendFormat("\"{0}\":{{\"sum\":{1}}}", el.Key, el.Value);
                });
                sb.Append("}, \"level\":0}");
            }
            sb.Append("]");
            var result = sb.ToString();
            // Only null counts as "no selection" here; an empty groupIds array gets no dateRange
            // element.
            if (groupIds == null)
            {
                //Если сотрудник не выбран добавляем ответ диапазон дат (для того чтобы корректное отображать колонки)
                result = AddDateRangeToResponseJson(beginDate, endDate, periodType, result);
            }
            return result;
        }

        public ActionResult GetExcel(DateTime beginDate
                                    , DateTime endDate
                                    , int indicator
                                    , int displayVariantId
                                    , PeriodType periodType
                                    , string[] measures
                                    , bool byPeriods)
        {
            try
            {
                return Content("");
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении Excel из план-фактного анализа произошла ошибка", ex);
                return null;
            }
        }


        /// <summary>
        /// Removes the closing bracket, adds a comma unless the array is empty, then appends
        /// {"dateRange":{...}} and closes the array again. For example, "[]" becomes
        /// "[{"dateRange":{...}}]". Dates are written with the current culture's short format.
        /// </summary>
        private static string AddDateRangeToResponseJson(DateTime beginDate
                                                        , DateTime endDate
                                                        , PeriodType periodType
                                                        , string json)
        {
            var dateRange = PeriodsManager.InitDateRangeByPeriod(periodType, beginDate, endDate);
            var rsult = new
            {
                beginDate = dateRange.BeginDate.ToShortDateString(),
                endDate = dateRange.EndDate.ToShortDateString()
            };

            var dataRangeJsonStr = new JavaScriptSerializer().Serialize(rsult);
            // This check keeps an empty array from turning into "[," followed by the object.
            if (json.IsEmptyJsonArray())
                json = json.Substring(0, json.Length - 1) + "";
            else
                json = json.Substring(0, json.Length - 1) + ",";
            json = json + "{\"dateRange\":" + dataRangeJsonStr + "}]";
            return json;
        }

        #endregion Get

        #region Common

        private Employee[] GetEmployees(IEnumerable<KendoGroupFilter> groupIds, DateTime beginDate)
        {
            Employee[] employees;
            
            if (groupIds == null)
            {
                // Any one of these four roles counts as a root user.
                var isRootUser = User.IsInRoles("Administrator", "Director", "SmallAdmin", "Accountant");

                var employee = GetCurrentEmployee();

                // Root users get every visible top-level employee (no parent) whose end date is
                // absent or after beginDate. Other users get only their own visible record, with
                // no end-date check. The cast gives the conditional one expression type for both
                // lambdas, so the filter stays a query expression.
                employees = db.Employees
                    .Where(isRootUser ? (Expression<Func<Employee, bool>>)(el => el.parent_id == null && el.isVisible && (el.endDate == null || el.endDate > beginDate)) : (el => el.id == employee.id && el.isVisible))
                                                    .ToArray();
            }
            else
            {
                // The last group's value is matched against the parent's surname, name and patron
                // joined by single spaces. Children of every parent with that exact full name are
                // returned.
                var parentFio = groupIds.Last().value;
                employees = db.Employees
                    .Where(el => el.Parent.surname + " " + el.Parent.name + " " + el.Parent.patron == parentFio && el.isVisible && (el.endDate == null || el.endDate > beginDate))
                    .ToArray();
            }
            return employees;
        }

        /// <summary>
        /// Returns an array of zero or one employee, using the same visibility and end-date filter
        /// as GetEmployees.
        /// </summary>
        private Employee[] GetEmployee(int employeeId, DateTime beginDate)
        {
            return db.Employees
                .Where(e => e.id == employeeId && e.isVisible && (e.endDate == null || e.endDate > beginDate))
                .ToArray();
        }

        #endregion Auxillary

        #region Find employees

        /// <summary>
        /// Node cache keyed by employee id. BuildHierarchyEmployee fills it and FindEmployees reads
        /// the root from it. It lives as long as the controller instance and is never cleared.
        /// </summary>
        private Dictionary<int, HierarchyEmployeeItem> _hierarchyEmployee = new Dictionary<int, HierarchyEmployeeItem>();

        /// <summary>
        /// Adds a node for the employee, builds or fetches its parent's node recursively, and
        /// attaches itself to that parent. A node already in the cache returns at once, so each
        /// node is linked to its parent only once. For example, building C under B under A links
        /// A→B→C; a later D under B adds D and links it to the cached B. Recursion stops at an
        /// employee with no Parent.
        /// </summary>
        private HierarchyEmployeeItem BuildHierarchyEmployee(Employee emp)
        {
            if (emp == null)
                return null;
            var empId = emp.id;
            if (!_hierarchyEmployee.ContainsKey(empId))
            {
                var hierarchyItem = new HierarchyEmployeeItem()
                {
                    id = empId,
                    parentId = emp.parent_id,
                    children = new List<HierarchyEmployeeItem>(),
                };
                _hierarchyEmployee.Add(
                    key: empId,
                    value: hierarchyItem
                    );
                var hirarchyEmp = BuildHierarchyEmployee(emp.Parent);
                if (hirarchyEmp != null)
                    hirarchyEmp.children.Add(hierarchyItem);
            }
            return _hierarchyEmployee[empId];
        }

        public JsonResult FindEmployees(string text, DateTime beginDate)
        {
            try
            {
                // For a root user, the first top-level employee is the root; for anyone else it is
                // their own record.
                var root = GetEmployees(null, beginDate).FirstOrDefault();
                // A null text throws here; the catch logs it and returns null.
                text = text.ToLower();

                if (root != null)
                {
                    var employeeRootTreeKey = root.treeKey;
                    // Only employees whose treeKey starts with the root's treeKey are matched,
                    // which restricts the search to the root's subtree.
                    foreach (var employee in db.Employees
                        .Where(employee => (employee.name.Contains(text) || employee.surname.Contains(text)) && employee.treeKey.StartsWith(employeeRootTreeKey))
                        .ToList()
                        )
                    {
                        // Each match pulls in its whole ancestor chain, so the tree contains the
                        // paths from the matches up to the top.
                        BuildHierarchyEmployee(employee);
                    }

                    // With no match under the root the answer carries no employee.
                    var result = _hierarchyEmployee.ContainsKey(root.id) ? _hierarchyEmployee[root.id] : null;
                    // The returned node is serialized with its nested children. Json without
                    // AllowGet rejects GET requests, so this action answers only non-GET calls.
                    return Json(new
                    {
                        success = true,
                        employee = result
                    });   
                }
                else
                {
                    // The root lookup found nothing, for example when a non-root user has no
                    // visible employee record.
                    return Json(new
                    {
                        success = false,
                        message = $"Не найден корневой пользователь. beginDate={beginDate}, text ={text}"
                    });   
                }
                
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При фильтрации по сотрудникам в план-фактном анализе произошла ошибка, text = " + text, ex);
                return null;
            }
        }

        #endregion Find employees

        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.PlanFactReport; }
        }

        /// <summary>
        /// The default date interval runs from the first day of the current month to today.
        /// ColumnStateInAbstractGrid gets its empty-array default only when a settings guid is
        /// given.
        /// </summary>
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            var dict = new Dictionary<UserSettingsEnum, string>
            {
                {UserSettingsEnum.FilterCheckBoxesStore, "{}"},
                {UserSettingsEnum.DateInterval, DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(DateTime.Today.BeginOfMonth(), DateTime.Today)},
                {UserSettingsEnum.NormGridWorkOrderPeriodGrouping, "0"},
                {UserSettingsEnum.NormGridAvailabilityMinDate, "23"},
                {UserSettingsEnum.NormGridAvailabilityMaxDate, "1"},
                {UserSettingsEnum.NormGridShowOnlyAbsolutes, "false"}
            };

            if (settingsGuid.HasValue)
                dict.Add(UserSettingsEnum.ColumnStateInAbstractGrid, "[]");

            return new DashboardDefaultUserSettingProvider(dict);
        }
    }
}
