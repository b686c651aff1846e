/*
 * Supplies the dashboard's display captions for user-setting kinds and setting groups, and formats
 * date values into the strings stored as settings. Setting captions are built once in the
 * constructor and handed out as that same dictionary. Group captions are looked up on each call.
 */
using System.Collections.Generic;
using Dashboard.DB.Models.ModelExt;
using UserSettings;

namespace Dashboard.Helpers
{
    public class DashboardDefaultUserSettingProvider : AbstractDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup>
    {
        public DashboardDefaultUserSettingProvider(Dictionary<UserSettingsEnum, string> defaultValues) : base(defaultValues)
        {
            // Each setting kind maps to its caption written with spaces. A kind left out here has
            // no caption in the returned dictionary.
            EnumAlias = new Dictionary<UserSettingsEnum, string>
            {
                { UserSettingsEnum.Столбцы ,"Столбцы"},
                { UserSettingsEnum.Диапазон_дат,"Диапазон дат"},
                { UserSettingsEnum.Дата,"Дата"},
                { UserSettingsEnum.Выбранный_период,"Выбранный период"},
                { UserSettingsEnum.Выбранный_индикатор, "Выбранный индикатор"},
                { UserSettingsEnum.Выбранный_вариант_отображения, "Выбранный вариант отображения"},
            };
        }

        public override string GetUserSettingsGroupEnumAlias(UserSettingGroup userSettingGroup)
        {
            // Rebuilt on every call. Any group this provider must accept has to be listed here.
            var groupAliases = new Dictionary<UserSettingGroup, string>
            {
                {UserSettingGroup.slice,"Срез" },
                { UserSettingGroup.sales,"Показатели продаж" },
                { UserSettingGroup.ReportsByPeriod,"Отчет по периодам" },
                { UserSettingGroup.Accounts_receivable,"Отчет по ДЗ" },
                { UserSettingGroup.Comparison,"Отчет по сравнению данных" },
                { UserSettingGroup.PlanFactAnalysisOp,"План-фактный анализ (ОП)" },
                { UserSettingGroup.PlanFactAnalysisKs,"План-фактный анализ (КС)" },
                {UserSettingGroup.ReportByDate,"Анализ по периодам" }
            };

            string enumAlias;
            // An unlisted group throws rather than falling back to its raw enum name.
            if (!groupAliases.TryGetValue(userSettingGroup, out enumAlias))
            {
                throw new System.Exception($"Для группы настроек {userSettingGroup} не найден псевдоним");
            }
            return enumAlias;
        }

        public override Dictionary<UserSettingsEnum, string> GetUserSettingsEnumAlias()
        {
            // Returns the same instance on every call, so a caller that changes it changes it for
            // this provider.
            return EnumAlias;
        }

        /// <summary>
        /// Produces "beginDate=&lt;short date&gt;&amp;endDate=&lt;short date&gt;".
        /// ToShortDateString follows the current culture, so the stored text differs between
        /// cultures.
        /// </summary>
        public static string ToDateRangeSettingValue(System.DateTime beginDate, System.DateTime endDate)
        {
            return $"beginDate={beginDate.ToShortDateString()}&endDate={endDate.ToShortDateString()}";
        }

        public static string ToReportDateSettingValue(System.DateTime reportDate)
        {
            return $"reportDate={reportDate.ToShortDateString()}";
        }

    }
}
