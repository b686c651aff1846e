/*
 * Lets a field of the current HTTP request override one setting in a UserSettingsJsonBuilder and
 * returns the same builder, so calls can be chained. Request[name] looks the name up in the query
 * string, form, cookies and server variables.
 */
using System;
using UserSettings;
using System.Web;

namespace Dashboard.Helpers
{
    public static class UserSettingsViewBagBuilderExt
    {
        public static UserSettingsJsonBuilder<TUserSettingValue, TUserSettingGroup> OverrideFromRequestField<TUserSettingValue, TUserSettingGroup>(this UserSettingsJsonBuilder<TUserSettingValue, TUserSettingGroup> self, TUserSettingValue userSettings, string requestFieldName) where TUserSettingValue : struct, IConvertible where TUserSettingGroup : struct, IConvertible
        {
            string requestValue = HttpContext.Current.Request[requestFieldName];  
            // A missing or empty request field leaves the setting as it was.
            if (!string.IsNullOrEmpty(requestValue))
            {
                self.Override(userSettings, requestValue);
            }
            return self;
        }
        public static UserSettingsJsonBuilder<TUserSettingValue, TUserSettingGroup> OverrideFromRequestField<TUserSettingValue, TUserSettingGroup>(this UserSettingsJsonBuilder<TUserSettingValue, TUserSettingGroup> self, TUserSettingValue userSettings, string requestFieldName, Func<string, string> convert) where TUserSettingValue : struct, IConvertible where TUserSettingGroup : struct, IConvertible
        {
            // The converter receives the raw value, null when the field is absent, and only a
            // non-empty result causes an override, so it can suppress a value by returning empty.
            string requestValue = convert(HttpContext.Current.Request[requestFieldName]);
            if (!string.IsNullOrEmpty(requestValue))
            {
                self.Override(userSettings, requestValue);
            }
            return self;
        }
    }
}
