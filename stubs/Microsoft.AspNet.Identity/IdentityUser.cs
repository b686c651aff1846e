// Stand-in for Microsoft.AspNet.Identity.EntityFramework (not served here): the rows of AspNetUsers, AspNetRoles and AspNetUserRoles.
using System;
using System.Collections.Generic;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// A user (a row of AspNetUsers).
    /// </summary>
    public class IdentityUser
    {
        private ICollection<IdentityUserRole> roles = new List<IdentityUserRole>();

        /// <summary>
        /// A user with a new Id.
        /// </summary>
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>Key.</summary>
        public virtual string Id { get; set; }
        /// <summary>E-mail.</summary>
        public virtual string Email { get; set; }
        /// <summary>Whether the e-mail is confirmed.</summary>
        public virtual bool EmailConfirmed { get; set; }
        /// <summary>The password hash (PasswordHasher).</summary>
        public virtual string PasswordHash { get; set; }
        /// <summary>Whether the phone number is confirmed.</summary>
        public virtual bool PhoneNumberConfirmed { get; set; }
        /// <summary>Whether two-factor sign-in is on.</summary>
        public virtual bool TwoFactorEnabled { get; set; }
        /// <summary>Whether the user can be locked out.</summary>
        public virtual bool LockoutEnabled { get; set; }
        /// <summary>Failed sign-ins in a row.</summary>
        public virtual int AccessFailedCount { get; set; }
        /// <summary>The sign-in name.</summary>
        public virtual string UserName { get; set; }
        /// <summary>The user's roles (rows of AspNetUserRoles).</summary>
        public virtual ICollection<IdentityUserRole> Roles
        {
            get { return roles; }
            set { roles = value; }
        }
    }

    /// <summary>
    /// A role (a row of AspNetRoles).
    /// </summary>
    public class IdentityRole
    {
        /// <summary>Key.</summary>
        public string Id { get; set; }
        /// <summary>The role's name.</summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// A user in a role (a row of AspNetUserRoles).
    /// </summary>
    public class IdentityUserRole
    {
        /// <summary>The user's Id.</summary>
        public virtual string UserId { get; set; }
        /// <summary>The role's Id.</summary>
        public virtual string RoleId { get; set; }
    }
}
