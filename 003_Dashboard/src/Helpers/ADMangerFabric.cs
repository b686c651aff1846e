using LinqExtIn;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web.UI.WebControls.WebParts;
using NLog;
using System.Configuration;
using ServicesExt;

namespace Dashboard.Helpers
{
    public class ActivDirrectoryMngr
    {
        private static readonly Logger logger = LogManager.GetLogger(typeof(ActivDirrectoryMngr).Name);
        readonly PrincipalContext _context;

        public ActivDirrectoryMngr()
        {
            _context = new PrincipalContext(ContextType.Machine);
        }

        public ActivDirrectoryMngr(PrincipalContext ctx)
        {
            _context = ctx;
        }

        public ActivDirrectoryMngr(string domainName) : this(new PrincipalContext(ContextType.Domain, domainName))
        {

        }

        #region Users

        public void AddUser(string userName)
        {
            var userPattern = new UserPrincipal(_context) { Name = userName };
            // The pattern is saved only when no user has exactly this name.
            if (!IsUserExist(userName)) userPattern.Save();
            userPattern.Dispose();
        }

        public void RemoveUser(string userName)
        {
            var user = FindUserByName(userName);
            if (user != null)
            {
                user.Delete();
                user.Dispose();
            }
        }

        /// <summary>
        /// Поиск пользователя по имени
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public UserPrincipal FindUserByName(string userName)
        {
            // Null or empty returns null rather than searching for an empty name.
            if (String.IsNullOrEmpty(userName)) return null;
            var userPattern = new UserPrincipal(_context)
            {
                Name = userName
            };
            return PrincipalByPattern(userPattern) as UserPrincipal;
        }

        public UserPrincipal FindUserByLogin(string userName)
        {
            if (String.IsNullOrEmpty(userName)) return null;

            var userPattern = new UserPrincipal(_context);
            // Domain accounts are matched on UserPrincipalName (the login before "@"), machine
            // accounts on Name, which a machine context uses instead.
            if (_context.ContextType == ContextType.Domain)
            {
                userPattern.UserPrincipalName = string.Format("{0}@*", userName);
            }
            else
            {
                userPattern.Name = userName;
            }

            return PrincipalByPattern(userPattern) as UserPrincipal;
        }

        /// <summary>
        /// Запрос всех пользователей
        /// </summary>
        /// <returns></returns>
        public IEnumerable<UserPrincipal> GetUsers()
        {
            return PrincipalsByPattern(new UserPrincipal(_context)).Cast<UserPrincipal>();
        }

        public bool IsUserExist(string userName)
        {
            var existedUser = FindAllUsers().FirstOrDefault(e => e.Name == userName);
            return ((existedUser != null) && userName.Equals(existedUser.Name));
        }


        public IEnumerable<UserPrincipal> GetUsers(UserPrincipal userPattern)
        {
            return PrincipalsByPattern(userPattern).Cast<UserPrincipal>();
        }

        public UserPrincipal UserPrincipal()
        {
            return new UserPrincipal(_context);
        }

        #endregion

        #region Groups

        public void AddGroup(string groupName)
        {
            var grPatttern = new GroupPrincipal(_context) { Name = groupName };
            if (!IsGroupExist(groupName)) grPatttern.Save();
            grPatttern.Dispose();
        }

        public void RemoveGroup(string groupName)
        {
            var group = FindGroup(groupName);
            if (group != null)
            {
                group.Delete();
                group.Dispose();
            }
        }

        /// <summary>
        /// Получение списка всех групп
        /// </summary>
        /// <returns></returns>
        public List<string> GetGroupsNames()
        {
            return FindAllGroups().Select(el => el.Name).ToList();
        }

        /// <summary>
        /// Получение списка пользователей принадлежащих к группе
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public IEnumerable<UserPrincipal> GetUsersByGroup(string groupName)
        {
            IEnumerable<UserPrincipal> users = new List<UserPrincipal>();
            var group = FindGroup(groupName);
            if (group != null)
            {
                // Nested groups and computers among the members are skipped; enumeration is
                // deferred until the caller iterates.
                users = group.GetMembers().OfType<UserPrincipal>();
            }
            return users;
        }

        /// <summary>
        /// Поиск груп в которых числится пользователь 
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<string> GroupsByUser(string userName)
        {
            var userResult = FindUserByName(userName);
            return GroupsByUser(userResult);
        }

