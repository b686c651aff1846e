/*
 * Serves the receivables report. Index writes the user's settings and the color list into the
 * ViewBag, with a date from the query replacing the stored report date. GetAllAgreements and
 * GetDocuments parse the date sent by the page and let SqlQueryMngr build the JSON.
 * GetAllAgreements calls PrepeareBuild without arguments, while GetDocuments passes an agreement
 * id taken from the group filters and an expired-period filter. Their failures are logged and
 * answered with an empty response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Web.Mvc;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers.Debitore;
using Dashboard.Models.Kendo;
using SystemExt;

namespace Dashboard.Controllers.Reports
{
    public class DebitoreReportOlapController : BaseReportController
    {
        public ActionResult Index(string date)
        {
            try
            {
                // InitUserSettingsViewBagByDebitoreReport saves the builder again after it adds
                // the report's keys and the date override.
                SaveUserSettingsBuilderToViewBag();
                InitUserSettingsViewBagByDebitoreReport(date);
                ViewBag.grenceColor = GrenceColor.GrenceColors;
                return View();
            }
            catch (Exception e)
            {
                logger.Error("При получении отчёта по ДЗ произошла ошибка: " + e);
                return View("Error");
            }
        }

        public ActionResult GetAllAgreements(string beginDate)
        {
            try
            {
                var dt = beginDate.ParseJS();
                var queryMngr = new SqlQueryMngr();
                // PrepeareBuild is called before Build, here without arguments, so no agreement id
                // or expired-period filter is given.
                queryMngr.PrepeareBuild();
                var result = queryMngr.Build(dt);

                return Content(result, "text/json");
            }
            catch (Exception e){
                logger.Error("При получении данных по ДЗ произошла ошибка: " + e);
                // Returning null from an MVC action produces an empty response, so the page gets
                // neither JSON nor a success flag.
                return null;
            }
        }

        public ActionResult GetDocuments(string beginDate, KendoGroupFilter[] groupIds, ActionStringFilter expiredPeriods = null)
        {
            try
            {
                var dt = beginDate.ParseJS();
                // expiredPeriods is optional and defaults to null; the group filters are reduced
                // to a single agreement id with the help of db.
                var expiredPeriodsFilter = HierarhyParamsManager.GetFilter(expiredPeriods);
                var agreementId = HierarhyParamsManager.GetAgreementId(groupIds, db);

                var queryMngr = new SqlQueryMngr();
                queryMngr.PrepeareBuild(agreementId, expiredPeriodsFilter);
                var result = queryMngr.Build(dt);

                return Content(result, "text/json");
            }
            catch (Exception e){
                logger.Error("При получении данных по ДЗ произошла ошибка: " + e);
                return null;
            }
        }

        /// <summary>
        /// Настройки отчета во ViewBag; непустая дата из запроса заменяет сохраненную дату отчета.
        /// </summary>
        private void InitUserSettingsViewBagByDebitoreReport(string date)
        {
            UserSettingsJsonBuilder.Add(UserSettingsEnum.DebitoreGroupersDefault, UserSettingsEnum.DebitoreGridDefault, UserSettingsEnum.DebitoreDateDefault);
            if (!string.IsNullOrEmpty(date))
            {
                UserSettingsJsonBuilder.Override(UserSettingsEnum.DebitoreDateDefault, date.ParseJS().ToShortDateString());
            }
            SaveUserSettingsBuilderToViewBag();
        }

        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.DebitoreReportFilter; }
        }

        /// <summary>
        /// Defaults are an empty grouper array, an empty grid object and today's date, which is
        /// evaluated on each call.
        /// </summary>
        protected override UserSettings.Interfaces.IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            return new Helpers.DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>() { 
                {UserSettingsEnum.DebitoreGroupersDefault, "[]"}, 
                {UserSettingsEnum.DebitoreGridDefault, "{}"}, 
                {UserSettingsEnum.DebitoreDateDefault, DateTime.Today.ToShortDateString()}});
        }
    }
}
