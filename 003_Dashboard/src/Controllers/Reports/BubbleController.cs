/*
 * Serves the bubble chart report. Index fills the ViewBag with period types, the user's
 * indicators, grouping labels, and the saved date range and indicator choices. Chart parameters
 * sent to GetBubbleRegions are turned into an MDX query by MdxToBubbleReports, run against the
 * olap connection, and returned as JSON rows keyed by their label field. GetPeriods returns two
 * period descriptions for a chosen type and date span. The default provider sets the date range
 * for users with no saved value.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Core.Web;
using Core.Web.Binders;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using Dashboard.OLAP.DAL;
using DynamicPermissions;
using Logging;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using SystemExt;
using UserSettings.Interfaces;
using Dashboard.OLAP.Mdx;
using PeriodsManager = Dashboard.OLAP.Mdx.PeriodsManager;

namespace Dashboard.Controllers.Reports
{
    [Authorize]
    public class BubbleController : BaseReportController
    {
        public ActionResult Index()
        {
            try
            {
                InitViewBag();

                return View();
       
            }
            catch (Exception ex)
            {                
                // Any failure while filling the ViewBag, including a period type with no name, is
                // logged and answered with the Error view.
                logger.Error("При обращении к Index произошла ошибка: " + ex);
                return View("Error");
            }
        }

        private void InitViewBag()
        {
            // Enum.GetValues lists aliased members more than once, so Distinct keeps one entry per
            // value. YearToMonth is left out. Every other type needs a PeriodNames entry or the
            // indexer throws. Items are sorted by display text, with value 0 selected.
            ViewBag.periodTypes = new SelectList(Enum.GetValues(typeof(PeriodType))
                .OfType<PeriodType>().Distinct().Where(t=>t!= PeriodType.YearToMonth)
                .Select(v => new { Text = PeriodsManager.PeriodNames[v], Value = (int)v })
                .OrderBy(el => el.Text), "Value", "Text", 0);
            // Unlike the plan page, this list is not limited to plan indicators or to ones with a
            // measure name. The ordered query is not materialized here and runs when the view
            // enumerates it.
            ViewBag.Indicators = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt).WithoutGrowthIndicators().OrderBy(i=>i.name);
            ViewBag.labels = CreateSelectList(MdxToBubbleReports.GroupsDictionary);
            
            // Both settings are added before the save below so that their saved or default values
            // reach the view.
            UserSettingsJsonBuilder.Add(UserSettingsEnum.DateRange, UserSettingsEnum.IndicatorsCheck);
            SaveUserSettingsBuilderToViewBag();
        }

        /// <summary>
        /// Each dictionary key becomes the visible text and each value the submitted value, sorted
        /// by text, with 0 as the selected value.
        /// </summary>
        private static SelectList CreateSelectList(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> dictionary)
        {
            return new SelectList(dictionary.Select((val, index) =>
            new
            {
                Text = val.Key,
                Value = val.Value
            })
                .OrderBy(el => el.Text), "Value", "Text",0
                );
        }

        public ActionResult GetBubbleRegions([ModelBinder(typeof(JsonModelBinder))]MdxToBubbleReports.BubbleParameter parameters)
        {
            try
            {
                var builder = new MdxToBubbleReports(parameters);                
                var resultJson = GetOlapJsonByBuilder(builder.GetBuilder(), "label");

                return Content(resultJson, "text/json");
            }
            catch (Exception ex)
            {
                logger.WebError("При получении данных пузырьковой диаграммы произошла ошибка: " + ex);
                // On any failure the client gets {"success":false} with a normal response instead
                // of chart data, while the full exception goes to the log.
                var message = new JavaScriptSerializer().Serialize(new { success = false });
                return Content(message, "text/json");
            }

        }

        private string GetOlapJsonByBuilder(IMdxBuilder builder, string fieldId)
        {
            var mdxRequest = builder.Build();
            // The whole MDX text is logged at Info level before it runs, so the query behind each
            // chart request can be traced.
            logger.Info(mdxRequest);
            // A missing olap connection string makes this line throw, and GetBubbleRegions catches
            // that.
            var connectionString = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;

            // Result rows are converted to JSON with fieldId as the key field; GetBubbleRegions
            // passes label.
            return MdxExecutor.RunMdx(mdxRequest, connectionString).ToJsonElementary(fieldId, false);
        }

        /// <summary>
        /// Because this public controller method returns a string, MVC writes that string as the
        /// response body. The JSON array holds two GetPeriod results for the same type and dates,
        /// the second with its extra argument set to true.
        /// </summary>
        public string  GetPeriods(PeriodType periodType, DateTime beginDate, DateTime endDate)
        {
            return JsonConvert.SerializeObject(new[]
            {
                MdxToBubbleReports.Period.GetPeriod(periodType, beginDate, endDate),
                MdxToBubbleReports.Period.GetPeriod(periodType, beginDate, endDate, true)
            });
        }

        protected override UserSettingGroup UserSettingGroup
        {
            get
            {
                return UserSettingGroup.BubbleController;
            }
        }

        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            // The settings guid is ignored. A new dictionary on each call re-reads DateTime.Today
            // every time. The default range runs from the first day of the previous month to
            // today, so on the 10th of a month it covers the whole prior month plus ten days.
            // IndicatorsCheck starts as an empty JSON object.
            return new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>()
            {
                        {UserSettingsEnum.DateRange,DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(DateTime.Today.AddMonths(-1).BeginOfMonth(), DateTime.Today)},
                        {UserSettingsEnum.IndicatorsCheck, "{}"}
                    });
        }
    }
}
