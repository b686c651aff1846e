using System;
using System.Collections.Generic;
using UserSettings.Interfaces;

namespace UserSettings
{
    /// <summary>
    /// Значения по умолчанию из словаря; названия настроек и групп задаёт наследник.
    /// </summary>
    public abstract class AbstractDefaultUserSettingProvider<TUserSetting, TUserSettingGroup>
        : IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        private readonly Dictionary<TUserSetting, string> _defaultValues;

        /// <summary>
        /// Провайдер со значениями по умолчанию.
        /// </summary>
        protected AbstractDefaultUserSettingProvider(Dictionary<TUserSetting, string> defaultValues)
        {
            _defaultValues = defaultValues ?? new Dictionary<TUserSetting, string>();
            EnumAlias = new Dictionary<TUserSetting, string>();
        }

        /// <summary>
        /// Названия настроек.
        /// </summary>
        protected Dictionary<TUserSetting, string> EnumAlias { get; set; }

        /// <summary>
        /// Значение по умолчанию или null.
        /// </summary>
        public string GetDefaultValue(TUserSetting userSetting)
        {
            string value;
            return _defaultValues.TryGetValue(userSetting, out value) ? value : null;
        }

        /// <summary>
        /// Название группы настроек.
        /// </summary>
        public abstract string GetUserSettingsGroupEnumAlias(TUserSettingGroup userSettingGroup);

        /// <summary>
        /// Названия настроек.
        /// </summary>
        public abstract Dictionary<TUserSetting, string> GetUserSettingsEnumAlias();
    }
}
