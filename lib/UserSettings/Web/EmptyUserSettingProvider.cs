using System;
using System.Collections.Generic;
using UserSettings.Interfaces;

namespace UserSettings.Web
{
    /// <summary>
    /// Провайдер без значений по умолчанию и без названий настроек.
    /// </summary>
    public class EmptyUserSettingProvider<TUserSetting, TUserSettingGroup> : IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        /// <summary>
        /// Всегда null.
        /// </summary>
        public string GetDefaultValue(TUserSetting userSetting)
        {
            return null;
        }

        /// <summary>
        /// Пустой словарь.
        /// </summary>
        public Dictionary<TUserSetting, string> GetUserSettingsEnumAlias()
        {
            return new Dictionary<TUserSetting, string>();
        }
    }
}
