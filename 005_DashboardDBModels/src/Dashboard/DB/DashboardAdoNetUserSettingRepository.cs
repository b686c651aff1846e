/*
 * Stores and reads user settings, user setting values and setting groups in MySQL through plain
 * ADO.NET commands. Each public method opens its own connection from the configured connection
 * string through GetOpenedConnection, runs its commands, and disposes the connection when its
 * using block ends, so no connection is shared between calls. SQL text comes from
 * UserSettingRepository.Resources, and user lookups and filtered reads go to
 * UserSettingRepository.AdoNetManager on the open connection. Writes that take a user name first
 * resolve it to a user id on the same connection and stop with ArgumentException when no user
 * matches.
 */
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;
using System.Linq;
using UserSettings.Entities;
using UserSettings.Interfaces;
using UserSettingsGroup = Dashboard.DB.Models.UserSettingsGroup;

namespace Dashboard.DB
{
    public class DashboardAdoNetUserSettingRepository : IUserSettingsReporsitory
    {
        /// <summary>
        /// Set once in the constructor and used by every connection this instance opens.
        /// </summary>
        private readonly string _connectionString;

        public DashboardAdoNetUserSettingRepository()
        {
            // ConfigurationManager.ConnectionStrings returns null for an unknown name, so a
            // missing "ConnectionString" entry makes construction throw before any query runs.
            _connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }

        /// <summary>
        /// Returns a connection that is already open, and the caller owns and disposes it. Only
        /// InvalidOperationException from Open is wrapped with a message; any other exception, such
        /// as a server error, passes through unchanged.
        /// </summary>
        private MySqlConnection GetOpenedConnection()
        {
            try
            {
                var connection = new MySqlConnection(_connectionString);
                connection.Open();
                return connection;
            }
            catch (System.InvalidOperationException e)
            {
                throw new System.InvalidOperationException("Ошибка открытия соединения", e);
            }
        }

        public User GetUserByName(string userName)
        {
            using (var connection = GetOpenedConnection())
            {
                // The connection is disposed as soon as the delegated lookup returns.
                return UserSettingRepository.AdoNetManager.GetUserByUserName(userName, connection);
            }
        }

        public User CreateNewUser(string userName)
        {
            using (var connection = GetOpenedConnection())
            {
                return UserSettingRepository.AdoNetManager.CreateNewUser(userName, connection);
            }
        }

        /// <summary>
        /// Two filters are forwarded: the user id and group id, or the optional settings guid,
        /// together with the requested setting ids.
        /// </summary>
        public IEnumerable<UserSettingValue> GetUserSettingsValues(int userId, IEnumerable<int> userSettingIds, System.Guid? settingsGuid, int? userSettingGroup_id = null)
        {
            using (var connection = GetOpenedConnection())
            {
                // The delegated method takes its arguments in a different order: the group id
                // comes second, and the connection comes before the guid.
                return UserSettingRepository.AdoNetManager.GetUserSettingsByUserIdOrGuid(userId, userSettingGroup_id, userSettingIds, connection, settingsGuid);
            }
        }

        /// <summary>
        /// Unlike GetUserByName, this turns a missing user into ArgumentException, so the update
        /// and insert paths never write a row without a valid user id.
        /// </summary>
        static User GetUserByUserName(string userName, MySqlConnection connection)
        {
            var user = UserSettingRepository.AdoNetManager.GetUserByUserName(userName, connection);
            if (user == null)
                throw new System.ArgumentException("Не найден пользователь с именем: " + userName);
            return user;
        }

