using System;
using System.Collections.Generic;
using UserSettings.Entities;

namespace UserSettings.Interfaces
{
    /// <summary>
    /// Хранилище пользовательских настроек.
    /// </summary>
    public interface IUserSettingsReporsitory
    {
        /// <summary>
        /// Пользователь по имени или null.
        /// </summary>
        User GetUserByName(string userName);

        /// <summary>
        /// Новый пользователь с выданным базой id.
        /// </summary>
        User CreateNewUser(string userName);

        /// <summary>
        /// Значения настроек пользователя (или ссылки по guid) в группе.
        /// </summary>
        IEnumerable<UserSettingValue> GetUserSettingsValues(int userId, IEnumerable<int> userSettingIds, Guid? settingsGuid, int? userSettingGroup_id = null);

        /// <summary>
        /// Обновляет значение настройки.
        /// </summary>
        void UpdateUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue, Guid? settingsGuid = null);

        /// <summary>
        /// Добавляет значение настройки.
        /// </summary>
        UserSettingValue InsertNewUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue, Guid? settingsGuid = null);

        /// <summary>
        /// True, если каких-то из настроек нет в хранилище.
        /// </summary>
        bool MissingUserSettingsExist(IEnumerable<int> userSettingsIds);

        /// <summary>
        /// Id настроек из списка, которые есть в хранилище.
        /// </summary>
        IEnumerable<int> GetUserSettings(IEnumerable<int> userSettingsIds);

        /// <summary>
        /// Добавляет вид настройки.
        /// </summary>
        void InsertUserSetting(UserSetting userSetting);
    }
}
