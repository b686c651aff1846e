// Stand-in for Microsoft.AspNet.Identity.EntityFramework (not served here): the context a UserManager keeps its users in.
using System.Data.Entity;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Where a UserManager finds and saves users and roles: an IdentityDbContext.
    /// </summary>
    public class UserStore<TUser> where TUser : IdentityUser
    {
        /// <summary>
        /// A store over the context.
        /// </summary>
        public UserStore(DbContext context)
        {
            Context = context;
        }

        internal DbContext Context { get; private set; }
    }
}
