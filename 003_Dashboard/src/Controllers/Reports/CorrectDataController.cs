/*
 * Shows detected incorrect-data records in a Kendo grid. Index sets both period dates to now, and
 * the grid then calls AllCorrectData, which selects the records in the chosen period and returns
 * one page of grid rows as JSON.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Newtonsoft.Json;
using SystemExt;

namespace Dashboard.Controllers.Reports
{
    public class CorrectDataController : BaseController
    {
        // GET: CorrectData
        public ActionResult Index()
        {
            try
            {
                InitializeViewData();

                return View();
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе полного списка некорректных данных произошла ошибка {ex}");
                return View("Error");
            }
        }

        public ActionResult AllCorrectData(int page, DateTime startPeriodDate, DateTime endPeriodDate, [Kendo.Mvc.UI.DataSourceRequest] DataSourceRequest request)
        {
            try
            {
                // The end date passes through EndDay before ByPeriod filters. Each record is
                // projected to a CorrectDataGrid row, taking type name, system and destination
                // from its Type, before ToDataSourceResult applies the grid's paging, sorting and
                // filtering.
                var result = (from cd in db.CorrectDatas.ByPeriod(startPeriodDate, endPeriodDate.EndDay())
                              select new CorrectDataGrid
                              {
                                  id = cd.id,
                                  DetectedDate = cd.DetectionDate,
                                  TypeName = cd.Type.Name,
                                  System = cd.Type.System,
                                  Destination = cd.Type.Destination,
                                  Description = cd.Comment
                              }).ToDataSourceResult(request);

                // Json here does not allow GET, so the grid has to call this action with POST.
                return Json(result);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе полного списка некорректных данных произошла ошибка {ex}");
                return View("Error");
            }
        }

        private void InitializeViewData()
        {
            ViewBag.startPeriodDate = DateTime.Now;
            ViewBag.endPeriodDate = DateTime.Now;
        }
    }
}
