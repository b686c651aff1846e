/*
 * Serves the monthly plan editor, where each Plan row holds sum, weight, profit and margin for one
 * region and month, and a row with a null region_id holds the month's total. Index opens the page
 * on the current month, and GetNearMonthDate steps the shown month back or forward. GetRegionRows
 * fills the grid with the regions the user may see and their plans for a month, and GetGridColumns
 * names the plan field each grid column edits. SavePlan inserts or updates one region's row and
 * then rebuilds the total row, so after each successful save the total is the sum of the region
 * rows. All actions share the db context and logger inherited from BaseController, and they log
 * errors and return an Error view, a failure JSON or a 400 status.
 */
using System;
using System.Linq;
using System.Web.Services;
using System.Web.Mvc;
using Core.Web;
using Core.Web.Helpers;
using Core.Web.Security.Principal;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Role = Dashboard.Models.DashboardRoles;
using Kendo.Mvc;

namespace Dashboard.Controllers
{
    [Authorize]
    public class PlanController : BaseController
    {

        /// <summary>
        /// Opens the editor on the current month with the first stored plan whose month equals its
        /// first day, of any region. When there is none, it uses an unsaved Plan that carries only
        /// that month.
        /// </summary>
        public ActionResult Index()
        {
            try
            {
                var firstDayOfThisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

                var plan = db.Plans.FirstOrDefault(el => el.month == firstDayOfThisMonth) ?? new Plan
                {
                    month = firstDayOfThisMonth
                };
                ViewBag.month = plan.month;
                return View(plan);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При обращении к Index ошибка {0}", e));
                return View("Error");
            }
        }

        [WebMethod]
        [HttpPost]
        public ActionResult GetNearMonthDate(DateTime date, bool isNext)
        {
            try
            {
                // AddMonths keeps the day but clamps it to the target month's length, so 31
                // January with isNext gives 28 or 29 February. The text is the month name and year
                // formatted under the current thread culture.
                var dt = date.AddMonths(isNext ? 1 : -1);
                return Json(new
                {
                    text = dt.ToString("MMMM yyyy"),
                    value = dt
                });
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При выполнении операции GetNearMonthDate c date = {1} Ошибка {0}",e, date));
                return View("Error");
            }
        }

        [WebMethod]
        [HttpPost]
        public ActionResult SavePlan(Plan plan)
        {
            try
            {
                // Binding failures answer with HTTP 400 and a JSON error instead of saving.
                if (!ModelState.IsValid)
                {
                    HttpHelper.SetBadRequestSatus();
                    return Json(new { success = false, error = "Введено недопустимое значение" });
                }

                try
                {
                    // Looks up this region's existing row for the posted month, so a repeated save
                    // updates that row instead of adding another.
                    var currentPlan = db.Plans.Where(p => p.region_id == plan.region_id).ByMonth(plan.month);

                    // Only the four metrics are copied onto the tracked row, and its id, region,
                    // month and hst_datetime stay as stored.
                    if (currentPlan != null)
                    {
                        currentPlan.sum = plan.sum;
                        currentPlan.weight = plan.weight;
                        currentPlan.profit = plan.profit;
                        currentPlan.margin = plan.margin;
                    }
                    else
                    {
                        // hst_datetime is stamped only on insert, not on later updates.
                        plan.hst_datetime = DateTime.Now;
                        db.Plans.Add(plan);
                    }

                    db.SaveChanges();
                    // The total is rebuilt only after the region row is committed, because its
                    // sums run as database queries and would not see an unsaved change.
                    UpdateTotalMonthPlan(plan.month);
                    return Json(true);
                }
                catch (Exception e)
                {
                    // A failed save logs the error and answers with status 400 and an empty body,
                    // not the Error view.
                    logger.WebError("Не удалось создать план, ошибка: " + e);
                    HttpHelper.SetBadRequestSatus();
                    return null;
                }
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При выполнении операции SavePlan ошибка {0} ", e));
                return View("Error");
            }
        }

