/*
 * Serves a report that shows a chosen indicator by period from an OLAP cube, along with its page,
 * its settings and its period lists. GetResult and GetSubGroups both end in
 * GetOlapDataInJsonFormat: the request becomes an AnalizeGroupParameter, the indicator entity is
 * read from db, and MdxToAnalizeByPeriodsOLAP builds the queries that MdxRunner executes. At the
 * top level, when there are no group filters, a second query without rows returns the totals that
 * ToJsonWithFooterRow adds as a footer. GetDefaultProvider supplies the setting values used when a
 * user has none. Where an action catches an exception, it logs it and answers with the Error view
 * or with JSON whose success is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.DAL;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.AspNet.SignalR;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MesuareCreators;
using Core.Web;
using ServicesExt;

namespace Dashboard.Controllers.Reports
{
    public class AnalizeByPeriodsOLAPController : BaseReportController
    {
        /// <summary>
        /// The report page: the user's settings (or those of a ?guid= link) and the indicators to choose from.
        /// </summary>
        public ActionResult Index()
        {
            try
            {
                // These setting keys are registered with the builder before the next line writes
                // it to the ViewBag, so the page receives them.
                UserSettingsJsonBuilder.Add(UserSettingsEnum.AnalizeByPeriodsDateDefault, UserSettingsEnum.AnalizeByPeriodsPeriodTypeDefault,
                    UserSettingsEnum.AnalizeByPeriodsIndicatorDefault, UserSettingsEnum.AnalizeByPeriodsGroupersDefault, UserSettingsEnum.DebitoreGridDefault);
                SaveUserSettingsBuilderToViewBag();
                // Only the indicators that IndicatorsGetter returns for the current user are
                // offered, sorted by name and materialized before the view renders.
                ViewBag.Indexes = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt).OrderBy(i => i.name).ToArray();
                return View();
            }
            catch (Exception ex)
            {
                logger.Error("При обращении к Index произошла ошибка: " + ex);
                return View("Error");
            }
        }

        public ActionResult GetReportSettings()
        {
            try
            {
                // Reads report settings for the AnalizeByPeriod group, which is a different value
                // from the AnalizeByPeriodsRptFilter group returned by the UserSettingGroup
                // property.
                var result = ReportSettingsMngr.ReportSettings((int)UserSettingGroup.AnalizeByPeriod, db);
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                logger.WebError("При данных по показателям продаж произошла ошибка: " + e);
                // The failure answer is serialized by hand and sent as text/json, the same content
                // type the data actions use for their results.
                var result = new JavaScriptSerializer().Serialize(new { success = false });
                return Content(result, "text/json");
            }
        }

        public JsonResult GetPeriodValues(int? periodType, int? year)
        {
            // Both values are required; if either is missing, the action answers with success
            // false before any lookup.
            if (!periodType.HasValue || !year.HasValue)
            {
                return Json(new { success = false, msg = "Не указан тип периода или год" }, JsonRequestBehavior.AllowGet);
            }
            // The integer is cast without a range check, so any value other than Weeks or Months
            // passes through the switch untouched and ends in the "no data" answer below.
            var period = (PeriodType)periodType.Value;

            ProductionDateHelper productionDateHelper = new ProductionDateHelper("ConnectionString", logger);
            List<ProductionDateName> result = null;
            switch (period)
            {
                case PeriodType.Weeks:
                    result = productionDateHelper.GetProductionWeeksByYear(year.Value);
                    break;
                case PeriodType.Months:
                    result = productionDateHelper.GetProductionMonthsByYear(year.Value);
                    break;
            }
            // Also reached when the helper itself returns null for Weeks or Months.
            if (result == null)
            {
                return Json(new { success = false, msg = "Данные не получены" }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { success = true, data = result, msg = "Данные по отчетному периоду загружены" }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetSubGroups(AnalizeGroupParameter data)
        {
            try
            {
                var result = GetSubGroupsServer(data);
                return Content(result, "text/json");
            }
            catch (Exception e)
            {
                logger.Error("При получении данных по показателям продаж произошла ошибка: " + e);
                return Content(new JavaScriptSerializer().Serialize(new { success = false }), "text/json");
            }
        }

        /// <summary>
        /// Called by GetSubGroups. isFirst is true when the request carries no group filters
        /// (groupIds is null or an empty array), and that triggers the extra totals query.
        /// </summary>
        private string GetSubGroupsServer(AnalizeGroupParameter data)
        {
            var indicator = db.IndicatorsByPeriodRpt.ById(data.Indicator);

            bool isFirst = data.groupIds == null || data.groupIds.Length == 0;
            return GetOlapDataInJsonFormat(data, indicator, isFirst);
        }

        /// <summary>
        /// Builds the query through MdxToReportByPeriodsOLAP for the single dimension named by
        /// data.selectGroup.field, runs it with rows and, when isFirst is set, runs it once more
        /// without rows for the totals. The same report object is reused with WithRows toggled, and
        /// each build gets a new builder from the factory.
        /// </summary>
        public string GetOlapJsons(SubGroupParameter data, string measure,
                                                            PeriodType periodType, bool isFirst)
        {
            CellSet allAgreaments = null;

            var mesureCreator = new MeasureCreator();
            var dimensionProvider = new DimensionForReport(new[] { data.selectGroup.field });
            var mdxReport = new MdxToReportByPeriodsOLAP(measure, periodType, data, mesureCreator, dimensionProvider, false);
            mdxReport.WithRows = true;
            var builder = mdxReport.Build(InjectionHelper.Resolve<IMdxBuilderFactory>().Create());
            var resultWith = MdxRunner.Execute(builder.Build(), "");
            if (isFirst)
            {
                mdxReport.WithRows = false;
                var builderAll = mdxReport.Build(InjectionHelper.Resolve<IMdxBuilderFactory>().Create());
                // "All = " is passed to MdxRunner only for this totals run; the row query passes
                // an empty string.
                allAgreaments = MdxRunner.Execute(builderAll.Build(), "All = ");
            }

            // For the elementary Delivery_name grouping, the rows are returned by ToJsonElementary
            // and any totals are not used.
            if (data.selectGroup.field == MdxToSaleReports.fieldId)
                return resultWith.ToJsonElementary(MdxToSaleReports.fieldId, true);

            return resultWith.ToJsonWithFooterRow(data.selectGroup.field, allAgreaments);
        }

        /// <summary>
        /// All three arguments are required, and dateValue must parse with DateTime.Parse;
        /// otherwise the exception is logged and a JSON failure is returned.
        /// </summary>
        public ActionResult GetResult(string dateValue, int? periodType, int? indicator)
        {
            if (string.IsNullOrEmpty(dateValue) || !periodType.HasValue || !indicator.HasValue)
            {
                logger.Error(string.Format("При получении данных по отчёту \"Анализ по показателям продаж\" произошла ошибка: не указаны необходимые аргументы. Date = {0}, PeriodType = {1}, indicator = {2} ", dateValue, periodType, indicator));
                return Json(new { success = false, msg = "При получении данных произошла ошибка: не указаны необходимые аргументы." }, JsonRequestBehavior.AllowGet);
            }

            try
            {
                var parametr = new AnalizeGroupParameter() { DateValue = DateTime.Parse(dateValue), Period = (PeriodType)periodType.Value, Indicator = indicator.Value };
                var indicatorEntity = db.IndicatorsByPeriodRpt.ById(parametr.Indicator);
                // The parameter built here leaves groupIds null, so isFirst is always true and the
                // totals query always runs.
                bool isFirst = parametr.groupIds == null || parametr.groupIds.Length == 0;
                var result = GetOlapDataInJsonFormat(parametr, indicatorEntity, isFirst);

                return Content(result, "text/json");
            }
            catch (Exception e)
            {
                logger.Error("При получении данных для отчета Анализ по показателям продаж произошла ошибка: " + e);
                return Json(new { success = false, msg = "При получении данных для отчета \"Анализ по продажам\" произошла ошибка: не указаны необходимые аргументы." }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns the name of the fact column for the given date and period type. A missing period
        /// type or an unparseable date gives the last failure answer, and an empty name gives the
        /// first one.
        /// </summary>
        public JsonResult GetPeriodFactName(string dateValue, int? periodType)
        {
            if (periodType.HasValue)
            {
                DateTime tempDT;
                if (DateTime.TryParse(dateValue, out tempDT))
                {

                    var resultName = MdxToAnalizeByPeriodsOLAP.DateNameByPeriod(tempDT, (PeriodType)periodType.Value);
                    if (string.IsNullOrEmpty(resultName))
                    {
                        return Json(new { success = false, msg = "Не удалось получить занчение факта для выбранного периода." }, JsonRequestBehavior.AllowGet);
                    }

                    return Json(new { success = true, msg = "Имя столбца с фактом - " + resultName, name = resultName }, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(new { success = false, msg = "Не удалось получить занчение факта. Неверные аргументы в запросе." }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Runs the MdxToAnalizeByPeriodsOLAP query with rows, and runs it without rows only when
        /// isFirst is set. When the selected group is not elementary, the rows go out with a footer
        /// from allAgreaments, which stays null below the top level; otherwise ToJsonElementary
        /// formats them by FieldId.
        /// </summary>
        public string GetOlapDataInJsonFormat(AnalizeGroupParameter parametr, IndicatorsByPeriodRpt measure, bool isFirst)
        {
            CellSet allAgreaments = null;
            var mdxMngr = new MdxToAnalizeByPeriodsOLAP(parametr, measure);
            var result = MdxRunner.Execute(mdxMngr.BuildQuery(true), "");

            if (isFirst)
            {
                allAgreaments = MdxRunner.Execute(mdxMngr.BuildQuery(false), "All = ");
            }
            if (!mdxMngr.IsSelectElementaryGroup)
            {
                return result.ToJsonWithFooterRow(mdxMngr.SelectGroup, allAgreaments);
            }
            else
            {
                return result.ToJsonElementary(mdxMngr.FieldId, false);
            }
        }

        /// <summary>
        /// The settings group under which this report's filters are stored.
        /// </summary>
        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.AnalizeByPeriodsRptFilter; }
        }

        /// <summary>
        /// Defaults for settings the user has not saved: indicator 0, empty grouping and grid
        /// objects, and the current date, which is taken each time this runs.
        /// </summary>
        protected override UserSettings.Interfaces.IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            var settingsDic = new Dictionary<UserSettingsEnum, string>() { 
                {UserSettingsEnum.DebitoreGridDefault, "{}"}, 
                {UserSettingsEnum.AnalizeByPeriodsIndicatorDefault, 0.ToString()}, 
                {UserSettingsEnum.UrlDefault, "beginDate=01.01.2014&endDate=31.12.2049"}, 
                {UserSettingsEnum.AnalizeByPeriodsPeriodTypeDefault, "23"}, 
                {UserSettingsEnum.AnalizeByPeriodsGroupersDefault, "{}"}, 
                {UserSettingsEnum.AnalizeByPeriodsDateDefault, DateTime.Now.ToShortDateString()}};
            // A group sort default, an empty JSON array, is added only when settings come from a
            // guid; otherwise the key is absent from the defaults.
            if (settingsGuid.HasValue)
            {
                settingsDic.Add(UserSettingsEnum.AnalizeByPeriodsGroupSortDefault,"[]");
            }
            return new Helpers.DashboardDefaultUserSettingProvider(settingsDic);
        }
    }

    #region Для проброса параметров в MDX запрос.

    /// <summary>
    /// Carries the report request: the date, indicator and period, the grouping to show next, the
    /// group filters that narrow the query, sorting, measures and JSON filters.
    /// </summary>
    public class AnalizeGroupParameter
    {
        public DateTime DateValue { get; set; }
        public int Indicator { get; set; }
        public PeriodType Period { get; set; }
        public KendoGroup selectGroup { get; set; }
        public KendoGroupFilter[] groupIds { get; set; }
        public KendoGroup[] sortBy { get; set; }
        public string[] measures { get; set; }
        public string jsonFilters { get; set; }

        /// <summary>
        /// Returns an empty dictionary for a null, empty or whitespace jsonFilters. Otherwise it
        /// deserializes the string with Json.NET into lists of Filter per key and resolves them
        /// through FiltersGetter with a new DashboardDB context instead of a controller's db.
        /// </summary>
        public IDictionary<string, IEnumerable<string>> GetFilters()
        {
            if(string.IsNullOrWhiteSpace(jsonFilters))
                return new Dictionary<string, IEnumerable<string>>();

            return FiltersGetter.GetFilters(DashboardDB.Create(),Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<Filter>>>(jsonFilters));
        }
    }

    /// <summary>
    /// Settings of a date picker on the page: the period and the ids of its year and date HTML
    /// elements.
    /// </summary>
    public class DateSelectControl
    {
        public int Period { get; set; }
        /// <summary>
        /// Id of the year HTML element
        /// </summary>
        public string YearElement { get; set; }
        /// <summary>
        /// Id of the date HTML element
        /// </summary>
        public string DateElement { get; set; }
        /// <summary>
        /// Property describes is dateValue depends in period and year
        /// </summary>
        public bool IsDateDependsByYear { get; set; }
    }
    #endregion
}
