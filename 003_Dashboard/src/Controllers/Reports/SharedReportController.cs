/*
 * Serves shared data for report pages. GetNomenclature and GetContacts each run a stored procedure
 * that takes no parameters and write its result straight to the HTTP response. On an exception
 * they log it and set a bad-request status. GetPeriods turns a period type and two dates into the
 * period's bounds and returns them as a JSON string, or `{"success":false}` on failure.
 */
using System;
using MySqlConnector;
using System.Web.Services;
using Core.Web;
using Core.Web.Helpers;
using Dashboard.Helpers;
using Dashboard.OLAP.Mdx;
using Dashboard.OLAP.Mdx.Dates;
using Newtonsoft.Json;
using PeriodType = OLAP.Mdx.Common.PeriodType;


namespace Dashboard.Controllers.Reports
{
    /// <summary>
    /// Общие методы для отчетов
    /// </summary>
    public class SharedReportController : BaseController
    {
        #region Public methods

        /// <summary>
        /// Получить номенклатуру
        /// </summary>
        [WebMethod]
        public void GetNomenclature()
        {
            try
            {
                // The procedure output goes directly into the response, so the method itself
                // returns nothing.
                StoredToResponseMngr.StoredToJsResponse("[rpt_GetNomenclature]", new MySqlParameter[0]);
            }
            catch (Exception e)
            {
                logger.WebError(string.Format("При получении номенклатуры для показателей продаж произошла ошибка: {0}", e));
                // Because the method has no return value, the status code is the client's only
                // sign of failure.
                HttpHelper.SetBadRequestSatus();
            }
        }

        /// <summary>
        /// Получить контакты
        /// </summary>
        [WebMethod]
        public void GetContacts()
        {
            try
            {
                StoredToResponseMngr.StoredToJsResponse("[rpt_GetContacts]", new MySqlParameter[0]);
            }
            catch (Exception e)
            {
                logger.WebError(string.Format("При получении контактов для показателей продаж произошла ошибка: {0}", e));
                HttpHelper.SetBadRequestSatus();
            }
        }

        /// <summary>
        /// Вычислить границы периода
        /// </summary>
        [WebMethod]
        public string GetPeriods(PeriodType periodType, DateTime beginDate, DateTime endDate)
        {
            object result;
            try
            {
                // PeriodsManager decides how the period type adjusts the two raw dates into the
                // returned range.
                DateRange range = PeriodsManager.InitDateRangeByPeriod(periodType, beginDate, endDate);
                // ToShortDateString uses the current culture's short date pattern, so the string
                // format depends on server culture.
                result = new { beginDate = range.BeginDate.ToShortDateString(), endDate = range.EndDate.ToShortDateString() };
            }
            catch (Exception e)
            {
                logger.WebError(string.Format("При вычислении периодов произошла ошибка произошла ошибка: {0}", e));
                // A failed call still returns valid JSON, but with a success flag instead of the
                // two dates.
                result = new { success = false };
            }
            return JsonConvert.SerializeObject(result);
        }

        #endregion
    }
}