        public void UpdateUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue, System.Guid? settingsGuid = null)
        {
            using (var connection = GetOpenedConnection())
            {
                var user = GetUserByUserName(userName, connection);
                var command = new MySqlCommand();

                // The guid chooses the SQL text. A guid targets the link-value statement with the
                // guid in its default hyphenated string form; without a guid, the plain value
                // statement is used. Both branches bind "guid", so the parameter set is the same
                // whichever text runs.
                if (settingsGuid.HasValue)
                {
                    command.CommandText = UserSettingRepository.Resources.UpdateUserSettingLinkValue;
                    command.Parameters.Add(new MySqlConnector.MySqlParameter("guid", settingsGuid.Value.ToString()));
                }
                else
                {
                    command.CommandText = UserSettingRepository.Resources.UpdateUserSettingValue;
                    command.Parameters.Add(new MySqlConnector.MySqlParameter("guid", System.DBNull.Value));
                }

                // The command is created without a connection, so the connection must be attached
                // here, before ExecuteNonQuery.
                command.Connection = connection;
                command.Parameters.Add(new MySqlConnector.MySqlParameter("settingValue", userSettingValue));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("user_id", user.id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("userSetting_id", userSetting_id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("userSettingGroup_id", userSettingGroup_id));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The returned object is built first, and the parameters are bound from it, so it holds
        /// exactly the values written. Any column the database assigns is not read back into it.
        /// </summary>
        public UserSettingValue InsertNewUserSettingValue(string userName, int userSettingGroup_id, int userSetting_id, string userSettingValue,
            System.Guid? settingsGuid = null)
        {
            using (var connection = GetOpenedConnection())
            {
                var command = new MySqlCommand(UserSettingRepository.Resources.InsertUserSettingValue, connection);
                // The user is looked up on the same open connection that the insert command uses.
                var user = GetUserByUserName(userName, connection);
                var newSettings = new UserSettingValue
                {
                    user_id = user.id,
                    userSetting_id = userSetting_id,
                    SettingValue = userSettingValue,
                    userSettingGroup_id = userSettingGroup_id,
                    guid = settingsGuid
                };

                command.Parameters.Add(new MySqlConnector.MySqlParameter("user_id", newSettings.user_id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("userSetting_id", newSettings.userSetting_id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("settingValue", newSettings.SettingValue));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("userSettingGroup_id", newSettings.userSettingGroup_id));
                // The history timestamp is the local server time at insert and does not appear on
                // the returned object.
                command.Parameters.Add("@hst_datetime", MySqlDbType.DateTime).Value = System.DateTime.Now;
                if (settingsGuid.HasValue)
                {
                    command.Parameters.Add(new MySqlConnector.MySqlParameter("guid", settingsGuid.Value.ToString()));
                }
                else
                {
                    command.Parameters.Add(new MySqlConnector.MySqlParameter("guid", System.DBNull.Value));
                }


                command.ExecuteNonQuery();

                return newSettings;
            }
        }

        /// <summary>
        /// Counts how many of the given ids exist as settings and returns true when more ids were
        /// passed than rows were counted. For example, ids {1, 2, 3} with a count of 2 gives 3 &gt;
        /// 2, which is true. Any failure, including failure to open the connection, is rethrown as
        /// a plain Exception that wraps the cause.
        /// </summary>
        public bool MissingUserSettingsExist(IEnumerable<int> userSettingsIds)
        {
            try
            {
                using (var connection = GetOpenedConnection())
                {
                    int countUserSettings;
                    using (var reader = UserSettingRepository.AdoNetManager.CreateCommandWithWhereCondition(UserSettingRepository.Resources.GetUserSettingsCount, userSettingsIds, connection).ExecuteReader())
                    {
                        // The result of Read is not checked; the "count" column of the first row
                        // is taken as the number of matching settings.
                        reader.Read();
                        countUserSettings = System.Convert.ToInt32(reader["count"]);
                    }

                    // The id sequence is enumerated again here, after the command has already used
                    // it.
                    return userSettingsIds.Count() > countUserSettings;
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("При проверке существования опций произошла ошибка", e);
            }
        }

        /// <summary>
        /// Returns the ids from the given list that exist as settings. They are copied into a List
        /// so the caller can enumerate them after the connection closes.
        /// </summary>
        public IEnumerable<int> GetUserSettings(IEnumerable<int> userSettingsIds)
        {
            using (var connection = GetOpenedConnection())
            {
                var command = UserSettingRepository.AdoNetManager.CreateCommandWithWhereCondition(UserSettingRepository.Resources.GetUserSettings, userSettingsIds, connection);
                var userSettings = new List<int>();

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        userSettings.Add(System.Convert.ToInt32(reader["id"]));
                    }
                }
                return userSettings;
            }
        }

        public void InsertUserSetting(UserSetting userSetting)
        {
            using (var connection = GetOpenedConnection())
            {
                var command = connection.CreateCommand();
                command.CommandText = UserSettingRepository.Resources.InsertUserSetting;
                // The id is supplied by the caller, not generated by the database.
                command.Parameters.Add(new MySqlConnector.MySqlParameter("id", userSetting.id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("SettingName", userSetting.SettingName));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no group has that id. The direct casts require "id" to be an int
        /// column and "Name" to be a non-null string; a DBNull name throws InvalidCastException.
        /// </summary>
        public UserSettingsGroup GetUserSettingsGroup(int userSettingsGroup_id)
        {
            using (var connection = GetOpenedConnection())
            {
                var command = new MySqlCommand(UserSettingRepository.Resources.GetUserSettingsGroup, connection);
                command.Parameters.Add(new MySqlConnector.MySqlParameter("id", userSettingsGroup_id));
                UserSettingsGroup userSettingsGroup = null;
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        userSettingsGroup = new UserSettingsGroup
                        {
                            id = (int)reader["id"],
                            Name = (string)reader["Name"]
                        };
                    }
                }
                return userSettingsGroup;
            }
        }

        public void InsertNewUserSettingsGroup(UserSettingsGroup usersettingsGroup)
        {
            using (var connection = GetOpenedConnection())
            {
                var command = new MySqlCommand(UserSettingRepository.Resources.InsertNewUserSettingsGroup, connection);
                // Parameters are bound from a copy, so the caller's object is left unchanged.
                var newUserSettingsGroup = new UserSettingsGroup
                {
                    id = usersettingsGroup.id,
                    Name = usersettingsGroup.Name
                };
                command.Parameters.Add(new MySqlConnector.MySqlParameter("id", newUserSettingsGroup.id));
                command.Parameters.Add(new MySqlConnector.MySqlParameter("Name", newUserSettingsGroup.Name));

                command.ExecuteNonQuery();
            }
        }
    }
}
