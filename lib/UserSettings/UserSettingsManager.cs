/*
 * Reads and writes setting values for one user in one group, turning enum members into storage ids
 * through ToId. Reads start from the provider's defaults and then overlay values the repository
 * returns, either for the user or, when SettingsGuid is set, for that saved link. Saves first
 * register any setting kinds storage lacks, then find or create the user, then update the ids that
 * already have a value and insert the rest. The guid given to the constructor affects reads only;
 * each save takes its own guid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UserSettings.Entities;
using UserSettings.Interfaces;

namespace UserSettings
{
    /// <summary>
    /// Чтение и сохранение настроек пользователя в группе (отчёте). Id настройки и группы в
    /// хранилище - числовые значения перечислений. С guid читаются значения сохранённой ссылки;
    /// настройка без сохранённого значения получает значение по умолчанию.
    /// </summary>
    public class UserSettingsManager<TUserSetting, TUserSettingGroup>
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        private readonly IUserSettingsReporsitory _repository;
        private readonly IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup> _defaultProvider;

        /// <summary>
        /// Менеджер настроек; settingsGuid - ссылка, чьи значения читаются, или null.
        /// </summary>
        public UserSettingsManager(IUserSettingsReporsitory repository,
            IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup> defaultProvider, Guid? settingsGuid)
        {
            _repository = repository;
            _defaultProvider = defaultProvider;
            SettingsGuid = settingsGuid;
        }

        /// <summary>
        /// Guid ссылки, значения которой читаются, или null.
        /// </summary>
        public Guid? SettingsGuid { get; private set; }

        /// <summary>
        /// Значения настроек: сохранённые (пользователя или ссылки), иначе по умолчанию.
        /// </summary>
        public Dictionary<TUserSetting, string> GetUserSettingValues(string userName, TUserSettingGroup group, IEnumerable<TUserSetting> userSettings)
        {
            // Distinct keeps ToDictionary from throwing on repeats; [A, A, B] becomes [A, B].
            var settings = userSettings.Distinct().ToArray();
            // Defaults go in first, so every requested setting has a key even when nothing is
            // stored, possibly with a null value.
            var result = settings.ToDictionary(el => el, el => _defaultProvider.GetDefaultValue(el));
            if (settings.Length == 0)
            {
                return result;
            }
            var user = _repository.GetUserByName(userName);
            // With no user record and no guid there is nothing stored to read, so only defaults
            // are returned.
            if (user == null && !SettingsGuid.HasValue)
            {
                return result;
            }
            // A link can be read by someone with no user record; 0 then stands as the user id.
            var userId = user == null ? 0 : user.id;
            var values = _repository.GetUserSettingsValues(userId, settings.Select(el => ToId(el)).ToArray(), SettingsGuid, ToId(group));
            foreach (var value in values)
            {
                // The stored integer id is mapped back to its enum member, and the stored value
                // replaces the default.
                result[(TUserSetting)Enum.ToObject(typeof(TUserSetting), value.userSetting_id)] = value.SettingValue;
            }
            return result;
        }

        /// <summary>
        /// Сохраняет значения настроек пользователя (с guid - значения ссылки): есть значение -
        /// обновляет, нет - добавляет. Недостающие виды настроек добавляются в хранилище.
        /// </summary>
        public void SaveUserSettingValues(string userName, TUserSettingGroup group, IDictionary<TUserSetting, string> values, Guid? guid)
        {
            var ids = values.Keys.Select(el => ToId(el)).ToArray();
            // An empty dictionary writes nothing and creates neither a user nor setting kinds.
            if (ids.Length == 0)
            {
                return;
            }
            // Runs before any value is written, so each setting kind exists in storage first.
            AddMissingUserSettings(values.Keys);
            var user = GetOrCreateUser(userName);
            var groupId = ToId(group);
            // Ids that already have a value for this user, group and guid; those are updated and
            // the others inserted.
            var stored = new HashSet<int>(_repository.GetUserSettingsValues(user.id, ids, guid, groupId).Select(el => el.userSetting_id));
            foreach (var value in values)
            {
                var id = ToId(value.Key);
                if (stored.Contains(id))
                {
                    _repository.UpdateUserSettingValue(userName, groupId, id, value.Value, guid);
                }
                else
                {
                    _repository.InsertNewUserSettingValue(userName, groupId, id, value.Value, guid);
                }
            }
        }

        private void AddMissingUserSettings(IEnumerable<TUserSetting> settings)
        {
            var ids = settings.Select(el => ToId(el)).ToArray();
            // Skips the lookup and the inserts when every kind is already stored.
            if (!_repository.MissingUserSettingsExist(ids))
            {
                return;
            }
            var existing = new HashSet<int>(_repository.GetUserSettings(ids));
            // A null alias map counts as empty, so the name falls back to the member's ToString.
            var aliases = _defaultProvider.GetUserSettingsEnumAlias() ?? new Dictionary<TUserSetting, string>();
            foreach (var setting in settings.Where(el => !existing.Contains(ToId(el))))
            {
                string alias;
                _repository.InsertUserSetting(new UserSetting
                {
                    id = ToId(setting),
                    SettingName = aliases.TryGetValue(setting, out alias) ? alias : setting.ToString()
                });
            }
        }

        private User GetOrCreateUser(string userName)
        {
            return _repository.GetUserByName(userName) ?? _repository.CreateNewUser(userName);
        }

        private static int ToId(IConvertible value)
        {
            // For an enum this gives its underlying number; a member declared as 3 maps to id 3.
            return value.ToInt32(CultureInfo.InvariantCulture);
        }
    }
}
