/*
 * Holds actions shared across the dashboard and a base controller: a per-instance database context
 * and a logger named after the concrete controller. Error reads the last server exception, logs
 * it, and sends users to the login page when it is a permission exception. GetIndicatorDescription
 * returns an indicator's description as JSON by its measure name. Output caching is turned off for
 * every action.
 */
using DynamicPermissions.DynamicPermissions;

using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dashboard.DAL;
using Core.Web;
using NLog;
using Dashboard.DB;


namespace Dashboard.Controllers
{
    [Authorize]
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "None")]
    public class SharedController : Controller
    {
        /// <summary>
        /// Each controller instance creates its own context, so state is not shared between
        /// requests.
        /// </summary>
        readonly protected Dashboard.DB.DashboardDB db = Dashboard.DB.DashboardDB.Create();

        private Logger _logger;
        
        protected Logger logger
        {
            get
            {
                // The logger is created on first use from GetType(), so a derived controller logs
                // under its own name rather than SharedController.
                if (_logger == null)
                {
                    _logger = LogManager.GetLogger(GetType().Name);
                }

                return _logger;
            }
        }

        public ActionResult Success()
        {
            return View();
        }

        public ActionResult Error()
        {
            try
            {
                var lastError = Server.GetLastError();

                logger.WebError(string.Format("Пришел exception: {0}", lastError));

                // The type is compared exactly, so a subclass of DynamicPermissionException does
                // not redirect and falls through to the error view.
                if (lastError != null && lastError.GetType() == typeof(DynamicPermissionException))
                {
                    return RedirectToAction("Login", "Account");
                }
                    
                return View();
            }
            catch (Exception ex)
            {
                logger.WebError("В методе Error произошла ошибка", ex);
                return View("Error");
            }
        }

        public ActionResult AccessDenyPage()
        {
            try
            {
                return RedirectToAction("Login", "Account");
            }
            catch (Exception ex)
            {
                logger.WebError("В методе AccessDenyPage произошла ошибка", ex);
                throw ex;
            }
        }

        [HttpGet]
        public JsonResult GetIndicatorDescription(string indicator_id)
        {
            try
            {
               // indicator_id is matched against measureName, not a numeric key. FirstOrDefault
               // takes the first row if several share the name.
               var indicator = db.IndicatorsByPeriodRpt.FirstOrDefault(ind => ind.measureName == indicator_id);

               if (indicator == null)
               {
                   string message = string.Format("Не найдено описание показателя '{0}'", indicator_id);
                   logger.Warn(message);
                   // A missing indicator is a warning, not an error, and the client gets
                   // success=false with the message explaining it.
                   return Json(new{success=false, message=message}, JsonRequestBehavior.AllowGet);
               }

                return Json(new { success = true, description = indicator.description }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception exception)
            {
                logger.Error(String.Format("При получении названия группы ошибка {0}", exception));
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

    }
}
