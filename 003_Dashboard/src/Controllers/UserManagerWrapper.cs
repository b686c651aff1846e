/*
 * Reads users and their roles through the ASP.NET Identity user manager. By default it uses the
 * manager for the current OWIN request, unless a static manager has been assigned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dashboard.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;

namespace Dashboard.Controllers
{
    public static class UserManagerWrapper
    {
        private static ApplicationUserManager _userManager;
        public static ApplicationUserManager UserManager
        {
            // An assigned manager is shared by every request; with none assigned, each access
            // resolves the manager from the current HTTP context.
            get { return _userManager ?? HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>(); }
            set { _userManager = value; }
        }



        /// <summary>
        /// Получить всех пользователей
        /// </summary>
        public static IEnumerable<UserViewModel> GetAllUsers()
        {
            // Users are loaded into memory before projecting, because UserRoles runs its own role
            // query per user. Lock carries LockoutEnabled, not whether the user is locked right
            // now.
            return UserManager.Users.ToArray().Select(el => new UserViewModel
            {
                Id = el.Id,
                Email = el.Email,
                UserName = el.UserName,
                Role = UserRoles(el),
                Lock = el.LockoutEnabled
            }).OrderBy(el => el.UserName).ToArray();
        }

        public static string UserRoles(ApplicationUser el)
        {
            // Role names are joined with ", ", so a user without roles gets an empty string.
            return string.Join(", ", UserManager.GetRoles(el.Id));
        }

    }
}
