// Stand-in for Microsoft.AspNet.Identity.EntityFramework (not served here): the EF6 context over the Identity 2 tables.
using System.Data.Entity;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Users, roles and their links, mapped onto AspNetUsers, AspNetRoles and AspNetUserRoles.
    /// </summary>
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        /// <summary>
        /// A context on the named connection string. The schema is taken as it is: throwIfV1Schema checks nothing here.
        /// </summary>
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// The users.
        /// </summary>
        public virtual IDbSet<TUser> Users { get; set; }

        /// <summary>
        /// The roles.
        /// </summary>
        public virtual IDbSet<IdentityRole> Roles { get; set; }

        /// <summary>
        /// Maps the users (TUser, its base's columns included), the roles and the user-role links onto their tables.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Ignore<IdentityUser>();
            var users = modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            users.HasMany(el => el.Roles).WithRequired().HasForeignKey(el => el.UserId);
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
            modelBuilder.Entity<IdentityUserRole>().HasKey(el => new { el.UserId, el.RoleId }).ToTable("AspNetUserRoles");
        }
    }
}
