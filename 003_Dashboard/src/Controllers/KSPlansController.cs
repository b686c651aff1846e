/*
 * Serves a page for viewing and editing per-good plan values, keyed by region, indicator and
 * month. Index builds the page's view data: the selected month, the user's regions and a list of
 * three indicators. GetPlans returns every grouped good joined to its stored plan for one region,
 * indicator and month. UpdateSalesPlans saves a single plan value through KpiDataProvider, stamped
 * with the current user's name. Each action logs its exceptions; Index then renders the Error
 * view, and the JSON actions answer with success false.
 */
using Core.Web;
using Dashboard.DB.Models;
using Dashboard.Helpers;
using Dashboard.OLAP.DAL;
using LinqExtIn;
using Microsoft.AspNet.Identity;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Dashboard.Controllers
{
    public class KSPlansController : Reports.BaseController
    {
        public ActionResult Index(string indicator, string date)
        {
            try
            {
                // Plans are kept per month, so the month is cut to its first day; a date on the
                // 17th becomes the 1st of that month.
                var currentMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                DateTime parsedDate;
                // When the date is missing or does not parse, today's month stays in use and
                // ViewBag.Month is left unset.
                if (DateTime.TryParse(date, out parsedDate)) {
                    currentMonth = new DateTime(parsedDate.Year, parsedDate.Month, 1);
                    ViewBag.Month = currentMonth;
                }
                KSPlan activePlan = null;
                if (activePlan == null)
                {
                    activePlan = new KSPlan()
                    {
                        month = currentMonth
                    };
                }
                ViewBag.month = activePlan.month;

                var regionMngr = new RegionMngr(db);
                var regions = regionMngr.GetUserRegions();
                ViewBag.Regions = new SelectList(regions, "id", "Name");

                // Only these three indicators are offered for planning.
                var indicatorIds = new [] { (int)ByPeriodIndicators.sumPrice, (int)ByPeriodIndicators.weight, (int)ByPeriodIndicators.grossProfit };
                var indicators = db.IndicatorsByPeriodRpt.Where(i => indicatorIds.Contains(i.id));
                int indicatorId;
                // The requested indicator is preselected only if it parses and is one of the
                // three; otherwise the list shows no selection.
                if (int.TryParse(indicator, out indicatorId) && indicators.Any(nd => nd.id == indicatorId))
                {
                    ViewBag.Indicators = new SelectList(indicators, "id", "name", indicatorId);                
                }
                else
                {
                    ViewBag.Indicators = new SelectList(indicators, "id", "name");
                }
                return View();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При обращении к Index ошибка {0} ", ex));
                return View("Error");
            }
        }

        [HttpPost]
        public ActionResult GetPlans(int? region_id, int indicator_id, DateTime date)
        {
            try
            {
                // The date must equal the stored month exactly, so callers should send the first
                // day of the month.
                var plans = db.KSPlans.Where(el => el.month == date && el.region_id == region_id && el.indicator_id == indicator_id);
                var goodGroup = db.GroupNMK;
                // The left join keeps goods that have no plan yet, giving them a plan of 0 and an
                // empty user name; only non-group goods that have an NMK group are listed.
                var goods = db.Goods.Where(g => !g.isGroup && g.groupNMK_id != null).LeftJoin(plans, g => g.id_good,
                    ksp => ksp.good_id,
                    (g, ksp) => new
                    {
                        g.id_good,
                        plan = ksp != null ? ksp.plan : 0,
                        g.name,
                        Group = goodGroup.FirstOrDefault(el => el.id == g.groupNMK_id).name,
                        userName = ksp != null ? ksp.userName : ""
                    }).ToArray();
                return Json(new
                {
                    success = true,
                    goods = goods
                });
            }
            catch (SystemExt.EnableUserViewException e)
            {
                // Only this exception type passes its message back for the client to show.
                logger.Warn(string.Format("Ошибка при получении данных по планам КС"), e);
                return Json(new
                {
                    success = false,
                    message = e.Message
                });
            }
            catch (Exception e)
            {
                // Other failures send no message to the client, only success false.
                logger.WebError(string.Format("Ошибка при получении данных по планам КС"), e);
                return Json(new
                {
                    success = false
                });
            }
        }

        [HttpPost]
        [System.Web.Services.WebMethod]
        public ActionResult UpdateSalesPlans(int region_id, int good_id, int indicator_id, decimal plan, DateTime date)
        {
            try
            {
                // The saved plan records which user last changed it.
                var userName = User.Identity.GetUserName();
                var kpiDataProvider = new KpiDataProvider(db, -1, date);
                // Persisting the value is left to KpiDataProvider; this action only reports
                // success or failure.
                kpiDataProvider.UpdateKSPlansInDb(region_id, good_id, indicator_id, plan, date, userName);
                return Json(new
                {
                    success = true
                });
            }
            catch (Exception e)
            {
                logger.WebError(string.Format("Ошибка при обновлении планов"), e);
                return Json(new
                {
                    success = false
                });
            }
        }
    }
}
