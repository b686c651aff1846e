using System;

namespace UserSettings
{
    /// <summary>
    /// Передача набора настроек представлению.
    /// </summary>
    public static class UserSettingsJsonBuilderExt<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        /// <summary>
        /// Кладёт в ViewBag: UserSettings - JSON набора, UserSettingGroup - имя группы,
        /// UserSettingsGuid - guid открытой ссылки или null.
        /// </summary>
        public static void SaveToViewBag(UserSettingsJsonBuilder<TUserSetting, TUserSettingGroup> builder, dynamic viewBag)
        {
            viewBag.UserSettings = builder.ToJson();
            viewBag.UserSettingGroup = builder.UserSettingGroup.ToString();
            viewBag.UserSettingsGuid = builder.SettingsGuid.HasValue ? builder.SettingsGuid.Value.ToString() : null;
        }
    }
}
