/*
 * Adds per-user report settings to the base controller. Each derived report names its settings
 * group and its default-value provider. A settings JSON builder for that group is created on first
 * use and kept for the life of the controller instance. Actions add or override settings on it and
 * then copy it into the ViewBag, so every change must come before the copy. InitViewBag follows
 * that order for the plan-versus-fact page, then adds the user's plan indicators, display variants
 * and period types.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Core.Web;
using Core.Web.Security.Principal;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using SystemExt;
using Dashboard.Helpers;
using Dashboard.OLAP.Mdx;
using DynamicPermissions;
using Microsoft.AspNet.Identity;
using OLAP.Mdx.Common;
using UserSettings;
using UserSettings.Interfaces;
using UserSettings.Web;

namespace Dashboard.Controllers.Reports
{
    [Authorize]
    public abstract class BaseReportController : BaseController
    {
        private UserSettingsJsonBuilder<UserSettingsEnum,UserSettingGroup> _jsonBuilder;

        /// <summary>
        /// Each derived report returns its own group, and the cached builder is created for that
        /// group.
        /// </summary>
        protected abstract UserSettingGroup UserSettingGroup { get; }

#region public

        /// <summary>
        /// It is built once, so every later Add, Override and save in the same controller instance
        /// acts on this one builder.
        /// </summary>
        protected UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup> UserSettingsJsonBuilder
        {
            get
            {
                if (_jsonBuilder == null)
                {
                    _jsonBuilder = CreateUserSettingsViewBagBuilder();
                }

                return _jsonBuilder;
            }
        }

        /// <summary>
        /// Builds a separate, uncached builder for any group and adds only the requested setting
        /// before reading its value. The cached builder for this controller's own group stays
        /// untouched.
        /// </summary>
        public string GetUserSettingFromReport(UserSettingGroup userSettingGroup, UserSettingsEnum userSettingsEnum)
        {
            var userSettingsBuilder = CreateUserSettingsJsonBuilder(userSettingGroup);
            userSettingsBuilder.Add(userSettingsEnum);
            return userSettingsBuilder.GetUserSettingValue(userSettingsEnum);
        }

#endregion


#region private

        private UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup> CreateUserSettingsViewBagBuilder()
        {
            return CreateUserSettingsJsonBuilder(UserSettingGroup);
        }

        protected UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup> CreateUserSettingsJsonBuilder(UserSettingGroup userSettingGroup)
        {
            var settingsGuidStr = Request.Params["guid"];
            // The guid is read from Request.Params, which covers the query string, form fields,
            // cookies and server variables. If it is absent the value is null; a value Guid.Parse
            // cannot read throws FormatException.
            Guid? settingsGuid = settingsGuidStr != null ? Guid.Parse(settingsGuidStr) : (Guid?)null;

            // The derived controller's default provider receives the same guid as the manager.
            UserSettingsManager<UserSettingsEnum, UserSettingGroup> manager = new UserSettingsManager<UserSettingsEnum, UserSettingGroup>(new DashboardAdoNetUserSettingRepository(), GetDefaultProvider(settingsGuid), settingsGuid);
            return new UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup>(IPrincipalExt.GetUserName(), userSettingGroup, manager);
        }

        protected void SaveUserSettingsBuilderToViewBag(Guid? guid = null)
        {
            // Writes the cached builder into the ViewBag, with whatever settings were added or
            // overridden before this call.
            UserSettingsJsonBuilderExt<UserSettingsEnum, UserSettingGroup>.SaveToViewBag(UserSettingsJsonBuilder, ViewBag);
        }

        protected abstract IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid);
        #endregion

        /// <summary>
        /// Страница план-факта: date (месяц отчета; lastMonth - предыдущий месяц) задает интервал дат
        /// DateInterval, затем настройки, показатели для планов, варианты отображения и типы периода
        /// (periodType -1 - не выбран) уходят во ViewBag.
        /// </summary>
        protected void InitViewBag(string date, int? indicator, int? displayIndex, int periodType, bool lastMonth, Guid? guid = null)
        {
            if (!string.IsNullOrEmpty(date) || lastMonth)
            {
                // With no date and lastMonth true, month is the first day of the month before the
                // current one, and the range runs to that month's last day. A date with lastMonth
                // false gives that date's own month. With neither, DateInterval is not overridden
                // and keeps its saved or default value.
                var month = (string.IsNullOrEmpty(date) ? DateTime.Today : date.ParseJS()).BeginOfMonth().AddMonths(lastMonth ? -1 : 0);
                UserSettingsJsonBuilder.Override(UserSettingsEnum.DateInterval, DashboardDefaultUserSettingProvider.ToDateRangeSettingValue(month, month.EndOfMonth()));
            }
            // The save has to follow the override above, or the view would receive the unadjusted
            // interval.
            SaveUserSettingsBuilderToViewBag(guid);
            ViewBag.indicators = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt.OnlyWithMeasureName()).WithoutGrowthIndicators().ForPlans().OrderBy(i => i.name).ToArray();
            ViewBag.selectedIndicator = indicator;
            ViewBag.displayVariants = Constants.Const.DisplayVariants;
            // When no display index is given, the id of the first DisplayVariants entry is
            // selected.
            ViewBag.selectedDisplayIndex = displayIndex ?? Constants.Const.DisplayVariants.First().id;
            // Each PeriodNames entry becomes an {id, name} pair, where id is the period type's
            // integer value.
            ViewBag.periodTypes = PeriodsManager.PeriodNames.Select(el => new { id = (int)el.Key, name = el.Value }).ToArray();
            ViewBag.selectedPeriodType = periodType;
        }
    }
}
