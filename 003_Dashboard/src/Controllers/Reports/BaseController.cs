/*
 * Common base for the dashboard controllers: every action needs an authenticated user and a
 * dynamic permission check. One DashboardDB is opened per controller instance for derived
 * controllers to query. Unhandled action errors become a login redirect, a failure JSON or the
 * shared error page.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Core.Web;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using DynamicPermissions;
using DynamicPermissions.DynamicPermissions;
using Microsoft.AspNet.Identity;
using NLog;

namespace Dashboard.Controllers.Reports
{
    [AuthorizeAttribute]
    [DynamicPermissionAttribute]
    public class BaseController : Controller
    {
        protected readonly DashboardDB db = DashboardDB.Create();
        private Logger _logger;

        protected Logger logger
        {
            get
            {
                if (_logger == null)
                {
                    // GetType() gives the runtime type, so each derived controller logs under its
                    // own class name, not under BaseController.
                    _logger = LogManager.GetLogger(GetType().Name);
                }

                return _logger;
            }
        }

        protected override void OnException(ExceptionContext filterContext)
        {
            var ex = filterContext.Exception;

            // A permission failure logs only its message, then sends AJAX callers a failure JSON
            // and sends page requests to the login page. Any other exception logs its full text
            // with the stack trace and goes to the error page.
            if (ex is DynamicPermissionException)
            {
                logger.WebError(ex.Message);
                if (filterContext.HttpContext.IsAjax())
                {
                    filterContext.SendNotSuccessJson();
                }
                else
                {
                    filterContext.RedirectTo("Account", "Login");
                }
            }
            else
            {
                logger.WebError(ex.ToString());
                filterContext.RedirectTo("Shared", "Error");
            }

            // The result above is set in either case. The exception is marked handled and the
            // partly written response is cleared only when no earlier filter has handled it.
            if (filterContext.ExceptionHandled) return;

            filterContext.ExceptionHandled = true;
            filterContext.HttpContext.Response.Clear();
        }

        protected JsonResult ReturnErrorJson(Exception ex, string logMessage)
        {
            logger.WebErrorWithStatusCode(logMessage, ex);

            // AllowGet lets this failure payload answer GET requests, which an MVC JsonResult
            // otherwise refuses.
            return new JsonResult
            {
                Data = new
                {
                    success = false,
                    error = logMessage
                },
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
        protected Employee GetCurrentEmployee()
        {
            // The name comes from the static HttpContext.Current, not from the controller's own
            // User property.
            string currentUserName = System.Web.HttpContext.Current.User.Identity.GetUserName();
            return db.Employees.ByUserName(currentUserName);
        }

        protected string GetCurrentUserName()
        {
            return System.Web.HttpContext.Current.User.Identity.GetUserName();
        }
    }
}