        /// <summary>
        /// Поиск всех групп в которых числится пользователь (в том числе группы в группах)
        /// </summary>
        /// <param name="userResult"></param>
        /// <returns></returns>
        public List<string> GroupsByUser(UserPrincipal userResult)
        {
            if (userResult == null)
            {
                return new List<string>();
            }

            var groups = new List<string>();

            try
            {
                // GetAuthorizationGroups expands nested groups too; the comparison of results with
                // GroupsByUser(string) is by name only.
                groups = userResult.GetAuthorizationGroups().Select(gr => gr.Name).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty list returned, so callers cannot tell "no
                // groups" from a lookup error.
                logger.Error("При запросе групп для пользователя {0} произошла ошибка : {1}. Скорее всего пользователь заблокирован в домене.", userResult.UserPrincipalName, ex.ToString());
            }

            return groups;
        }

        /// <summary>
        /// Проверка на существвание группы
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsGroupExist(string groupName)
        {
            var allgroups = FindAllGroups();
            // Comparison is case-insensitive, unlike IsUserExist, which is exact.
            groupName = groupName.ToLower();
            var group = allgroups.Find(el => el.Name.ToLower() == groupName);
            return group != null;
        }

        #endregion

        #region Member

        /// <summary>
        /// Добавление пользователя к группе
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="groupName"></param>
        public void AddUserToGroup(string userName, string groupName)
        {
            var user = FindUserByName(userName);
            AddUserToGroup(groupName, user);
        }

        public void AddUserToGroup(string groupName, UserPrincipal user)
        {
            // The format string has no placeholder, so the text passed to the exception is the
            // message itself.
            if (user == null) throw new ArgumentNullException(string.Format("Пользователь должен быть задан", "user"));

            var group = FindGroup(groupName);
            if (group == null) throw new Exception(string.Format("Не найдена группа {0}", groupName));

            // Adding only when absent avoids the exception Members.Add throws for an existing
            // member.
            if (!group.Members.Contains(user))
            {
                group.Members.Add(user);
                group.Save();
            }
        }

        /// <summary>
        /// Удаление пользователя из группы
        /// </summary>
        /// <param name="groupName"></param> 
        /// <param name="userName"></param> 
        public void RemoveUserFromGroup(string groupName, string userName)
        {
            var user = FindUserByName(userName);
            RemoveUserFromGroup(groupName, user);
        }


        public void RemoveUserFromGroup(string groupName, UserPrincipal user)
        {
            if (user == null) throw new ArgumentNullException("Пользователь должен быть задан", "user");

            var group = FindGroup(groupName);
            // A missing group is ignored here, while AddUserToGroup throws for it.
            if (group != null)
            {
                group.Members.Remove(user);
                group.Save();
            }
        }

        /// <summary>
        /// Поиск группы
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public GroupPrincipal FindGroup(string groupName)
        {
            // Only null is rejected; an empty name still reaches the search.
            if (groupName == null) return null;
            var groupPattern = new GroupPrincipal(_context) { Name = groupName };
            return PrincipalByPattern(groupPattern) as GroupPrincipal;
        }

        #endregion


        #region Private principal methods

        /// <summary>
        /// Поиск по шаблону с фильтрацией возвращаемых объектов
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private Principal PrincipalByPattern(Principal pattern)
        {
            using (var searcher = new PrincipalSearcher()
            {
                QueryFilter = pattern
            })
            {
                // FindOne returns null when nothing matches, which callers treat as "not found".
                return searcher.FindOne();
            }
        }

        private List<Principal> PrincipalsByPattern(Principal pattern)
        {
            using (var searcher = new PrincipalSearcher
            {
                QueryFilter = pattern
            })
            {
                // On a domain, results are read page by page so that all entries come back;
                // machine contexts return everything.
                if (_context.ContextType == ContextType.Domain)
                    (searcher.GetUnderlyingSearcher() as System.DirectoryServices.DirectorySearcher).PageSize = 1000;
                // ToList materialises results before the searcher is disposed, so callers can
                // enumerate after the using block.
                return searcher.FindAll().ToList();
            }
        }


        /// <summary>
        /// Поиск всех групп
        /// </summary>
        /// <returns></returns>
        private List<Principal> FindAllGroups()
        {
            var pattern = new GroupPrincipal(_context) { Name = "*" };
            return PrincipalsByPattern(pattern);
        }

        /// <summary>
        /// Поиск всех пользователей вне зависимости от активности
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UserPrincipal> FindAllUsers()
        {
            var pattern = new UserPrincipal(_context) { Name = "*" };
            return PrincipalsByPattern(pattern).Cast<UserPrincipal>();
        }

        #endregion
    }

    public class ADMangerFabric
    {
        public static ActivDirrectoryMngr DomainActivDirrectoryMngr()
        {
            // Debug mode uses the local machine store instead of the domain named in "Domain".
            return ConfigurationManager.AppSettings["debug"] == "true"
                ? new ActivDirrectoryMngr()
                : new ActivDirrectoryMngr(ConfigurationManager.AppSettings["Domain"]);
        }

        public static ActivDirrectoryMngr LocalActivDirrectoryMngr()
        {
            return new ActivDirrectoryMngr();
        }
    }
}
