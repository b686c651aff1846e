// Stand-in for Microsoft.AspNet.Identity.Core (not served here): finds users, checks passwords, reads roles, creates users and
// their claims identity. Runs synchronously; the Task results are completed.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// The users of a UserStore.
    /// </summary>
    public class UserManager<TUser> where TUser : IdentityUser
    {
        /// <summary>
        /// A manager of the store's users, hashing with PasswordHasher.
        /// </summary>
        public UserManager(UserStore<TUser> store)
        {
            Store = store;
            PasswordHasher = new PasswordHasher();
        }

        /// <summary>
        /// The store.
        /// </summary>
        protected UserStore<TUser> Store { get; private set; }

        /// <summary>
        /// Hashes and checks passwords.
        /// </summary>
        public PasswordHasher PasswordHasher { get; set; }

        /// <summary>
        /// All users.
        /// </summary>
        public virtual IQueryable<TUser> Users
        {
            get { return Store.Context.Set<TUser>(); }
        }

        /// <summary>
        /// The user with the Id, or null.
        /// </summary>
        public virtual Task<TUser> FindByIdAsync(string userId)
        {
            return Task.FromResult(Users.FirstOrDefault(el => el.Id == userId));
        }

        /// <summary>
        /// The user with the name, or null.
        /// </summary>
        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            return Task.FromResult(Users.FirstOrDefault(el => el.UserName == userName));
        }

        /// <summary>
        /// The user with the name if the password is his, else null.
        /// </summary>
        public virtual async Task<TUser> FindAsync(string userName, string password)
        {
            var user = await FindByNameAsync(userName);
            return user != null && await CheckPasswordAsync(user, password) ? user : null;
        }

        /// <summary>
        /// Whether the password is the user's.
        /// </summary>
        public virtual Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            return Task.FromResult(user.PasswordHash != null && PasswordHasher.VerifyHashedPassword(user.PasswordHash, password));
        }

        /// <summary>
        /// Saves a new user with the password's hash; fails if the name is taken.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            if (await FindByNameAsync(user.UserName) != null)
            {
                return new IdentityResult("Имя " + user.UserName + " уже занято.");
            }
            user.PasswordHash = PasswordHasher.HashPassword(password);
            user.SecurityStamp = System.Guid.NewGuid().ToString();
            Store.Context.Set<TUser>().Add(user);
            Store.Context.SaveChanges();
            return IdentityResult.Success;
        }

        /// <summary>
        /// The names of the user's roles.
        /// </summary>
        public virtual Task<IList<string>> GetRolesAsync(string userId)
        {
            var roles = from userRole in Store.Context.Set<IdentityUserRole>()
                        where userRole.UserId == userId
                        join role in Store.Context.Set<IdentityRole>() on userRole.RoleId equals role.Id
                        select role.Name;
            return Task.FromResult<IList<string>>(roles.ToList());
        }

        /// <summary>
        /// The user as a claims identity: Id (NameIdentifier), name and roles.
        /// </summary>
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            foreach (var role in await GetRolesAsync(user.Id))
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            }
            return identity;
        }
    }

    /// <summary>
    /// Synchronous forms of UserManager's methods.
    /// </summary>
    public static class UserManagerExtensions
    {
        /// <summary>
        /// The names of the user's roles.
        /// </summary>
        public static IList<string> GetRoles<TUser>(this UserManager<TUser> manager, string userId) where TUser : IdentityUser
        {
            return manager.GetRolesAsync(userId).Result;
        }

        /// <summary>
        /// The user with the name if the password is his, else null.
        /// </summary>
        public static TUser Find<TUser>(this UserManager<TUser> manager, string userName, string password) where TUser : IdentityUser
        {
            return manager.FindAsync(userName, password).Result;
        }
    }

    /// <summary>
    /// The outcome of an operation on users.
    /// </summary>
    public class IdentityResult
    {
        /// <summary>
        /// A failure with its messages.
        /// </summary>
        public IdentityResult(params string[] errors)
        {
            Errors = errors;
            Succeeded = errors.Length == 0;
        }

        /// <summary>
        /// Success.
        /// </summary>
        public static IdentityResult Success
        {
            get { return new IdentityResult(); }
        }

        /// <summary>
        /// Whether it succeeded.
        /// </summary>
        public bool Succeeded { get; private set; }

        /// <summary>
        /// Why it failed.
        /// </summary>
        public IEnumerable<string> Errors { get; private set; }
    }
}
