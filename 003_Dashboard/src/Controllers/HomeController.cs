/*
 * Sends a signed-in user from the home page to a landing controller chosen by role and permission,
 * and narrows an indicator report query to the current user's role. Administrators get every
 * indicator with a measure name; other roles get only indicators mapped to their role id, and a
 * role with no mapping throws an exception naming it.
 */
using DynamicPermissions;
using DynamicPermissions.DynamicPermissions;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Controllers.Reports;
using ServicesExt;
using SystemExt;
using Core.Web.Security.Principal;

namespace Dashboard.Controllers
{
    [Authorize]
    public class HomeController : BaseController
    {
      public ActionResult Index()
        {
            // Checked first, so a Financier lands on BasicMaterial even with Section access.
            if (User.IsInRole("Financier"))
            {
                return RedirectToAction("Index", "BasicMaterial");
            }

            if (PermissionHelper.HasAccess("Section", "Index"))
            {
                return RedirectToAction("Index", "Section");
            }

            // Fallback when neither the role nor the Section permission applies.
            return RedirectToAction("Index", "SalesSalary");
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

           return View();
        }
    }

    public class IndicatorsGetter
    {
        public IQueryable<IndicatorsByPeriodRpt> ByCurrentUser(IQueryable<IndicatorsByPeriodRpt> indicatorsByPeriodRpt)
        {
            if (HttpContext.Current.User.IsInRoles(new[] { "Administrator" }))
            {
                return indicatorsByPeriodRpt.Where(i => i.measureName != null);
            }

            var roleManager = InjectionHelper.Resolve<IRoleManager>();
            var userRoleId = roleManager.GetRoleId();

            var indicators = indicatorsByPeriodRpt.GetCurrentRoleIndicators(userRoleId);

            // A role with no mapping throws instead of returning an empty query.
            if (!indicators.Any())
            {
                var roleName = roleManager.GetRoleName();
                throw new EnableUserViewException(string.Format("Для роли {0} не установлены соответствия к отображаемым индикаторам! Обратитесь к администратору", roleName));
            }

            return indicators;
        }
    }
}
