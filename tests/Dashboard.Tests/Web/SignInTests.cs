/*
 * Runs Account, Home and Shared controller actions as given principals against the database. The
 * login test creates a user through ApplicationUserManager and checks the forms cookie. The
 * start-page test grants module rights to test-marked role names before reading where Index
 * redirects. SystemWebCollection gathers the classes tagged System.Web into one collection with
 * parallel runs off, so their shared HttpContext and global state are not used at the same time.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web.Mvc;
using System.Web.Security;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Models;
using DynamicPermissions.DynamicPermissions;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Вход (Account/Login) и начальная страница по роли и правам (Home/Index) с MariaDB, со связями старта приложения.
    /// </summary>
    [Collection("System.Web")]
    public class SignInTests
    {
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void Login_RightPasswordSetsTicketWithUserId_WrongPasswordShowsMessage()
        {
            // An empty name and no roles, so the login runs as an unauthenticated request.
            var anonymous = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            var user = new ApplicationUser { UserName = mark };
            // Creates an identity user with the right password; the refused attempt uses a
            // different one.
            Assert.True(ApplicationUserManager.Create().CreateAsync(user, "пароль-1").Result.Succeeded);

            var refused = new AccountController();
            Assert.IsType<ViewResult>(WebActions.Act(refused, anonymous, c => c.Login(new LoginViewModel { UserName = mark, Password = "пароль-2" }, "/Home/About")));
            Assert.Equal("Неверное имя пользователя или пароль.", refused.ModelState[""].Errors[0].ErrorMessage);
            // A refused login sets no cookie at all.
            Assert.Equal(0, refused.Response.Cookies.Count);

            var accepted = new AccountController();
            var redirect = (RedirectResult)WebActions.Act(accepted, anonymous, c => c.Login(new LoginViewModel { UserName = mark, Password = "пароль-1" }, "/Home/About"));
            Assert.Equal("/Home/About", redirect.Url);
            // The forms ticket is decrypted from the response cookie. Its name is the user name,
            // and UserData carries the identity user id.
            var ticket = FormsAuthentication.Decrypt(accepted.Response.Cookies[FormsAuthentication.FormsCookieName].Value);
            Assert.Equal(mark, ticket.Name);
            Assert.Equal(user.Id, ticket.UserData);
        }

        [Fact]
        public void Index_FinancierGoesToBasicMaterial_SectionRightToSection_OthersToSalesSalary()
        {
            using (var db = DashboardDB.Create())
            {
                var section = db.Modules.Single(el => el.name == "Section").id;
                // Both roles get the same right on Section, yet the Financier role still leads
                // elsewhere.
                db.ModulesRights.Add(new ModulesRight { role = "fin" + mark, module_id = section, right = 4 });
                db.ModulesRights.Add(new ModulesRight { role = "sec" + mark, module_id = section, right = 4 });
                db.SaveChanges();
            }

            Assert.Equal("BasicMaterial", StartPage("fin" + mark, "Financier"));
            Assert.Equal("Section", StartPage("sec" + mark, "manager"));
            // A role with no Section row falls through to SalesSalary.
            Assert.Equal("SalesSalary", StartPage("none" + mark, "manager"));
        }

        // Ошибка прав на странице ошибки и страница отказа в доступе ведут на вход.
        [Fact]
        public void PermissionErrorAndAccessDenyPage_RedirectToLogin()
        {
            var user = new GenericPrincipal(new GenericIdentity(mark), new[] { "manager" });
            var error = WebActions.Act(new SharedController(), user, c =>
            {
                // The permission error is placed on the current HttpContext before Error runs,
                // where Error is expected to find it.
                System.Web.HttpContext.Current.AddError(new DynamicPermissionException("Нет прав"));
                return c.Error();
            });
            Assert.Equal("Login", ((RedirectToRouteResult)error).RouteValues["action"]);
            Assert.Equal("Login", ((RedirectToRouteResult)WebActions.Act(new SharedController(), user, c => c.AccessDenyPage())).RouteValues["action"]);
        }

        private static object StartPage(string userName, string role)
        {
            var user = new GenericPrincipal(new GenericIdentity(userName), new[] { role });
            // Returns only the controller name of the redirect that Index gives.
            return ((RedirectToRouteResult)WebActions.Act(new HomeController(), user, c => c.Index())).RouteValues["controller"];
        }
    }

    /// <summary>
    /// Тесты, запускающие System.Web, идут отдельно от остальных (см. SignInTests).
    /// </summary>
    [CollectionDefinition("System.Web", DisableParallelization = true)]
    public class SystemWebCollection
    {
    }
}