        /// <summary>
        /// Sets each metric of the month's total row (null region_id) to the sum of that metric
        /// over the month's region rows, creating the total row first if the month has none.
        /// Example: region rows with sum 100 and 250 give a total sum of 350.
        /// </summary>
        private void UpdateTotalMonthPlan(DateTime dateTime)
        {
            var wherePlan = db.Plans.Where(p => p.month == dateTime);
            var totalPlan = wherePlan.FirstOrDefault(p => p.region_id == null);

            if (totalPlan == null)
            {
                totalPlan = new Plan { hst_datetime = DateTime.Now, month = dateTime };
                db.Plans.Add(totalPlan);
            }

            // The total row is left out of the sums so it is never added to itself, and a total
            // row that has just been added is not yet in the database, so the query does not see
            // it.
            var regionOnlyPlans = wherePlan.Where(p => p.region_id != null);

            totalPlan.margin = regionOnlyPlans.Sum(p => p.margin);
            totalPlan.profit = regionOnlyPlans.Sum(p => p.profit);
            totalPlan.sum = regionOnlyPlans.Sum(p => p.sum);
            totalPlan.weight = regionOnlyPlans.Sum(p => p.weight);

            db.SaveChanges();
        }

        /// <summary>
        /// Опрашивает БД для получения регионов в которых отображаются данные и для каждого региона определяет какой план прикреплен к этому месяцу. Возвращает строки грида с регионами и планами
        /// </summary>
        [WebMethod]
        [HttpPost]
        public JsonResult GetRegionRows(DateTime date)
        {
            try
            {
                var regions = GetUserRegions();
                var plans = db.Plans.Where(p => p.month == date);

                // The group join works as a left join: each visible region gives one row, with
                // null metrics when it has no plan for the date and the first match when it has
                // several. The total row never matches, because its region_id is null.
                var regionPlanJoin = from r in regions
                                     join p in plans on r.id equals p.region_id into rs
                                     let plan = rs.FirstOrDefault()
                                     select new RegionGridRow
                                     {
                                         id = r.id,
                                         name = r.name,
                                         sum = plan == null?null : plan.sum,
                                         weight = plan == null?null:plan.weight,
                                         profit = plan == null?null:plan.profit,
                                         margin = plan == null?null:plan.margin
                                     };
                return Json(regionPlanJoin);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При выполнении операции GetRegionRows c date = {1} Ошибка {0}", e, date));
                return Json(new {success = false});
            }
        }

        /// <summary>
        /// Returns a deferred query, which the join above composes into its own query and runs
        /// along with it.
        /// </summary>
        private IQueryable<Region> GetUserRegions()
        {
            IQueryable<Region> regions = db.Regions;
            var user = System.Web.HttpContext.Current.User;
            // Only users in FirstHierarchyLevel are narrowed, to the region ids in their
            // mdxFilters rows whose hierarchyId is 10, and every other user starts from all
            // regions.
            if (user.IsInRoles(Role.FirstHierarchyLevel))
            {
                var regionHierarchyId = 10;
                var userName = user.Identity.Name;

                var userRegions = db.mdxFilters
                    .Where(f => f.hierarchyId == regionHierarchyId).ByUserName(userName).Select(f => f.hierarchyValueId);
                regions = regions.Where(r => userRegions.Contains(r.id));
            }
            // Deleted regions are dropped for every user, and a null isDeleted counts as not
            // deleted.
            regions = regions.Where(r=> !(r.isDeleted??false));

            return regions;
        }

        /// <summary>
        /// Метод для получения колонок грида с указанием поля в регионе куда нужно записывать текущее значение плана
        /// </summary>
        [WebMethod]
        [HttpPost]
        public JsonResult GetGridColumns()
        {
            // Each value names the Plan and grid-row property that the column edits. Margin is
            // sent by GetRegionRows but has no column here.
            return Json(new[]{
                new {id=1,name= "Вес, кг", value = "weight"},
                new {id=2,name= "Сумма продаж, руб", value = "sum"},
                new {id=3,name= "Валовая прибыль, руб", value = "profit"}
            });
        }
    }
}
