using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;

namespace Dashboard.Helpers
{
    public class ReportSettingsMngr
    {
        /// <summary>
        /// Группировки (измерения) для отчета: все измерения по порядку, groupingField - измерение
        /// задано отчету в rpt_ReportSetting (отчет - группа настроек пользователя, см. ReportType).
        /// </summary>
        public static ReportSettings[] ReportSettings(int reportType, DashboardDB db)
        {
            var reportDimensions = db.ReportSettings.Where(el => el.userSettingsGroup_id == reportType).Select(el => el.dimension_id).ToArray();
            return db.Dimensions.OrderBy(el => el.id).ToArray().Select(el => new ReportSettings
            {
                field = el.value,
                title = el.name,
                isGroup = el.isGroup,
                groupingField = reportDimensions.Contains(el.id)
            }).ToArray();
        }
    }

    /// <summary>
    /// Отчеты, для которых хранятся настройки: номер группы настроек пользователя.
    /// </summary>
    public static class ReportType
    {
        public const int SalesIndicatorsReport = (int)UserSettingGroup.SalesIndicatorReport;
        public const int PeriodIndicatorsReport = (int)UserSettingGroup.ReportByPeriod;
    }

    /// <summary>
    /// Column setting for a report: the field, its caption and its grouping flags.
    /// </summary>
    public class ReportSettings
    {
        public string field { get; set; }
        public string title { get; set; }
        public bool isGroup { get; set; }
        public bool groupingField { get; set; }
    }
}
