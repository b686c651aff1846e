/*
 * Serves a plan-fact analysis page whose grid rows are groups read from an MDX source. Index fills
 * the view bag and renders the page, and GetValueColumns turns a date range into one column
 * descriptor per period. GetSubGroups reads the indicator's measure name and asks
 * MdxToReportKSPlanFacts for values keyed by group. It writes them by hand as a JSON array of
 * top-level Kendo groups, and when no group filter is given it adds a dateRange object as the last
 * array element. Failures are logged: Index then shows the Error view and the data actions return
 * null.
 */
using Dashboard.Constants;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx.Common;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Dashboard.Controllers.PlanFactReport;
using SystemExt;
using Dashboard.Controllers.Reports;
using Core.Web;
using UserSettings.Interfaces;
using WebGrease.Css.Extensions;

namespace Dashboard.Controllers.PlanFactKS
{
    public class PlanFactKSController : BaseReportController
    {
        #region Index

        public ActionResult Index(int? indicator
                                  , int? displayIndex
                                  , string date
                                  , int? employee
                                  , int periodType = -1
                                  , bool lastMonth = false)
        {
            try
            {
                // cardType is set only when an indicator is supplied; otherwise the view bag
                // leaves it unset.
                if (indicator != null)
                    ViewBag.cardType = indicator.Value;

                if (employee != null)
                    ViewBag.selectedEmployeeId = employee.Value;
                InitViewBag(date
                          , indicator
                          , displayIndex
                          , periodType
                          , lastMonth);

                return View();
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении план-фактного анализа произошла ошибка", ex);
                return View("Error");
            }
        }

        /// <summary>
        /// The public fields are serialized by Json as objects with id, columnName and columnTitle,
        /// so renaming a field changes what the client receives.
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

                // Each DateTime from SplitByPeriodType becomes exactly one column, in the order
                // returned.
                var dates = new Range<DateTime>(beginDate, endDate).SplitByPeriodType(periodType);
                // The dictionary indexer throws for a period type with no title function; the
                // catch below logs it and the action returns null.
                var convertFunc = DateMdxHelper.GetDateTitleByPeriod[periodType];



                var columns = new List<DateColumn>();
                for (int i = 0; i < dates.Count(); i++)
                {
                    columns.Add(new DateColumn()
                    {
                        id = i
                        , columnName = dates[i].ToString("dd_MM_yyyy")
                        , columnTitle = convertFunc(dates[i])
                    });
                }

                return Json(columns, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении колонок план-фактного анализа КС произошла ошибка", ex);
            }

            // Reached only after an exception has been logged.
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

                var result = GetSubGroupsServer(beginDate, endDate, indicator, periodType, selectGroup, groupIds, byPeriods);

                return Content(result, "text/json");
            }
            catch (Exception ex)
            {
                logger.WebErrorWithStatusCode("При получении план-фактного анализа произошла ошибка", ex);
                return null;
            }
        }

        private string GetSubGroupsServer(DateTime beginDate, DateTime endDate, int indicator, PeriodType periodType,
           KendoGroup selectGroup, KendoGroupFilter[] groupIds, bool byPeriods)
        {
            // The indicator id selects the measure name that is passed into the MDX query.
            var measure = db.IndicatorsByPeriodRpt.ById(indicator).measureName;

            var sqlToReport = new MdxToReportKSPlanFacts(db);
            var planFactByPeriod = sqlToReport.GetPlanFacts(beginDate, endDate, indicator, selectGroup, groupIds, periodType, measure, byPeriods);
            var result = CreateJSON(selectGroup, planFactByPeriod).ToString();

            // Both a null and an empty filter array count as "no group selected" here.
            if (groupIds == null || groupIds.Length == 0)
            {
                //Если сотрудник не выбран добавляем ответ диапазон дат (для того чтобы корректное отображать колонки) 
                result = AddDateRangeToResponseJson(beginDate, endDate, periodType, result);
            }
            return result;
        }

        /// <summary>
        /// Each dictionary entry becomes one level-0 group with an empty items list and
        /// hasSubgroups as the string "true". The entry key is escaped and used as both value and
        /// aggregates.groupId. Every inner pair except "name" becomes an aggregate written as
        /// "key":{"sum":value}, with the value inserted without quotes. For example, key A with
        /// {"name":"x","p":"10"} yields ..."value":"A",...,"aggregates":{"groupId":
        /// "A","p":{"sum":10}}, "level":0}.
        /// </summary>
        private static StringBuilder CreateJSON(KendoGroup selectGroup,
            Dictionary<string, Dictionary<string, string>> planFactByPeriod)
        {
            var sb = new StringBuilder();
            sb.Append("[");
            var first = true;
            foreach (var item in planFactByPeriod)
            {
                // Writes a comma before every object but the first, so the array never has a
                // trailing comma.
                if (first)
                    first = false;
                else
                    sb.Append(",");
                var row = item.Value;
                sb.AppendFormat("{{");
                sb.AppendFormat("\"field\": \"{0}\",", selectGroup.field);
                sb.AppendFormat("\"value\":\"{0}\",", NormalizeString(item.Key));
                sb.Append("\"items\": [], \"hasSubgroups\":\"true\",");
                sb.Append("\"aggregates\":{");
                sb.AppendFormat("\"groupId\": \"{0}\",", NormalizeString(item.Key));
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
            return sb;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        /// quote is not doubled again. For example, a"b becomes a\"b.
        /// </summary>
        private static string NormalizeString(string message)
        {
            return message
                .Replace("\\", @"\\")
                .Replace("\"", "\\\"");
        }

        /// <summary>
        /// Removes the closing bracket and adds a comma unless the array is empty. It then appends
        /// {"dateRange":{"beginDate":...,"endDate":...}} and closes the array again, so "[]"
        /// becomes "[{"dateRange":{...}}]". ToShortDateString formats with the current culture.
        /// </summary>
        private static string AddDateRangeToResponseJson(DateTime beginDate, DateTime endDate, PeriodType periodType,
            string json)

        {
            // The requested dates are first adjusted by PeriodsManager for the period type, and
            // the adjusted bounds are the ones sent.
            var dateRange = PeriodsManager.InitDateRangeByPeriod(periodType, beginDate, endDate);
            var rsult = new
            {
                beginDate = dateRange.BeginDate.ToShortDateString(),
                endDate = dateRange.EndDate.ToShortDateString()
            };

            var dataRangeJsonStr = new JavaScriptSerializer().Serialize(rsult);
            // Without this check, an empty array would become "[," and the output would be invalid
            // JSON.
            if (json.IsEmptyJsonArray())
                json = json.Substring(0, json.Length - 1) + "";
            else
                json = json.Substring(0, json.Length - 1) + ",";
            json = json + "{\"dateRange\":" + dataRangeJsonStr + "}]";
            return json;
        }

        #endregion Get

        /// <summary>
        /// Keys this controller's stored user settings to the PlanFactKS group.
        /// </summary>
        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.PlanFactKS; }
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
