/*
 * Serves the MVC actions behind a KPI sales-plan page. The Index view is given a hierarchy menu
 * and the current production month, and the JSON and partial endpoints let the client list and
 * pick an employee's KPI variant for a month, read and change plan values, and send a variant for
 * approval or approve it. Most actions parse the date string into a production month and build a
 * KpiDataProvider over the shared db context for one employee and that month. A variant id of -1
 * stands for "none selected" throughout. Failures are logged and answered with the Error view or a
 * JSON object whose success is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Services;
using Core.Web;
using Core.Web.Security.Principal;
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using DashboardModels.Models;
using DashboardModels.Models.Extensions;
using DashboardModels.Models.HierarchyMenu;
using DashboardModels.Models.KPI;
using DynamicPermissions.DynamicPermissions;
using LinqExtIn;
using Newtonsoft.Json;
using NLog;
using OLAP.Mdx.Common;
using SystemExt;
using SystemExt.Collections;

namespace Dashboard.Controllers
{
    public class SalesPlansKpiController : Reports.BaseController
    {
        // GET: /SalesPlansKpi/
        public ActionResult Index()
        {
            try
            {
                // The user counts as admin if they hold any one of the four roles, and this flag
                // is passed to HierarchyMenuManager along with the context.
                var isAdmin = System.Web.HttpContext.Current.User.IsInRoles("Administrator", "Director", "SmallAdmin", "Accountant");

                var manager = new HierarchyMenuManager(db, isAdmin);
                ViewBag.HierarchyMenuItems = manager.GetEmployeeMenuItems();
                // All four values are worked out from the same current time, so the title, the
                // month string and the begin and end dates (dd.MM.yyyy) describe one production
                // month.
                ViewBag.ProductionDate = DateMdxHelper.GetProductionMonthYearString(DateTime.Now);
                ViewBag.ProductionDateTitle = DateMdxHelper.GetProductionMonthTitle(DateTime.Now);
                ViewBag.ProductionDateBegin = DateTimeExt.BeginProductionMonth(DateTime.Now).ToString("dd.MM.yyyy");
                ViewBag.ProductionDateEnd = DateTimeExt.EndProductionMonth(DateTime.Now).ToString("dd.MM.yyyy");

                // The enum values and the status names stored in the database are both handed to
                // the view, so it can map status codes to display text.
                ViewBag.ApproveStatuses = EnumExt.ToDictionary<ApprovalStatusEnum>();
                ViewBag.ApproveStatusNames = db.KpiApprovalStatuses.ToDictionary();
                
                // Reads ViewBag.HierarchyMenuItems, so it must run after the menu items are set
                // above. The tree is serialized twice: JsonConvert builds JSON text, and
                // JavaScriptSerializer then wraps that text as a quoted string literal, which
                // client script has to parse again.
                ViewBag.TreeViewData = new JavaScriptSerializer().Serialize(JsonConvert.SerializeObject(HierarchyMenuInfo.GetTreeViewData(ViewBag.HierarchyMenuItems), Formatting.None));

                return View();

            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При обращении к Index ошибка {0} ", ex));
                return View("Error");
            }
        }

        /// <summary>
        /// Builds the variant drop-down as a partial view. It holds the variants for the employee's
        /// position, the -1 "not selected" entry and, in some months, the variant actually stored
        /// for the employee.
        /// </summary>
        public ActionResult GetVariantsList(int employee_id, string date)
        {
            try
            {
                var month = date.ParseProductionMonth();

                // May be the record for this exact month, the employee's most recent record or -1,
                // as worked out in EmployeeCurrentVariantId.
                var currEmpVarId = EmployeeCurrentVariantId(employee_id, month);
                var currEmpVar = db.KpiVariants.FirstOrDefault(k => k.id == currEmpVarId);

                var notSelected = new List<KpiVariant> { new KpiVariant { id = -1, name = "Не выбран" } };
                var list = EmploeeKpiVariant(employee_id);
                list.AddRange(notSelected);

                // A stored variant that no longer belongs to the position's list is appended only
                // for months other than the current production month, so past selections still
                // appear. For example, if variant 12 came from an earlier position, a past month
                // shows 12, while the current month leaves it out and GetCurrentVariant reports
                // -1.
                if (list.FirstOrDefault(v => v.id == currEmpVarId) == null && !IsCurrentProductionMonth(month))
                {
                    list.Add(currEmpVar);
                }

                // Changes the names on the loaded objects themselves. A variant named "Base" with
                // description "north" is shown as "Base (north)", and one with a null description
                // keeps its plain name.
                list.ForEach(v => v.name = v.name + (v.description != null ? " (" + v.description + ")" : ""));

                var slVariants = new SelectList(list, "id", "name");
                return PartialView(slVariants);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При выполнении операции GetVariantsList для записи с id={1} ошибка {0} ", ex, employee_id));
                return View("Error");
            }
        }

        /// <summary>
        /// Gives the variants whose position_id equals the employee's position_id, i.e. the choices
        /// the position currently has.
        /// </summary>
        private List<KpiVariant> EmploeeKpiVariant(int employee_id)
        {
            var emploee = db.Employees.FirstOrDefault(el => el.id == employee_id);
            return db.KpiVariants.Where(el => el.position_id == emploee.position_id).ToList();
        }

        /// <summary>
        /// Keeps the same rule as GetVariantsList. In the current production month, a stored
        /// variant that is missing from the position's list is reported as -1, so the client
        /// selects "not selected". In any other month the stored id is returned unchanged.
        /// </summary>
        public ActionResult GetCurrentVariant(int employee_id, string date)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var variant = EmployeeCurrentVariantId(employee_id, month);
                if (EmploeeKpiVariant(employee_id).FirstOrDefault(v => v.id == variant) == null &&
                    IsCurrentProductionMonth(month))
                {
                    variant = -1;
                }

                return Json(new { currentVariant = variant }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("При выполнении операции GetCurrentVariant c employee_id ={0}, date = {1} Ошибка {2} ", employee_id, date, ex));
                return View("Error");
            }
        }

        /// <summary>
        /// Looks first for the record of exactly this month. If there is none, it takes the
        /// employee's record with the latest month of all, which may be later than the month asked
        /// for. For example, with records for January and March, a request for February returns
        /// March's variant. With no records at all it returns -1.
        /// </summary>
        private int EmployeeCurrentVariantId(int employee_id, DateTime month)
        {
            var variant = db.KpiEmployeeVariantsByMonth.FirstOrDefault(el => el.employee_id == employee_id && el.month == month);
            if (variant == null)
            {
                variant = db.KpiEmployeeVariantsByMonth.OrderByDescending(v => v.month).FirstOrDefault(el => el.employee_id == employee_id);
            }
            if (variant == null)
            {
                return -1;
            }
            return variant.variant_id;
        }

        /// <summary>
        /// Two dates count as the same production month when their ProductionMonthNumber values are
        /// equal.
        /// </summary>
        private bool IsCurrentProductionMonth(DateTime month)
        {
            return month.ProductionMonthNumber() == DateTime.Now.ProductionMonthNumber();
        }

        [WebMethod]
        public ActionResult GetSalesPlans(int employee_id, int variant_id, string date, bool dispAllparameters)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var manager = new KPIVariantsDBManager(db, employee_id, month);
                manager.CopyIfNotExists();

                var provider = new KpiDataProvider(db, employee_id, month);
                var result = provider.GetSalesPlansFromDb(variant_id, dispAllparameters);

                var approveStatus = CreateApprovePlanStatus(variant_id, employee_id, provider);
                return Json(new { tableData = result, approveStatus = approveStatus }, JsonRequestBehavior.AllowGet);
            }
            catch (EnableUserViewException enableUserException)
            {
                logger.Warn(String.Format("Ошибка при получении данных матрицы КПР"), enableUserException);
                return Json(new {success = false, message = enableUserException.Message }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception exception)
            {
                logger.WebError(String.Format("Ошибка при получении данных матрицы КПР"), exception);
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Sent to the client as JSON, so the lower-case property names are the keys the page
        /// script reads.
        /// </summary>
        internal class ApprovePlanStatus
        {
            public bool allowSendForApprove { get; set; }
            public bool allowApprove { get; set; }
            public bool allowEdit { get; set; }
            public int status { get; set; }
            public string comment { get; set; }
        }

        /// <summary>
        /// Works out what the current user may do with the selected employee's variant for the
        /// month. The default is status notSend, with edit rights taken from AllowEdit.
        /// </summary>
        private ApprovePlanStatus CreateApprovePlanStatus(int variantId, int employeeId, KpiDataProvider kpiDataProvider)
        {
            var variantByMonth = kpiDataProvider.GetEmployeeVariantByMonth(variantId);
            // If a positive variant id has no per-month record yet, one is written and read back.
            // So loading a real variant's plans also saves it as the employee's choice for that
            // month, while -1 never creates one.
            if (variantId > 0 && variantByMonth == null)
            {
                kpiDataProvider.SetEmployeeVariantByMonthToDb(variantId);
                variantByMonth = kpiDataProvider.GetEmployeeVariantByMonth(variantId);
            }
            var employee = GetCurrentEmployee();
            var selectedEmployee = db.Employees.ById(employeeId);
            var approveStatus = new ApprovePlanStatus
            {
                status = (int)ApprovalStatusEnum.notSend,
                allowEdit = AllowEdit(employee, selectedEmployee)
            };
            if (variantByMonth != null)
            {
                var dbApproveStatus = variantByMonth.GetApprovalStatus();
                // Approving is allowed only for the direct parent of the record's employee, and
                // only while the status is sent. Sending for approval is allowed only to the
                // record's own employee, and only when IsCanSubmitForApproveWithChilds agrees.
                if (employee != null)
                {
                    var allowApprove = variantByMonth.Employee.parent_id == employee.id &&
                                  dbApproveStatus == ApprovalStatusEnum.sent;
                    var sendForApprove = variantByMonth.employee_id == employee.id &&
                                            variantByMonth.IsCanSubmitForApproveWithChilds(db);

                    approveStatus.allowSendForApprove = sendForApprove;
                    approveStatus.allowApprove = allowApprove;
                }
                // Even with edit rights, editing stays open only while the status is notSend or
                // approveFail. For example, a manager looking at a subordinate's sent plan gets
                // allowApprove true but allowEdit false.
                approveStatus.allowEdit = approveStatus.allowEdit && (dbApproveStatus == ApprovalStatusEnum.notSend ||
                                          dbApproveStatus == ApprovalStatusEnum.approveFail);
                approveStatus.status = (int)dbApproveStatus;
                // Only the first of the comments is kept, taken from the filtered history (one
                // latest entry per employee).
                approveStatus.comment = GetComments(variantByMonth.id, db.Employees, false).FirstOrDefault();
            }

            return approveStatus;
        }

        /// <summary>
        /// Either of the two permissions allows editing any plan, whatever the hierarchy. Otherwise
        /// the user must be the selected employee or its direct parent. Because &amp;&amp; binds
        /// tighter than ||, the null test on parent_id belongs only to the parent comparison.
        /// </summary>
        private static bool AllowEdit(Employee employee, Employee selectedEmployee)
        {
            if (PermissionHelper.HasAccess("РедактированиеВсехПланов") || PermissionHelper.HasAccess("SalesPlansKpi", "UpdateSalesPlans"))
            {
                return true;
            }
            if (employee == null || selectedEmployee == null)
            {
                return false;
            }
            return employee.id == selectedEmployee.id || employee.id == selectedEmployee.parent_id && selectedEmployee.parent_id != null;
        }

        /// <summary>
        /// Returns every comment in the approval history of the per-month record, not only each
        /// employee's latest. Json is called here without AllowGet, so ASP.NET MVC refuses GET
        /// requests for this action.
        /// </summary>
        public ActionResult GetAllComments(int variantId, string date, int employeeId)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employeeId, month);
                var employeeVariantByMonthId = provider.GetEmployeeVariantByMonthId(variantId);
                var comment = GetComments(employeeVariantByMonthId, db.Employees, true);
                return Json(new { success = true, message = comment });
            }
            catch (Exception exception)
            {
                var text = "ошибка при получении всех комментариев";
                logger.Error(String.Format("Ошибка в SalesPlansKpiController - CreateApprovePlanStatus: " + text +
                                                      "\nВариант: {0}, месяц: {1}, id: {2}", variantId, date, employeeId), exception);
                return Json(new {success = false, message = text});
            }
        }

        /// <summary>
        /// Filters the approval history by the per-month record id. When isAll is false, the
        /// history is cut down with LastOfGroup, keyed by employee_id and ordered by hst_datetime.
        /// ToArray runs the query before ToString is called on each item, so the formatting happens
        /// in memory.
        /// </summary>
        private IEnumerable<string> GetComments(int variantByMonthId, IQueryable<Employee> employees, bool isAll)
        {
            var approveHistory = db.ApproveHistories
                .Where(el => el.employeeVariantsByMonth_id == variantByMonthId);
            if (!isAll)
            {
                approveHistory = approveHistory.LastOfGroup(el => el.employee_id,
                    kpiApproveHistory => kpiApproveHistory.hst_datetime);
            }
            return approveHistory.ToCommentsData(employees).ToArray().Select(comment => comment.ToString());
        }

        /// <summary>
        /// Saves the chosen variant for the employee and month. It accepts only POST and reports
        /// success or failure as JSON.
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult SetEmployeeVariantByMonth(int employee_id, int variant_id, string date)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employee_id, month);
                provider.SetEmployeeVariantByMonthToDb(variant_id);

                return Json(new { success = true }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("Ошибка при записи значения варианта для сотрудника (employee_id = {0}, variant_id = {1}, date = {2})", employee_id,
                    variant_id, date), ex);
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// Returns the provider's plan details for a single indicator of the employee in the given
        /// month.
        /// </summary>
        [WebMethod]
        public ActionResult GetSalesPlansByIndicator(int indicator_id, int employee_id, int variant_id, string date)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employee_id, month);
                var result = provider.GetSalesPlansInfosByEmployee(indicator_id);

                return Json(result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("Ошибка при получении данных матрицы КПР"), ex);
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// The employee id and month are given both to the provider's constructor and to the update
        /// call itself. Success or failure comes back as JSON.
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult UpdateSalesPlans(int employee_id, int indicator_id, decimal plan, string date)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employee_id, month);
                provider.UpdateSalesPlansInDb(employee_id, indicator_id, plan, month);

                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("Ошибка при обновлении планов"), ex);
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// The acting employee comes from the logged-in user, not from the request, so users can
        /// send only their own variant. The status passed along is sent.
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult SendVariantToApprove(int variant_id, string comment, string date)
        {
            try
            {
                var employeeId = GetCurrentEmployee().id;
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employeeId, month);
                return SendForApproveVariant(variant_id, date, employeeId,
                    variantByMonth =>
                    {
                        provider.SendToApproveVariant(GetCurrentEmployee(), variantByMonth, comment,
                            ApprovalStatusEnum.sent, false);
                    });
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("При выполнении операции SendVariantToApprove c variant_id ={0}, date = {1} Ошибка {2} ", variant_id, date, ex));
                return View("Error");
            }
        }

        /// <summary>
        /// Here employee_id is the subordinate whose variant is being decided, while the approver
        /// is the current user. The approved flag carries the decision to the provider.
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult ApproveVariant(int variant_id, string comment, string date, bool approved, int employee_id)
        {
            try
            {
                var month = date.ParseProductionMonth();

                var provider = new KpiDataProvider(db, employee_id, month);
                return SendForApproveVariant(variant_id, date, employee_id,
                    variantByMonth =>
                    {
                        provider.ApproveVariant(GetCurrentEmployee(), variantByMonth, comment,
                            approved);
                    });
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("При выполнении операции ApproveVariant c variant_id ={0}, employee_id = {1}, date = {2} Ошибка {3}",
                    variant_id, employee_id, date, ex));
                return View("Error");
            }
        }

        /// <summary>
        /// Receives the per-month variant record loaded by SendForApproveVariant, so each caller
        /// supplies only the provider call to run on it.
        /// </summary>
        delegate void RequestToKpiDataProvider(KpiEmployeeVariantsByMonth variantByMonth);
        /// <summary>
        /// Loads the per-month record with a provider of its own, then runs the action, which uses
        /// the caller's provider. Its own try/catch turns failures into success = false, so a
        /// caller's catch only sees exceptions thrown before this call, such as date parsing or
        /// GetCurrentEmployee.
        /// </summary>
        private ActionResult SendForApproveVariant(int variantId, string date, int employee_id, RequestToKpiDataProvider action)
        {
            try
            {
                var month = date.ParseProductionMonth();
                var provider = new KpiDataProvider(db, employee_id, month);
                var variantByMonth = provider.GetEmployeeVariantByMonth(variantId);

                action(variantByMonth);

                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("Ошибка при попытке согласования"), ex);
                return Json(new { success = false });
            }
        }
    }
}
