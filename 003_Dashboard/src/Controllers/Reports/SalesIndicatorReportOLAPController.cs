/*
 * Serves the sales-indicators report. Index puts user settings and the current user's non-growth
 * indicators into the ViewBag; GetSubGroups returns OLAP grid JSON; ExportExcel queues a workbook;
 * three detail actions return relational lists through SalesIndicatorsReportManager. GetBuilder
 * hands the whole SubGroupParameter to MdxToSaleReports. GetOlapJsons runs the resulting MDX and,
 * when groupIds is null, runs it again with the rows stripped to get a totals row.
 * ColumnsByMeasures is set only on the Excel path.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.BusinessLogic.Reports;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Core.Web;
using Dashboard.DAL;
using Dashboard.Helpers;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using SystemExt;
using UserSettings.Interfaces;

namespace Dashboard.Controllers.Reports
{
    public class SalesIndicatorReportOLAPController : BaseReportController
    {
        /// <summary>
        /// A static NLog logger named after this controller; the actions log through the inherited
        /// logger.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger(typeof(SalesIndicatorReportOLAPController).Name);

        /// <summary>
        /// The report page: the user's settings (or those of a ?guid= link) and the indicators whose measures can be chosen.
        /// </summary>
        public ActionResult Index()
        {
            try
            {
                UserSettingsJsonBuilder.Add(UserSettingsEnum.selectedGroup, UserSettingsEnum.reportDate, UserSettingsEnum.SalesIndicatorsReportSettings);
                SaveUserSettingsBuilderToViewBag();
                // ToArray runs the indicator query here, inside the try, instead of later during
                // view rendering. Growth indicators are excluded from this report.
                ViewBag.Indexes = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt).WithoutGrowthIndicators().OrderBy(i => i.name).ToArray();
                return View();
            }
            catch (Exception ex)
            {
                logger.Error("При обращении к Index произошла ошибка: " + ex);
                return View("Error");
            }
        }

        #region Excel
        /// <summary>
        /// The Excel path lays columns out by measures before building the query; the grid path
        /// leaves ColumnsByMeasures false. The reply only confirms the job was queued, with a fixed
        /// message on success.
        /// </summary>
        public ActionResult ExportExcel(SubGroupParameter data)
        {
            string error = null;
            if (data != null)
            {
                try
                {
                    data.ColumnsByMeasures = true;
                    String fileDir = Server.MapPath("~/Temp/Excel/Reports/");
                    var userName = GetCurrentUserName();
                    var builder = GetBuilder(data, true);

                    ExcelExportHelper.ExportExcelAsync(logger,
                                                               db,
                                                               builder,
                                                               data,
                                                               fileDir,
                                                               "Показатели продаж",
                                                               userName,
                                                               "Показатели продаж");
                }
                catch (MySqlException exp)
                {
                    logger.Error(string.Format("Ошибка выполнения SQL-запроса в SalesIndicatorReportOLAPController/ExportExcel ({0}). Ошибка: {1}", data, exp));
                    error = "Ошибка формирования Excel документа. Обратитесь к администратору.";
                }
                catch (Exception exp)
                {
                    logger.Error(string.Format("Ошибка в SalesIndicatorReportOLAPController/ExportExcel ({0}). Ошибка: {1}", data, exp));
                    error = "Не удалось произвести выгрузку в Excel. Попробуйте уменьшить количество данных.";
                }
            }
            else
            {
                logger.Error("Ошибка в SalesIndicatorReportOLAPController/ExportExcel (data = null)");
                error = "Ошибочные исходные данные для выгрузки в Excel. Обратитесь к администратору.";
            }
            if (string.IsNullOrEmpty(error))
                return Json(new { success = true, message = "Задание на выгрузку в Excel принято. Дождитесь уведомление об окончании операции." });
            else
                return Json(new { success = false, error });
        }
        #endregion

        #region Таблица
        private static IMdxBuilder GetBuilder(SubGroupParameter data, bool forExcel = false)
        {
            // Looks up data.period among PeriodNames. With no match, FirstOrDefault yields a
            // default KeyValuePair, so periodType becomes default(PeriodType) instead of throwing.
            PeriodType periodType = PeriodsManager.PeriodNames.FirstOrDefault(el => el.Key == data.period).Key;

            // Excel rows group by every field in data.groups; the grid groups by the selected
            // field only.
            var dimensionForReport = forExcel
                ? new DimensionForReport(data.groups)
                : new DimensionForReport(new[] { data.selectGroup.field });

            return new MdxToSaleReports(data, periodType, dimensionForReport)
            {
                WithRows = true
            }.Build(ServicesExt.InjectionHelper.Resolve<IMdxBuilderFactory>().Create());

        }
        #endregion

        #region графики

        public ActionResult GetReportSettings()
        {
            try
            {
                // Stored settings for the SalesIndicatorsReport type.
                var chartPeriods = ReportSettingsMngr.ReportSettings(ReportType.SalesIndicatorsReport, db);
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

        #region последняя версия 19.01.2017

        /// <summary>
        /// Failures are logged and answered with {"success":false} as text/json, so the client
        /// always receives JSON.
        /// </summary>
        public ActionResult GetSubGroups(SubGroupParameter parameters)
        {
            try
            {
                string json = GetOlapJsons(parameters);
                return Content(json, "text/json");
            }
            catch(Exception exp)
            {
                logger.WebError("При данных по показателям продаж произошла ошибка: " + exp);
                var json = new JavaScriptSerializer().Serialize(new { success = false });
                return Content(json, "text/json");
            }

        }

        /// <summary>
        /// Static and independent of controller state; everything it needs comes from data.
        /// </summary>
        public static string GetOlapJsons(SubGroupParameter data)
        {
            IMdxBuilder builder = GetBuilder(data);

            var cs = MdxRunner.Execute(builder.Build(), "");

            CellSet csSum = null;
            // Only a null groupIds triggers the totals query; an empty array does not. The totals
            // query runs before the Delivery_name check below.
            if (data.groupIds == null)
            {
                // Removing all row axes turns the query into a grand total over the same measures
                // and filters.
                while (!builder.RowsGet.IsEmpty())
                {
                    builder.RemoveLastRow();
                }
                csSum = MdxRunner.Execute(builder.Build(),
                                                  "All = ");
            }

            var elementaryGouping = data.selectGroup.field == "Delivery_name";
            if (elementaryGouping)
            {
                return MdxExecutor.ToJsonElementary(cs, "Delivery_name", true);
            }

            // csSum is null when groupIds was supplied, so no footer row is built.
            return MdxExecutor.ToJsonWithFooterRow(
                cs,
                data.selectGroup.field,
                csSum);

        }

        /// <summary>
        /// Returns the nomenclature views for the date range as a JSON array; on failure it logs
        /// and returns null.
        /// </summary>
        public ActionResult GetSalesIndicatorsNomenclature(DateTime beginDate, DateTime endDate, Filter[] filters = null)
        {
            try
            {
                var viewsData = new SalesIndicatorsReportManager(db).GetNomenclatureViewsByDate(beginDate, endDate).ToArray();
                return Json(viewsData, JsonRequestBehavior.AllowGet);
            }
            catch (Exception exp)
            {
                logger.WebError(string.Format("При формировании данных по показателям продаж произошла ошибка:  {0}", exp));
                return null;
            }
        }

        /// <summary>
        /// Filter bound from the request: a field name with an optional integer value.
        /// </summary>
        public class Filter
        {
            public string field { get; set; }
            public int? value { get; set; }
        }

        /// <summary>
        /// Without a Kendo request the full list is returned; with one, ToDataSourceResult applies
        /// the grid's paging, sorting and filtering first.
        /// </summary>
        public ActionResult GetSalesIndicatorsContactDeliveries(DateTime beginDate, DateTime endDate, int contact_id, [DataSourceRequest]DataSourceRequest request = null)
        {
            try
            {
                var viewsData = new SalesIndicatorsReportManager(db).SalesIndicatorsViews(beginDate, endDate, contact_id);
                return request == null
                    ? Json(viewsData, JsonRequestBehavior.AllowGet)
                    : Json(viewsData.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            catch (Exception exp)
            {
                logger.WebError("При получении отгрузок по контактам произошла ошибка: " + exp);
                return null;
            }
        }

        public ActionResult GetSalesIndicatorNomenclatureDeliveries(DateTime beginDate, DateTime endDate, int good_id, [DataSourceRequest]DataSourceRequest request = null)
        {
            try
            {
                // Same pattern as the contact deliveries, keyed by good_id.
                var viewsData = new SalesIndicatorsReportManager(db).GetSalesIndicatorNomenclatureDeliveries(beginDate, endDate, good_id);
                return request == null
                    ? Json(viewsData, JsonRequestBehavior.AllowGet)
                    : Json(viewsData.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            catch (Exception exp)
            {
                logger.WebError("При получении отгрузок по товарам произошла ошибка: " + exp);
                return null;
            }
        }


        #endregion

        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.SalesIndicatorsReport; }
        }

        /// <summary>
        /// Defaults: a report date from the first day of the current month to today and "{}" for
        /// group and report settings; toplink "[]" is added only when a settings guid is supplied.
        /// </summary>
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            var defaultUs = new Dictionary<UserSettingsEnum, string>
                            {
                                {UserSettingsEnum.selectedGroup, "{}"},
                                {UserSettingsEnum.reportDate, DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(DateTime.Today.BeginOfMonth(), DateTime.Today)},
                                {UserSettingsEnum.SalesIndicatorsReportSettings, "{}"},
                            };
            if (settingsGuid != null)
                defaultUs.Add(UserSettingsEnum.toplink, "[]");
            return new DashboardDefaultUserSettingProvider(defaultUs);
        }
    }
}
