/*
 * Serves a report of one indicator broken down by period, read from an OLAP cube. Index fills the
 * ViewBag from saved user settings; GetSubGroups returns grid JSON; ExportExcel queues a workbook
 * job. Both data paths go through GetBuilder, which loads the indicator row, picks a growth or
 * plain measure creator, and groups rows by the one selected field for the grid or by every
 * requested group for Excel. On a request without group filters, GetOlapJsons runs the MDX a
 * second time with all row axes removed to get a totals row, and GetSubGroupsServer appends a
 * date-range object to the JSON array.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Spatial;
using MySqlConnector;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Core.Web;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using Dashboard.DAL;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using Microsoft.Ajax.Utilities;
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MesuareCreators;
using SystemExt;
using UserSettings.Interfaces;

namespace Dashboard.Controllers.Reports
{
    /// <summary>
    /// Holds one period's date with a decimal value per indicator key.
    /// </summary>
    public class PeriodIndicatorsData
    {
        public DateTime Period { get; set; }
        public Dictionary<string, decimal> IndicatorValues { get; set; }
    }

    public class ReportByPeriodsOLAPController : BaseReportController
    {

        /// <summary>
        /// The report page; date replaces the saved report date, indicator replaces the saved indicator (0 - none).
        /// </summary>
        public ActionResult Index(string date, int indicator = 0)
        {
            try
            {
                // These three settings are registered before InitViewBag, which may override
                // reportDate and then reads selectedSubGroup and selectedIndicatorsPeriod.
                UserSettingsJsonBuilder.Add(UserSettingsEnum.selectedGroup, UserSettingsEnum.reportDate, UserSettingsEnum.SalesIndicatorsReportSettings);
                InitViewBag(date, indicator);
                return View();
            }
            catch (Exception ex)
            {
                // Any failure while reading settings or loading indicators is logged and answered
                // with the Error view instead of propagating.
                logger.Error("При обращении к Index произошла ошибка: " + ex);
                return View("Error");
            }
        }

        #region last PeriodIndicators.cshtml

        /// <summary>
        /// The report date override is applied before SaveUserSettingsBuilderToViewBag, so the view
        /// receives the overridden range.
        /// </summary>
        private void InitViewBag(string date, int indicator)
        {
            if (!string.IsNullOrEmpty(date))
            {
                // A single date becomes a one-day range whose begin and end are the same parsed
                // value.
                var dateParse = date.ParseJS();
                UserSettingsJsonBuilder.Override(UserSettingsEnum.reportDate, DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(dateParse, dateParse));
            }
            SaveUserSettingsBuilderToViewBag();

            // The saved subgroup setting holds an indicator id and defaults to "23". A non-numeric
            // value makes int.Parse throw, which Index catches. With 23 saved, indicator=5 gives
            // SelectedIndex 5, and indicator=0 keeps 23.
            int settingsindicator = int.Parse(UserSettingsJsonBuilder.GetUserSettingValue(UserSettingsEnum.selectedSubGroup));
            if (indicator != 0)
                settingsindicator = indicator;
            ViewBag.SelectedIndex = settingsindicator;

            // The saved period defaults to "0" and becomes the preselected value of the period
            // drop-down.
            var period = int.Parse(UserSettingsJsonBuilder.GetUserSettingValue(UserSettingsEnum.selectedIndicatorsPeriod));

            // Each PeriodNames entry becomes an option whose id is the PeriodType cast to int and
            // whose text is its name.
            ViewBag.periods = new SelectList(PeriodsManager.PeriodNames.Select(s => new { id = (int)s.Key, name = s.Value}), "id", "name", period);
            ViewBag.periodsEnum = HtmlExt.EnumToJsDictionary<PeriodType>();
            ViewBag.Indexes = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt).OrderBy(i => i.name);
        }
        #endregion

        #region графики

        public ActionResult GetReportSettings()
        {
            try
            {
                // On success this returns the stored settings for the PeriodIndicatorsReport type;
                // GET is allowed. On failure the client receives {"success":false} as text/json.
                var chartPeriods = ReportSettingsMngr.ReportSettings(ReportType.PeriodIndicatorsReport, db);
                return Json(chartPeriods, JsonRequestBehavior.AllowGet);
            }
            catch (Exception exp)
            {
                logger.WebError("При данных по показателям продаж произошла ошибка: " + exp);
                var json = new JavaScriptSerializer().Serialize(new { success = false });
                return Content(json, "text/json");
            }
        }

        #endregion

        #region Excel
        /// <summary>
        /// Only queues the export. The JSON reply says the job was accepted; the finished file is
        /// reported separately. SQL errors, other errors and a null request each produce their own
        /// user message, and success is sent only when no error text was set.
        /// </summary>
        public ActionResult ExportExcel(SubGroupParameter data)
        {
            string error = "";
            string message = "";

            if (data != null)
            {
                try
                {
                    String fileDir = Server.MapPath("~/Temp/Excel/Reports/");
                    var userName = GetCurrentUserName();
                    // forExcel=true makes the rows group by every field in data.groups, not just
                    // the selected one.
                    var builder = GetBuilder(data, true);
                    ExcelExportHelper.ExportExcelAsync(logger,
                                                               db,
                                                               builder,
                                                               data,
                                                               fileDir,
                                                               "Отчет по периодам",
                                                               userName,
                                                               "Отчет по периодам");

                    message = "Задание на выгрузку в Excel принято. Дождитесь уведомление об окончании операции.";
                }
                catch (MySqlException exp)
                {
                    logger.Error(string.Format("Ошибка выполнения SQL-запроса в ReportByPeriodsOLAPController/ExportExcel ({0}). Ошибка: {1}", data, exp));
                    error = "Ошибка формирования Excel документа. Обратитесь к администратору.";
                }
                catch (Exception exp)
                {
                    logger.Error(string.Format("Ошибка в ReportByPeriodsOLAPController/ExportExcel ({0}). Ошибка: {1}", data, exp));
                    error = "Не удалось произвести выгрузку в Excel. Попробуйте уменьшить количество данных.";
                }
            }
            else
            {
                logger.Error("Ошибка в ReportByPeriodsOLAPController/ExportExcel (data = null)");
                error = "Ошибочные исходные данные для выгрузки в Excel. Обратитесь к администратору.";
            }
            if (string.IsNullOrEmpty(error))
                return Json(new { success = true, message }); 
            else
                return Json(new { success = false, error });
        }
        #endregion

        #region новый вариант

        /// <summary>
        /// Mutates data: sets isAverage and replaces measures with the single measureName of the
        /// chosen indicator, which MdxToReportByPeriodsOLAP then receives as its measure. An
        /// aggregateType of "growth" in any letter case selects GrowthMeasureCreator with the
        /// period-type measure name; every other value selects MeasureCreator. WithRows is set
        /// before Build, which fills a builder newly created by the injected IMdxBuilderFactory.
        /// </summary>
        private IMdxBuilder GetBuilder(SubGroupParameter data, bool forExcel = false)
        {
            data.isAverage = db.IndicatorsByPeriodRpt.CheckIndicatorForAverage(data.indicator);

            var indicatorByPeriodRpt = db.IndicatorsByPeriodRpt.ById(data.indicator);
            data.measures = new string[] { indicatorByPeriodRpt.measureName };

            IMeasureCreator mc;
            if(indicatorByPeriodRpt.aggregateType.ToLower() == "growth")
                mc = new GrowthMeasureCreator(
                    RallerioMeasures.PeriodTypeMesuareName(data.period));
            else 
                mc = new MeasureCreator();

            var dimensionForReport = forExcel
                ? new DimensionForReport(data.groups)
                : new DimensionForReport(new[] { data.selectGroup.field });

            return new MdxToReportByPeriodsOLAP(data.measures[0], data.period, data, mc, dimensionForReport, data.top )
            {
                WithRows = true
            }.Build(ServicesExt.InjectionHelper.Resolve<IMdxBuilderFactory>().Create());
        }

        /// <summary>
        /// On any exception this logs and returns null rather than an ActionResult.
        /// </summary>
        public ActionResult GetSubGroups(SubGroupParameter data)
        {
            try
            {
                data.isAverage = db.IndicatorsByPeriodRpt.CheckIndicatorForAverage(data.indicator);

                var json = GetSubGroupsServer(data);
                return Content(json, "text/json");
            }
            catch (Exception exp)
            {
                logger.Error("При получении данных по показателям продаж произошла ошибка: " + exp);
                return null;
            }
        }

        private string GetSubGroupsServer(SubGroupParameter data)
        {
            // Null or empty groupIds means no group filters were sent; only such a request gets
            // the totals row and the date range.
            var isFirst = (data.groupIds == null || data.groupIds.Length == 0);
            var json = GetOlapJsons(data, isFirst);

            if (isFirst)
            {
                json = AddDateRangeToResponseJson(
                    data.BeginDate(),
                    data.EndDate(),
                    data.period,
                    json);
            }
            return json;
        }

        /// <summary>
        /// Expects json to be a JSON array ending in "]". For example, [{"a":1}] becomes
        /// [{"a":1},{"dateRange":{"beginDate":...,"endDate":...}}]. An empty array gets no comma
        /// and ends up holding only the dateRange object.
        /// </summary>
        private static string AddDateRangeToResponseJson(DateTime beginDate, DateTime endDate, PeriodType periodType, string json)
        {
            // исключаем последний символ - "]"
            json = json.Substring(0, json.Length - 1);

            // Если в полученном json что-то есть, то данные в нем заканчиваются на "}", и надо добавить в конце запятую
            if (!json.IsEmptyJsonArray())
            {
                json += ",";
            }

            // The requested dates pass through InitDateRangeByPeriod for the period type. The
            // resulting dates are then written with ToShortDateString, so their format follows the
            // current culture.
            var dateRange = PeriodsManager.InitDateRangeByPeriod(periodType, beginDate, endDate);
            var jsonDateRange = new { beginDate = dateRange.BeginDate.ToShortDateString(), endDate = dateRange.EndDate.ToShortDateString() };
            var serializer = new JavaScriptSerializer();
            return json + "{\"dateRange\":" + serializer.Serialize(jsonDateRange) + "}]";
        }

        public string GetOlapJsons(SubGroupParameter data, bool isFirst)
        {
            IMdxBuilder builder = GetBuilder(data);

            // The grid query. Its CellSet is read after the builder is altered below, so it must
            // be executed first.
            var cs = MdxRunner.Execute(builder.Build(), "");

            CellSet csSum = null;

            // Grouping by Delivery_name returns the elementary JSON at once, with no totals row.
            bool elementaryColumnGroup = data.selectGroup.field == "Delivery_name";

            string json = null;
            if (elementaryColumnGroup)
            {
                json = MdxExecutor.ToJsonElementary(cs, "Delivery_name", true);
                return json;
            }

            if (isFirst)
            {
                // Removing every row axis leaves a query over the same measures and filters
                // without grouping. Its result is the totals passed as csSum.
                while (!builder.RowsGet.IsEmpty())
                {
                    builder.RemoveLastRow();
                }
                csSum = MdxRunner.Execute(builder.Build(), "All = ");
            }
            // csSum stays null unless isFirst, so only the first request carries a footer row.
            json = MdxExecutor.ToJsonWithFooterRow(cs, data.selectGroup.field, csSum);


            return json;
        }
        #endregion

        /// <summary>
        /// The settings group under which this report's user settings are read and saved.
        /// </summary>
        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.ReportByPeriods; }
        }

        /// <summary>
        /// Defaults used when nothing is saved: a report date from the first day of the current
        /// month to today, period "0" and subgroup "23" (both parsed as ints by InitViewBag), and
        /// "{}" for the JSON settings. toplink "[]" is added only when a settings guid is supplied.
        /// </summary>
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            var defaultUs = new Dictionary<UserSettingsEnum, string>
                            {
                                {UserSettingsEnum.selectedGroup, "{}"},
                                {UserSettingsEnum.reportDate, DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(DateTime.Today.BeginOfMonth(), DateTime.Today)},
                                {UserSettingsEnum.selectedIndicatorsPeriod, "0"},
                                {UserSettingsEnum.selectedSubGroup, "23"},
                                {UserSettingsEnum.SalesIndicatorsReportSettings, "{}"},
                            };
            if (settingsGuid != null)
                defaultUs.Add(UserSettingsEnum.toplink, "[]");
            return new DashboardDefaultUserSettingProvider(defaultUs);
        }

    }


    /// <summary>
    /// Request model bound from the client and shared by both OLAP report controllers. Dates arrive
    /// as strings and are parsed on first use.
    /// </summary>
    public class SubGroupParameter
    {
        public string beginDate { get; set; }
        public string endDate { get; set; }

        /// <summary>
        /// DateTime.MinValue marks a date as not yet parsed; a parsed value equal to MinValue would
        /// be parsed again on each call.
        /// </summary>
        private DateTime _beginDate = DateTime.MinValue;
        private DateTime _endDate = DateTime.MinValue;

        private bool _columnsByMeasures = false;
        public bool ColumnsByMeasures
        {
            get
            {
                return _columnsByMeasures;
            }
            set
            {
                _columnsByMeasures = value;
            }
        }

        public bool top { get; set; }


        /// <summary>
        /// Parses beginDate with ParseJS on the first call and caches the result; EndDate does the
        /// same for endDate.
        /// </summary>
        public DateTime BeginDate()
        {
            if (_beginDate == DateTime.MinValue)
                _beginDate = beginDate.ParseJS();
            return _beginDate;
        }

        public DateTime EndDate()
        {
            if (_endDate == DateTime.MinValue)
                _endDate = endDate.ParseJS();

            return _endDate;
        }

        public int indicator { get; set; }
        public bool isAverage { get; set; }
        public PeriodType period { get; set; }
        public KendoGroup selectGroup { get; set; }
        public KendoGroupFilter[] groupIds { get; set; }
        public KendoGroup[] sortBy { get; set; }
        public string[] groups { get; set; }
        public string[] measures { get; set; }
        public string jsonFilters { get; set; }

        /// <summary>
        /// Empty or whitespace jsonFilters yield an empty dictionary; otherwise the JSON is turned
        /// into filter values through a fresh database context, released once they are read.
        /// </summary>
        public IDictionary<string, IEnumerable<string>> GetFilters()
        {
            if (jsonFilters.IsNullOrWhiteSpace())
                return new Dictionary<string, IEnumerable<string>>();

            using (DashboardDB databaseContext = DashboardDB.Create())
            {
                // Keys are field names mapped to Filter lists. FiltersGetter resolves them against
                // the context, and the result is returned before the context is disposed.
                Dictionary<string, IEnumerable<Filter>> filters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<Filter>>>(jsonFilters);

                return FiltersGetter.GetFilters(databaseContext, filters);
            }
        }

        /// <summary>
        /// Used in ExportExcel log messages. It serializes the raw date strings, period name,
        /// indicator, measures and filter JSON, but not groups or selectGroup.
        /// </summary>
        public override string ToString()
        {
            var jsonPeriod = new { startDate = beginDate, endDate = endDate, period = period.ToString(), indicator = indicator, measures = measures, jsonFilters = jsonFilters };

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(jsonPeriod);
        }
    }

}
