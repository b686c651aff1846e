// Stand-in for Microsoft.AspNet.Identity.Core (not served here): finds a user by name and password, reads a user's roles,
// creates a user and a user's claims identity. Runs synchronously; the Task results are completed.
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
        /// A manager of the store's users.
        /// </summary>
        public UserManager(UserStore<TUser> store)
        {
            Store = store;
        }

        internal UserStore<TUser> Store { get; private set; }

        /// <summary>
        /// All users.
        /// </summary>
        public virtual IQueryable<TUser> Users
        {
            get { return Store.Context.Set<TUser>(); }
        }

        /// <summary>
        /// Saves a new user with the password's hash; fails if the name is taken.
        /// </summary>
        public virtual Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            if (Users.Any(el => el.UserName == user.UserName))
            {
                return Task.FromResult(new IdentityResult(false));
            }
            user.PasswordHash = new PasswordHasher().HashPassword(password);
            Store.Context.Set<TUser>().Add(user);
            Store.Context.SaveChanges();
            return Task.FromResult(new IdentityResult(true));
        }

        /// <summary>
        /// The user as a claims identity: Id (NameIdentifier), name and roles.
        /// </summary>
        public virtual Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            foreach (var role in this.GetRoles(user.Id))
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            }
            return Task.FromResult(identity);
        }
    }

    /// <summary>
    /// Synchronous operations of UserManager.
    /// </summary>
    public static class UserManagerExtensions
    {
        /// <summary>
        /// The names of the user's roles.
        /// </summary>
        public static IList<string> GetRoles<TUser>(this UserManager<TUser> manager, string userId) where TUser : IdentityUser
        {
            var context = manager.Store.Context;
            var roles = from userRole in context.Set<IdentityUserRole>()
                        where userRole.UserId == userId
                        join role in context.Set<IdentityRole>() on userRole.RoleId equals role.Id
                        select role.Name;
            return roles.ToList();
        }

        /// <summary>
        /// The user with the name if the password is his, else null.
        /// </summary>
        public static TUser Find<TUser>(this UserManager<TUser> manager, string userName, string password) where TUser : IdentityUser
        {
            var user = manager.Users.FirstOrDefault(el => el.UserName == userName);
            return user != null && user.PasswordHash != null && new PasswordHasher().VerifyHashedPassword(user.PasswordHash, password) ? user : null;
        }
    }

    /// <summary>
    /// The outcome of an operation on users.
    /// </summary>
    public class IdentityResult
    {
        internal IdentityResult(bool succeeded)
        {
            Succeeded = succeeded;
        }

        /// <summary>
        /// Whether it succeeded.
        /// </summary>
        public bool Succeeded { get; private set; }
    }
}
