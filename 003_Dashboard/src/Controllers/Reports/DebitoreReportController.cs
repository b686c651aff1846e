/*
 * Serves the debtor report. Index and TempReport render views after putting the delay colour
 * configuration and the report-date user setting into ViewBag. GetReportTable and GetDeliveries
 * return JSON rows from the stored procedures dsh_ContactsDebitReports and
 * dsh_DeliveryDebitReports; the table rows also pass through grid sorting and filtering. The
 * settings overrides at the end supply today's date as the default report date and file the
 * settings under the Debitore group. Failures are logged and answered with the Error view or with
 * { success = false }.
 */
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers;
using Exports.Excel;
using Linq.Kendo.Filters;
using LinqExtIn;
using Microsoft.AspNet.Identity;
using Microsoft.Owin;
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Linq;
using System.Web.Mvc;
using System.Data.Entity;
using UserSettings.Interfaces;
using Core.Web;
using SystemExt;
using System.Web.Services;
using Dashboard.Constants;

namespace Dashboard.Controllers.Reports 
{
    public class DebitoreReportController : BaseReportController
    {


        public ActionResult Index(string date)
        {
            try
            {
                //Передадим в js конфигурацию
                ViewBag.grenceColor = GrenceColor.GrenceColors;

                InitUserSettingsViewBagByDebitoreReport(date);

                //Передадим в js дату, вычисленную на сервере для компенсации разницы во временных поясах.
                ViewBag.reportDate = DateTime.Now.ToString("dd.MM.yyyy");
                return View();
            }
            catch (Exception ex)
            {
                logger.Error("Ошибка при  обращении к методу Index " + ex);
                return View("Error");
            }
        }

        public ActionResult TempReport(string date)
        {
            try
            {
                //Передадим в js конфигурацию
                ViewBag.grenceColor = GrenceColor.GrenceColors;

                InitUserSettingsViewBagByDebitoreReport(date);

                return View();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При обращении к методу TempReport с date = {0} произошла ошибка {1}",date, ex));
                return View("Error");
            }
        }

        /// <summary>
        /// ReportByDate is added first and then replaced by the parsed date when one is given, for
        /// example a JS date string that becomes today's short date in the server culture. The
        /// builder is saved to ViewBag last, so the override is included; calling Override before
        /// Add would have no entry to replace.
        /// </summary>
        private void InitUserSettingsViewBagByDebitoreReport(string date)
        {
            UserSettingsJsonBuilder.Add(UserSettingsEnum.ReportByDate);
            if (!string.IsNullOrEmpty(date))
            {
                var dt = date.ParseJS();
                UserSettingsJsonBuilder.Override(UserSettingsEnum.ReportByDate, dt.ToShortDateString());

            }

            SaveUserSettingsBuilderToViewBag();
        }

        [HttpPost]
        [WebMethod]
        public ActionResult GetDeliveries(int contactID, DateTime byDate, string User, DelayCategory[] delayTypes = null)
        {
            try
            {
                // Each DelayCategory is turned into its integer value and joined, so two
                // categories with values 1 and 3 become "1,3". When delayTypes is null, Cast
                // throws, and the catch leads to the { success = false } reply.
                var categories = string.Join(",", delayTypes.Cast<int>());


                // SqlQuery is deferred, so the stored procedure runs only when ToArray enumerates
                // the query, and that happens inside the try.
                var query = from DeliveryWithContact i in DeliveryWithContacts(db, byDate, contactID, categories)
                            select i;


                DeliveryWithContact[] deliveries = query.ToArray();

                logger.Info("delayTypes=" + delayTypes);
                return Json(deliveries, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Core.Web.NLogExt.WebError(logger, string.Format("При запросе поиска {0} произошла ошибка", ex));
            }
            return Json(new { success = false }, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [WebMethod]
        public ActionResult GetReportTable(string delayTypes, string User, List<GridSort> sort = null, GridFilterContainer filter = null)
        {
            try
            {
                // Each comma-separated piece is parsed to an int and then joined again, so " 1, 3"
                // becomes "1,3" and only numbers reach the procedure parameter. A non-numeric
                // piece or a null string throws, and the method then returns { success = false }.
                string categories = string.Join(",", delayTypes.Split(',').Select(int.Parse));
                // The table is always computed for the server's current time, not for a date sent
                // by the client.
                var now = DateTime.Now;

                var contactRowsDB = db.Database.SqlQuery<ContactGridRow>("CALL dsh_ContactsDebitReports(@byDate, @categories)",
                        new object[] { DataContextExt.GetSqlDateParametr("@byDate", now), new MySqlParameter("@categories", categories) })
                        .AsQueryable();
                // AsQueryable over the raw query result, so the sort and filter run in memory on
                // the rows the procedure returns.
                contactRowsDB = ApplySortAndFilter(sort, filter, contactRowsDB);

                // The query is enumerated when MVC serializes this JsonResult, after this method
                // has returned.
                return Json(contactRowsDB, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Core.Web.NLogExt.WebError(logger, "При запросе поиска произошла ошибка", ex);
            }
            return Json(new { success = false }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Converts the grid's filter into the form GridOperationMngr expects, applies it, and then
        /// sorts the filtered rows. When sort is null, a null sort expression is passed on.
        /// </summary>
        public IQueryable<ContactGridRow> ApplySortAndFilter(List<GridSort> sort, GridFilterContainer filter, IQueryable<ContactGridRow> contactRowsDB)
        {
            var convert = new DebitoreConvertFilter();

            var filterGrid = convert.ToFilterGrid(filter);

            logger.Info("filterGrid=" + filterGrid);

            var filterRowsDB = GridOperationMngr.ApplyFilters(contactRowsDB, filterGrid);

            string sortStr = null;
            if (sort != null)
                sortStr = convert.ToSortExpression(sort);

            logger.Info("sortStr=" + sortStr);

            return GridOperationMngr.ApplySorts(filterRowsDB, sortStr);
        }

        /// <summary>
        /// Static, so it needs the context passed in rather than the controller's db. categories
        /// goes to the procedure in the comma-separated form built by the caller.
        /// </summary>
        public static IQueryable<DeliveryWithContact> DeliveryWithContacts(DashboardDB dc, DateTime byDate, int contactID, string categories)
        {

            return from i in dc.Database.SqlQuery<DeliveryWithContact>("CALL dsh_DeliveryDebitReports(@byDate, @categories, @contact_id)",
                     DataContextExt.GetSqlDateParametr("@byDate", byDate),
                     new MySqlParameter("@categories", categories),
                     new MySqlParameter("@contact_id", contactID)).AsQueryable()
                        select i;
        }

        #region Настройки



        /// <summary>
        /// Supplies default setting values. DateTime.Today is read on each call, so the default
        /// report date is the day of the request, as a short date string.
        /// </summary>
        protected override UserSettings.Interfaces.IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
        {
            return new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>
            {
                {UserSettingsEnum.ReportByDate , DateTime.Today.ToShortDateString() },
            });
        }

        /// <summary>
        /// Stores and reads this report's user settings under the Debitore group.
        /// </summary>
        protected override UserSettingGroup UserSettingGroup
        {
            get { return UserSettingGroup.Debitore; }
        }
        #endregion

    }
}
