using System.Web.Mvc;
using System.Web.Security;
using Dashboard.Models;
using Microsoft.AspNet.Identity;

namespace Dashboard.Controllers
{
    /// <summary>
    /// Вход и выход: пользователи и пароли в таблицах AspNet* (ApplicationUserManager), билет входа -
    /// cookie forms-аутентификации с Id пользователя в UserData.
    /// </summary>
    [Authorize]
    public class AccountController : Controller
    {
        /// <summary>
        /// Страница входа; returnUrl - куда вернуться после входа.
        /// </summary>
        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        /// <summary>
        /// Вход по имени и паролю; неверная пара или пустое поле - та же страница с сообщением.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Login(LoginViewModel model, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                var user = UserManagerWrapper.UserManager.Find(model.UserName, model.Password);
                if (user != null)
                {
                    // Билет по настройкам forms-аутентификации, с Id пользователя в UserData (GetUserId).
                    var cookie = FormsAuthentication.GetAuthCookie(user.UserName, model.RememberMe);
                    var ticket = FormsAuthentication.Decrypt(cookie.Value);
                    cookie.Value = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(ticket.Version, ticket.Name,
                        ticket.IssueDate, ticket.Expiration, ticket.IsPersistent, user.Id));
                    Response.Cookies.Add(cookie);
                    return Url.IsLocalUrl(returnUrl) ? (ActionResult)Redirect(returnUrl) : RedirectToAction("Index", "Home");
                }
                ModelState.AddModelError("", "Неверное имя пользователя или пароль.");
            }
            ViewBag.ReturnUrl = returnUrl;
            return View(model);
        }

        /// <summary>
        /// Выход: билет входа удаляется.
        /// </summary>
        public ActionResult LogOff()
        {
            FormsAuthentication.SignOut();
            return RedirectToAction("Login");
        }
    }
}
