/*
 * Answers two posted date requests with JSON built from SystemExt date extensions.
 * GetNeighborProductionMonth parses the incoming string into a production-month date and moves one
 * production month forward or back, depending on the flag. It returns that month's number, year
 * and title, plus its begin and end dates. GetBeginProductionMonth returns the production-month
 * start for a date. Each action catches any exception and passes it, with a message naming the
 * date, to ReturnErrorJson inherited from BaseController.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using OLAP.Mdx.Common;
using System.Web.Services;
using SystemExt;

namespace Dashboard.Controllers
{
    public class DateController : BaseController
    {

        /// <summary>
        /// Получить следующий или предыдущий производственный месяц
        /// </summary>
        /// <param name="date">дата выбранного месяца</param>
        /// <param name="isNextMonth">true - следующий, false - предыдущий</param>
        /// <returns>номер месяца, год, месяц, начало, конец</returns>
        [WebMethod, HttpPost]
        public JsonResult GetNeighborProductionMonth(string date, bool isNextMonth)
        {
            try
            {
                DateTime dateMonth = date.ParseProductionMonth();
                var neighborMonth = isNextMonth ? dateMonth.NextProductionMonth() : dateMonth.PrevProductionMonth();
                var month = neighborMonth.ProductionMonthNumber();
                var year = neighborMonth.ProductionYear();
                var title = neighborMonth.GetProductionMonthTitle();
                // The begin date is the neighbouring month value itself, not a separately computed
                // start, and is formatted day-first as dd.MM.yyyy like the end date below.
                var beginDateBegin = neighborMonth.ToString("dd.MM.yyyy");
                var endday = neighborMonth.EndProductionMonth();
                var endDateEnd = endday.ToString("dd.MM.yyyy");
                return this.Json(new {month, year, title, beginDateBegin, endDateEnd });

            }
            catch (Exception ex)
            {
                var message = string.Format("При запросе следующего производственного месяца для даты '{0}' произошла ошибка", date);
                return ReturnErrorJson(ex, message);
            }
        }


        [WebMethod, HttpPost]
        public JsonResult GetBeginProductionMonth(string date)
        {
            try
            {
                // This action parses with ParseJS rather than ParseProductionMonth and answers in
                // ISO order, yyyy-MM-dd, so its date format differs from the one
                // GetNeighborProductionMonth returns.
                var startProductionMonth = date.ParseJS().BeginProductionMonth();
                return this.Json(new { dateFrom = startProductionMonth.ToString("yyyy-MM-dd")});
            }
            catch (Exception ex)
            {
                var message = string.Format("При запросе производственного месяца для даты '{0}' произошла ошибка", date);
                return ReturnErrorJson(ex, message);
            }
        }
    }
}
