using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace UserSettings
{
    /// <summary>
    /// Набор настроек страницы отчёта для передачи скрипту в JSON {"имя настройки": "значение"}.
    /// Значения читаются через менеджер при первом обращении; Override заменяет значение только
    /// для этого ответа, в хранилище оно не пишется.
    /// </summary>
    public class UserSettingsJsonBuilder<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        private readonly string _userName;
        private readonly UserSettingsManager<TUserSetting, TUserSettingGroup> _manager;
        private readonly List<TUserSetting> _userSettings = new List<TUserSetting>();
        private readonly Dictionary<TUserSetting, string> _values = new Dictionary<TUserSetting, string>();
        private readonly Dictionary<TUserSetting, string> _overrides = new Dictionary<TUserSetting, string>();

        /// <summary>
        /// Набор настроек пользователя в группе.
        /// </summary>
        public UserSettingsJsonBuilder(string userName, TUserSettingGroup userSettingGroup,
            UserSettingsManager<TUserSetting, TUserSettingGroup> manager)
        {
            _userName = userName;
            UserSettingGroup = userSettingGroup;
            _manager = manager;
        }

        /// <summary>
        /// Группа настроек.
        /// </summary>
        public TUserSettingGroup UserSettingGroup { get; private set; }

        /// <summary>
        /// Guid ссылки, значения которой читаются, или null.
        /// </summary>
        public Guid? SettingsGuid
        {
            get { return _manager.SettingsGuid; }
        }

        /// <summary>
        /// Добавляет настройки в набор.
        /// </summary>
        public void Add(params TUserSetting[] userSettings)
        {
            _userSettings.AddRange(userSettings.Where(el => !_userSettings.Contains(el)).Distinct());
        }

        /// <summary>
        /// Значение настройки (заменённое, сохранённое или по умолчанию); настройка добавляется в
        /// набор.
        /// </summary>
        public string GetUserSettingValue(TUserSetting userSetting)
        {
            Add(userSetting);
            return ToDictionary()[userSetting];
        }

        /// <summary>
        /// Заменяет значение настройки в этом наборе; настройка добавляется в набор.
        /// </summary>
        public void Override(TUserSetting userSetting, string value)
        {
            Add(userSetting);
            _overrides[userSetting] = value;
        }

        /// <summary>
        /// Значения всех настроек набора.
        /// </summary>
        public Dictionary<TUserSetting, string> ToDictionary()
        {
            var notLoaded = _userSettings.Where(el => !_values.ContainsKey(el)).ToArray();
            if (notLoaded.Length > 0)
            {
                foreach (var value in _manager.GetUserSettingValues(_userName, UserSettingGroup, notLoaded))
                {
                    _values[value.Key] = value.Value;
                }
            }
            return _userSettings.ToDictionary(el => el, el => _overrides.ContainsKey(el) ? _overrides[el] : _values[el]);
        }

        /// <summary>
        /// JSON-объект {"имя настройки": "значение"}.
        /// </summary>
        public string ToJson()
        {
            return new JavaScriptSerializer().Serialize(ToDictionary().ToDictionary(el => el.Key.ToString(), el => el.Value));
        }
    }
}
