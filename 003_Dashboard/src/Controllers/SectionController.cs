/*
 * Renders the section report page and a report test page, and gives BaseReportController this
 * report's user-settings group and defaults. Index sets a calendar-month flag for the same roles
 * that PlanFactPeriodCalcFabric.IdentifyPlanType maps to calendar months, and sets the widget
 * size. It then registers the DefaultBtnValueSection setting and stores the settings builder in
 * ViewBag before the view renders.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Mvc;
using Core.Web.Helpers;
using Core.Web.Security.Principal;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using Dashboard.Models;
using Role = Dashboard.Models.DashboardRoles;
using UserSettings.Interfaces;

namespace Dashboard.Controllers
{
    [Authorize()]
    public class SectionController : BaseReportController
    {
        public ActionResult Index()
        {
            try
            {
                // True for Administrator, Director, FirstHierarchyLevel or SmallAdmin, and false
                // for any other user, such as one only in Manager.
                ViewBag.isCalendarMonthUse = 
                    User.IsInRoles(Role.Administrator, Role.Director, Role.FirstHierarchyLevel, Role.SmallAdmin);
                ViewBag.WidgetWidth = 310;
                ViewBag.WidgetHeight = 140;
                InitUserSettings();
                return View();
            }
            catch (Exception e)
            {
                logger.Error(string.Format("При обращении к Index ошибка {0}", e));
                return View("Error");
            }
        }

        public ActionResult ReportTest(string type, string date)
        {
            try
            {
                // Both strings are passed to the view as received, unparsed.
                ViewBag.reportType = type;
                ViewBag.date = date;
                return View();
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При обращении к ReportTest c type ={0}, date ={1} возникла ошибка {2}",type, date, e));
                return View("Error");
            }
        }

        private void InitUserSettings()
        {
            UserSettingsJsonBuilder.Add(
                UserSettingsEnum.DefaultBtnValueSection
                );

            SaveUserSettingsBuilderToViewBag(null);
        }

        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.SectionReport; }
        }

        /// <summary>
        /// The settingsGuid argument is not used, and the only default is an empty JSON object for
        /// DefaultBtnValueSection.
        /// </summary>
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            return new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>()
                {
                    {UserSettingsEnum.DefaultBtnValueSection, "{}"}
                }
            );
        }
    }
}
