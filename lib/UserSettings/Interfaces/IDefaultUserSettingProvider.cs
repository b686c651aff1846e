using System;
using System.Collections.Generic;

namespace UserSettings.Interfaces
{
    /// <summary>
    /// Значения настроек по умолчанию и их названия.
    /// </summary>
    public interface IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        /// <summary>
        /// Значение по умолчанию или null.
        /// </summary>
        string GetDefaultValue(TUserSetting userSetting);

        /// <summary>
        /// Названия настроек.
        /// </summary>
        Dictionary<TUserSetting, string> GetUserSettingsEnumAlias();
    }
}
