using Dashboard.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dashboard
{
    /// <summary>
    /// Менеджер пользователей приложения: пользователи и роли в таблицах AspNet* (ApplicationDbContext).
    /// </summary>
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(UserStore<ApplicationUser> store)
            : base(store)
        {
        }

        /// <summary>
        /// Менеджер запроса (регистрируется при старте через CreatePerOwinContext).
        /// </summary>
        public static ApplicationUserManager Create()
        {
            return new ApplicationUserManager(new UserStore<ApplicationUser>(ApplicationDbContext.Create()));
        }
    }
}
