/*
 * Lists the current user's saved Excel exports in a Kendo grid and turns each stored JSON filter
 * set into readable text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Dashboard.DB;
using Dashboard.Helpers;
using Dashboard.DB.Models;
using Dashboard.DB.Models.Reports;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Newtonsoft.Json;

namespace Dashboard.Controllers.Reports
{
    public class ExcelDocumentsController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult AllExcelDocuments(int page, [DataSourceRequest] DataSourceRequest request)
        {
            try
            {
                string userName = GetCurrentUserName();
                // ToArray loads all of this user's history rows first. GetFilters, which itself
                // queries db, then runs in memory, and the grid's paging and sorting apply to that
                // list.
                var result = db.ExcelSaveHistories.Where(e => e.user_Name == userName)
                    .ToArray()
                    .Select(e => new ExcelSaveHistoryGrid
            {
                id = e.id,
                user_Name = e.user_Name,
                ReportName = e.ReportName,
                fileName = e.fileName,
                hst_datetime = e.hst_datetime,
                filters = GetFilters(e.filters)
            }).ToDataSourceResult(request);

                return Json(result);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе списка Excel-документов из ExcelDocuments/AllExcelDocuments произошла ошибка {ex}");
                return View("Error");
            }
        }

        private string GetFilters(string jsonFilters)
        {
            string result = "";
            // A null filter string yields an empty description.
            if(jsonFilters != null)
            {
                var dict = FiltersGetter.GetFilters(db, JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<Filter>>>(jsonFilters));
                Dictionary<string, string> filtersDescription=Dashboard.Helpers.ExcelExportHelper.GetGroups(db, dict.Keys.ToArray());
                foreach(var key in dict.Keys)
                {
                    // Each group adds "description: value1,value2; ", in dictionary order. A key
                    // missing from GetGroups' result throws, and the action then answers with the
                    // Error view.
                    result += filtersDescription[key] + ": ";
                    result += String.Join(",", dict[key]) + "; ";
                }
            }

            return result;
        }
    }
}
