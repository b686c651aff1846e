namespace Dashboard.DB.UserSettingRepository
{
    using System;
    using System.Collections.Generic;
    using MySqlConnector;
    using System.Linq;
    using System.Linq.Expressions;
    using UserSettings.Entities;
    
    
    /// <summary>
    ///    Methods to manage UserSettings with ADO .NET.
    /// </summary>
    public class AdoNetManager
    {
        /// <summary>
        /// Get the user by their name.
        /// </summary>
        /// <param name="userName">The name of user.</param>
        /// <param name="connection">SqlConnection.</param>
        /// <returns>The user</returns>
        public static User GetUserByUserName(string userName, MySqlConnector.MySqlConnection connection)
        {
            global::MySqlConnector.MySqlCommand command = new global::MySqlConnector.MySqlCommand(Resources.UserByUserName, connection);
            command.Parameters.Add(new global::MySqlConnector.MySqlParameter("UserName", userName));
            User user;
            
            using (global::MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    user = new User
                    {
                        id = (int)reader["id"],
                        UserName = (string)reader["UserName"]
                    };
                }
                else
                {
                    user = null;
                }
            }
            return user;
        }
        
        /// <summary>
        /// Insert a user.
        /// </summary>
        /// <param name="userName">The name of user.</param>
        /// <param name="connection">SqlConnection.</param>
        /// <returns>The inserted user.</returns>
        public static User CreateNewUser(string userName, MySqlConnector.MySqlConnection connection)
        {
            User user = new User();
            user.UserName = userName;
            
            global::MySqlConnector.MySqlCommand insertCommand = new global::MySqlConnector.MySqlCommand();
            insertCommand.CommandText = Resources.InsertUser;
            insertCommand.Connection = connection;
            global::MySqlConnector.MySqlCommand identityCommand = new global::MySqlConnector.MySqlCommand();
            identityCommand.CommandText = "SELECT @@IDENTITY";
            identityCommand.Connection = connection;
            insertCommand.Parameters.Add(new global::MySqlConnector.MySqlParameter("UserName", user.UserName));
            insertCommand.ExecuteNonQuery();
            object newId = identityCommand.ExecuteScalar();
            
            if (newId != null && newId != DBNull.Value)
            {
                user.id = Convert.ToInt32(newId);
            }
            
            return user;
        }
        
        /// <summary>
        /// Get the userSettingValues by userId and userSettingIds.
        /// </summary>
        /// <param name="user_id">The id of user.</param>
        /// <param name="userSettingGroupId"> UserSettingGroup id.</param>
        /// <param name="userSettingsIds">Collection of userSetting ids.</param>
        /// <param name="connection">SqlConnection.</param>
        /// <param name="guid">The guid key.</param>
        /// <returns>Collection of userSettingValues.</returns>
        public static IEnumerable<UserSettingValue> GetUserSettingsByUserIdOrGuid(int user_id, int? userSettingGroupId, IEnumerable<int> userSettingsIds, MySqlConnector.MySqlConnection connection, Guid? guid = null)
        {
            string ids = string.Join(",", userSettingsIds.Select(el => el.ToString()).ToArray());
            var basicCommandText = guid.HasValue ? Resources.UserSettingsByGuid : Resources.UserSettingsByUserId;
            string commandText = string.Format("{0} and [userSetting_id] in ({1})", basicCommandText, ids);
            if (userSettingGroupId.HasValue)
            {    
                commandText = string.Format("{0} and [userSettingGroup_id] = {1}", commandText, userSettingGroupId);
            }
            var command = new MySqlConnector.MySqlCommand(commandText, connection);

            if (guid.HasValue)
            {
                command.Parameters.Add(new MySqlParameter("guid", guid));
            }
            else
            {
                command.Parameters.Add(new MySqlConnector.MySqlParameter("user_id", user_id));                    
            }
            
            var userSettingValues = new List<UserSettingValue>();
            
            using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object guidValue = reader["guid"];

                    Guid? parsedGuid;
                    if (guidValue == System.DBNull.Value)
                    {
                        parsedGuid = null;
                    }
                    else
                    {
                        parsedGuid = (Guid)guidValue;
                    }

                    userSettingValues.Add(new UserSettingValue
                    {
                        id = (int)reader["id"],
                        user_id = (int)reader["user_id"],
                        userSetting_id = (int)reader["userSetting_id"],
                        SettingValue = (string)reader["settingValue"],
                        guid = parsedGuid
                    });
                }
            }
            
            return userSettingValues.ToArray();
        }

        /// <summary>
        /// Create command with added where condition.
        /// </summary>
        /// <param name="basicCommandText">Command text</param>
        /// <param name="userSettingsIds">Ids of usersettings</param>
        /// <param name="connection">SQL Connection</param>
        /// <returns>Complete command</returns>
        public static MySqlCommand CreateCommandWithWhereCondition(string basicCommandText, IEnumerable<int> userSettingsIds, MySqlConnection connection)
        {
            string ids = string.Join(",", userSettingsIds.Select(el => el.ToString()).ToArray());
            return new MySqlCommand(string.Format("{0} where [id] in ({1})", basicCommandText, ids), connection);
        }   
    }
}
