/*
 * Checks the settings manager against the database repository, with report defaults. Values are
 * saved for a user and report group, optionally under a guid, and a JSON builder for
 * ReportByPeriod reads them back, with the asserts fixing which value wins.
 */
using System;
using System.Collections.Generic;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Helpers;
using UserSettings;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Настройки отчёта (UserSetting/*, BaseReportController) в MariaDB: менеджер настроек с хранилищем
    /// DashboardAdoNetUserSettingRepository и значениями по умолчанию отчёта, как их соединяет BaseReportController.
    /// </summary>
    public class UserSettingsTests
    {
        private const UserSettingGroup Report = UserSettingGroup.ReportByPeriod;

        /// <summary>
        /// An eight-character random suffix gives each test run its own user, so rows saved by
        /// earlier runs cannot change the results.
        /// </summary>
        private readonly string user = "settings" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static UserSettingsManager<UserSettingsEnum, UserSettingGroup> Manager(Guid? guid = null)
        {
            // selectedSubGroup is never saved, so its "23" in the JSON shows the default being
            // used.
            var defaults = new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>
            {
                { UserSettingsEnum.reportDate, "01.03.2026" }, { UserSettingsEnum.selectedSubGroup, "23" }
            });
            return new UserSettingsManager<UserSettingsEnum, UserSettingGroup>(new DashboardAdoNetUserSettingRepository(), defaults, guid);
        }

        private static UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup> Builder(string userName, Guid? guid = null)
        {
            return new UserSettingsJsonBuilder<UserSettingsEnum, UserSettingGroup>(userName, Report, Manager(guid));
        }

        private static void Save(string userName, UserSettingGroup group, string value, Guid? guid = null)
        {
            // Only reportDate is written; the guid goes to the save call, not to the manager.
            Manager().SaveUserSettingValues(userName, group, new Dictionary<UserSettingsEnum, string> { { UserSettingsEnum.reportDate, value } }, guid);
        }

        // Сохранённое значение заменяет значение по умолчанию, Override - только в ответе; ссылка (guid) показывает
        // сохранённое под ней другому пользователю; значение другого отчёта не читается.
        [Fact]
        public void SavedBeatsDefault_OverrideIsNotStored_LinkShowsItsValues()
        {
            var link = Guid.NewGuid();
            Save(user, Report, "02.03.2026");
            // The assert below expects this later value, so a second save replaces the first.
            Save(user, Report, "03.03.2026");
            Save(user, Report, "ссылка", link);
            // This value is saved under the Section group, so the ReportByPeriod builder must not
            // return it.
            Save(user, UserSettingGroup.Section, "другой отчёт");

            var builder = Builder(user);
            builder.Add(UserSettingsEnum.reportDate, UserSettingsEnum.selectedSubGroup);
            Assert.Equal("{\"reportDate\":\"03.03.2026\",\"selectedSubGroup\":\"23\"}", builder.ToJson());
            builder.Override(UserSettingsEnum.reportDate, "из запроса");
            Assert.Equal("из запроса", builder.GetUserSettingValue(UserSettingsEnum.reportDate));
            // A fresh builder still returns the saved value, showing that Override was not stored.
            Assert.Equal("03.03.2026", Builder(user).GetUserSettingValue(UserSettingsEnum.reportDate));

            Assert.Equal("ссылка", Builder("other" + user, link).GetUserSettingValue(UserSettingsEnum.reportDate));
            // Without the guid, the other user has nothing saved and gets the default.
            Assert.Equal("01.03.2026", Builder("other" + user).GetUserSettingValue(UserSettingsEnum.reportDate));
        }
    }
}
