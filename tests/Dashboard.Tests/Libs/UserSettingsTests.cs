using System;
using System.Collections.Generic;
using System.Linq;
using UserSettings;
using UserSettings.Entities;
using UserSettings.Interfaces;
using Xunit;

namespace Dashboard.Tests.Libs
{
    public class UserSettingsTests
    {
        private enum Setting { reportDate = 10, selectedSubGroup = 11 }

        private enum Group { Report = 1 }

        private class Defaults : AbstractDefaultUserSettingProvider<Setting, Group>
        {
            public Defaults() : base(new Dictionary<Setting, string> { { Setting.reportDate, "default" }, { Setting.selectedSubGroup, "23" } })
            {
                EnumAlias = new Dictionary<Setting, string> { { Setting.reportDate, "Дата" } };
            }

            public override string GetUserSettingsGroupEnumAlias(Group userSettingGroup)
            {
                return userSettingGroup.ToString();
            }

            public override Dictionary<Setting, string> GetUserSettingsEnumAlias()
            {
                return EnumAlias;
            }
        }

        // Хранилище в памяти с теми же правилами выборки, что и SQL репозитория: по guid или по пользователю
        private class MemoryRepository : IUserSettingsReporsitory
        {
            public readonly List<User> Users = new List<User>();
            public readonly List<UserSetting> Settings = new List<UserSetting>();
            public readonly List<UserSettingValue> Values = new List<UserSettingValue>();

            public User GetUserByName(string userName)
            {
                return Users.FirstOrDefault(el => el.UserName == userName);
            }

            public User CreateNewUser(string userName)
            {
                var user = new User { id = Users.Count + 1, UserName = userName };
                Users.Add(user);
                return user;
            }

            public IEnumerable<UserSettingValue> GetUserSettingsValues(int userId, IEnumerable<int> userSettingIds, Guid? settingsGuid, int? userSettingGroup_id = null)
            {
                return Values.Where(el => (settingsGuid.HasValue ? el.guid == settingsGuid : el.user_id == userId && el.guid == null)
                                          && userSettingIds.Contains(el.userSetting_id)
                                          && (userSettingGroup_id == null || el.userSettingGroup_id == userSettingGroup_id)).ToArray();
            }

            public void UpdateUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue, Guid? settingsGuid = null)
            {
                var user = GetUserByName(userName);
                GetUserSettingsValues(user.id, new[] { userSetting_id }, settingsGuid, userSettingGroup_id).Single().SettingValue = userSettingValue;
            }

            public UserSettingValue InsertNewUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue, Guid? settingsGuid = null)
            {
                var value = new UserSettingValue { user_id = GetUserByName(userName).id, userSettingGroup_id = userSettingGroup_id, userSetting_id = userSetting_id, SettingValue = userSettingValue, guid = settingsGuid };
                Values.Add(value);
                return value;
            }

            public bool MissingUserSettingsExist(IEnumerable<int> userSettingsIds)
            {
                return userSettingsIds.Count() > Settings.Count(el => userSettingsIds.Contains(el.id));
            }

            public IEnumerable<int> GetUserSettings(IEnumerable<int> userSettingsIds)
            {
                return Settings.Select(el => el.id).Where(userSettingsIds.Contains).ToArray();
            }

            public void InsertUserSetting(UserSetting userSetting)
            {
                Settings.Add(userSetting);
            }
        }

        private static UserSettingsJsonBuilder<Setting, Group> Builder(MemoryRepository repository, string userName, Guid? guid = null)
        {
            var manager = new UserSettingsManager<Setting, Group>(repository, new Defaults(), guid);
            return new UserSettingsJsonBuilder<Setting, Group>(userName, Group.Report, manager);
        }

        [Fact]
        public void SavedValueBeatsDefaultAndOverrideBeatsSavedWithoutBeingStored()
        {
            var repository = new MemoryRepository();
            var manager = new UserSettingsManager<Setting, Group>(repository, new Defaults(), null);

            Assert.Equal("23", Builder(repository, "ivanov").GetUserSettingValue(Setting.selectedSubGroup));

            manager.SaveUserSettingValues("ivanov", Group.Report, new Dictionary<Setting, string> { { Setting.reportDate, "saved" } }, null);
            manager.SaveUserSettingValues("ivanov", Group.Report, new Dictionary<Setting, string> { { Setting.reportDate, "saved again" } }, null);
            Assert.Single(repository.Values);
            Assert.Equal("Дата", repository.Settings.Single().SettingName);

            var builder = Builder(repository, "ivanov");
            builder.Add(Setting.reportDate, Setting.selectedSubGroup);
            Assert.Equal("{\"reportDate\":\"saved again\",\"selectedSubGroup\":\"23\"}", builder.ToJson());
            builder.Override(Setting.reportDate, "from request");
            Assert.Equal("from request", builder.GetUserSettingValue(Setting.reportDate));
            Assert.Equal("saved again", repository.Values.Single().SettingValue);
            Assert.Equal("default", Builder(repository, "petrov").GetUserSettingValue(Setting.reportDate));
        }

        [Fact]
        public void GuidLinkShowsTheSettingsSavedUnderItToAnotherUser()
        {
            var repository = new MemoryRepository();
            var manager = new UserSettingsManager<Setting, Group>(repository, new Defaults(), null);
            var link = Guid.NewGuid();
            manager.SaveUserSettingValues("ivanov", Group.Report, new Dictionary<Setting, string> { { Setting.reportDate, "own" } }, null);
            manager.SaveUserSettingValues("ivanov", Group.Report, new Dictionary<Setting, string> { { Setting.reportDate, "shared" } }, link);

            Assert.Equal("shared", Builder(repository, "petrov", link).GetUserSettingValue(Setting.reportDate));
            Assert.Equal("own", Builder(repository, "ivanov").GetUserSettingValue(Setting.reportDate));
            Assert.Equal("default", Builder(repository, "petrov").GetUserSettingValue(Setting.reportDate));
        }
    }
}
