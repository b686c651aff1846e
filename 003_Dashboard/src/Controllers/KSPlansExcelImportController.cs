/*
 * Imports monthly plan figures from uploaded Excel files into the KSPlans data. ImportExcel loads
 * all goods and the user's regions once. For each posted file, WorkWithExcel saves the file under
 * ~/Temp/Excel and returns a DataTable only if its columns pass schema validation. Each row is
 * filled into a ValueToRow by three parse helpers, each guarded separately so that one bad group
 * of cells only adds a message. The row is then skipped, counted as a problem, or matched to a
 * good and a region by name and written through AddKsPlan. The JSON reply carries the row messages
 * and counts of inserts, updates, problems and rows considered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Imports.Excel;
using Kendo.Mvc.UI;
using Dashboard.Controllers.Reports;
using System.IO;
using System.Web.UI;
using Validate;
using System.Data;
using Dashboard.DB.Models;
using Dashboard.Helpers;
using System.Data.Entity;
using Dashboard.OLAP.DAL;


namespace Dashboard.Controllers
{
    public class KSPlansExcelImportController : BaseController
    {
        /// <summary>
        /// Импорт данных из Excel файла
        /// </summary>
        /// <returns></returns>
        [HttpPost, System.Web.Services.WebMethod]
        public JsonResult ImportExcel()
        {
            // Goods and regions are read once per request and matched in memory for every row.
            // Regions are limited to what GetUserRegions returns, so a region outside that set is
            // reported as not found.
            Good[] allGoods = db.Goods.ToArray();

            var regionMngr = new RegionMngr(db);
            Region[] allRegions = regionMngr.GetUserRegions().ToArray();

            var entityContext = db.KSPlans;

            List<string> messages = new List<string>();
            string userName = GetCurrentUserName();
            // Request.Files enumerates form keys, and each key fetches its posted file. The first
            // file whose table validates returns the response, so later files in the same request
            // are not read. A file that fails validation only adds a column-mismatch message.
            foreach (string file in Request.Files)
            {                   
                HttpPostedFileBase hpf = Request.Files[file] as HttpPostedFileBase;
                DataTable dataTable = WorkWithExcel(hpf, userName);
                if (dataTable != null)
                {
                    int messageInsert = 0;
                    int messageUpdate = 0;
                    int messageProblems = 0;
                    int rowCounter = 0;
                    // messageCounterAll starts at the row count and is decremented for each
                    // skipped empty row, so it ends as the number of rows actually considered.
                    int messageCounterAll = dataTable.Rows.Count;
                    foreach (DataRow row in dataTable.Rows)
                    {
                        rowCounter++;
                        try
                        {
                            ValueToRow valueToRow;
                            try
                            {
                                // Each parse helper fills this holder in place, so fields set
                                // before a helper throws keep their values. Fields never set stay
                                // null, MinValue or zero.
                                valueToRow = new ValueToRow();
                                try
                                {
                                    valueToRow = ParseGoodAndRegion(row, valueToRow);
                                }
                                catch
                                {
                                    messages.Add(string.Format("Не удалось получить товар или регион в {0} строке", rowCounter));
                                }
                                try
                                {
                                    valueToRow = ParseDateTime(row, valueToRow);
                                }
                                catch
                                {
                                    messages.Add(string.Format("Не удалось получить значение даты в {0} строке", rowCounter));
                                }
                                try
                                {
                                    valueToRow = ParseIndicators(row, valueToRow);
                                }
                                catch
                                {
                                    messages.Add(string.Format("Не удалось получить показатели в {0} строке", rowCounter));
                                }

                                // && binds tighter than ||, so a row is skipped when good, region
                                // and month are all missing, or when all three amounts are zero.
                                // Example: a row with a good, a region and a month but 0 profit, 0
                                // weight and 0 gross profit is dropped without a problem count.
                                if (string.IsNullOrEmpty(valueToRow.goodName) && string.IsNullOrEmpty(valueToRow.regionName) && valueToRow.dateMonth == DateTime.MinValue ||
                                    valueToRow.profit == 0 && valueToRow.weight == 0 && valueToRow.grossProfit == 0)
                                {
                                    messageCounterAll--;
                                    continue;
                                }
                                // A row with amounts but no month is a problem row; its date
                                // message is already added.
                                if (valueToRow.dateMonth == DateTime.MinValue)
                                {
                                    messageProblems++;
                                    continue;
                                }
                            }
                            catch
                            {
                                messages.Add(string.Format("Не удалось получить значения в {0} строке", rowCounter));
                                messageProblems++;
                                continue;
                            }
                            // Names are compared trimmed and lower-cased; an empty good or region
                            // cell matches nothing, and the row is reported below.
                            Good good = allGoods.FirstOrDefault(el => el.name.ToLower().Trim() == valueToRow.goodName?.ToLower().Trim());
                            Region region = allRegions.FirstOrDefault(el => el.name.ToLower().Trim() == valueToRow.regionName?.ToLower().Trim());
                            if (good == null || region == null)
                            {
                                messages.Add(string.Format("Не найден товар или регион в {0} строке", rowCounter));
                                messageProblems++;
                                continue;
                            }

                            // AddKsPlan writes all three indicators and reports whether the
                            // good-region-month combination was new, which decides between the
                            // insert and update counters.
                            if (AddKsPlan(good.id_good, region.id, valueToRow, userName, entityContext))
                                messageInsert++;
                            else
                                messageUpdate++;
                        }
                        catch (Exception ex)
                        {
                            // Any exception during lookup or writing ends the whole import at
                            // once. Remaining rows are not processed, and the reply is a failure
                            // carrying the messages gathered so far, while the exception goes only
                            // to the log.
                            messages.Add(string.Format("Не удалось проимпортировать {0} строку", rowCounter));
                            logger.Error(string.Format("Не удалось проимпортировать файл {0}", hpf.FileName) + ex);
                            return Json(new { Success = false, Messages = messages }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    // MessageInfo order is inserted, updated, problem rows, considered rows.
                    // Example: 10 rows with 2 empty, 1 unknown region and 7 new plans give [7, 0,
                    // 1, 8].
                    return Json(new { Success = true, Messages = messages, MessageInfo = new[] { messageInsert, messageUpdate, messageProblems, messageCounterAll } }, JsonRequestBehavior.AllowGet);
                }
                else
                    messages.Add("Сверьте столбцы с образцом");
            }
            // This is reached when no file was posted or none passed validation; each rejected
            // file has added one column-mismatch message.
            return Json(new { Success = false, Messages = messages }, JsonRequestBehavior.AllowGet);
            
        }

        /// <summary>
        /// Метод для добавления строки в БД
        /// </summary>
        /// <param name="goodId"></param>
        /// <param name="regionId"></param>
        /// <param name="valueToRow">класс со значениями из строки</param>
        /// <param name="userName"></param>
        /// <param name="ksPlans"></param>
        /// <returns>Выполнена ли вставка?</returns>
        private bool AddKsPlan(int goodId, int regionId, ValueToRow valueToRow, string userName, DbSet<KSPlan> ksPlans)
        {
            var kpiDataProvider = new KpiDataProvider(db, -1, valueToRow.dateMonth);

            // Existence is checked before the three updates run, so the flag reflects whether a
            // plan for this good, region and month existed before this row.
            bool isInsert = ksPlans.Where(el => el.good_id == goodId && el.region_id == regionId && el.month == valueToRow.dateMonth).Count() == 0;
            // Each indicator is written by a separate call keyed by its ByPeriodIndicators value;
            // the sales amount is stored under sumPrice.
            kpiDataProvider.UpdateKSPlansInDb(regionId, goodId, (int)ByPeriodIndicators.sumPrice, valueToRow.profit, valueToRow.dateMonth, userName);
            kpiDataProvider.UpdateKSPlansInDb(regionId, goodId, (int)ByPeriodIndicators.weight, valueToRow.weight, valueToRow.dateMonth, userName);
            kpiDataProvider.UpdateKSPlansInDb(regionId, goodId, (int)ByPeriodIndicators.grossProfit, valueToRow.grossProfit, valueToRow.dateMonth, userName);

            return isInsert;
        }

        private static string[] WaitedColumns()
        {
            return new[] { "[Номенклатура]", "[Регион]", "[Месяц]", "[Вес, кг]", "[Сумма продаж, руб]" };
        }

        /// <summary>
        /// обработка Excel файла 
        /// </summary>
        /// <param name="file"></param>
        /// <param name="userName"></param>
        /// <returns>таблица, если колонки в Excel файле корректные, иначе null</returns>
        private DataTable WorkWithExcel(HttpPostedFileBase file, string userName)
        {
            string path = Server.MapPath(@"~/Temp/Excel/");
            // The stored name combines the current date, the user name and a new GUID, so two
            // uploads by the same user on the same day do not overwrite each other. The name ends
            // in .xlsx whatever the uploaded extension.
            string fileName = DateTime.Now.ToString("dd'_'MM'_'yyyy") + "_" + userName + "_ksplan_" + Guid.NewGuid() + ".xlsx";

            string fileExtension = Path.GetExtension(file.FileName);
            // The extension test is exact and case-sensitive, so anything but lower-case .xls or
            // .xlsx yields null, which the caller reports the same way as wrong columns.
            if (fileExtension == ".xls" || fileExtension == ".xlsx")
            {
                path = path + fileName;
                file.SaveAs(path);
                var schemaValidator = new SchemaTableValidator(WaitedColumns(), new Logging.Log());
                var dataTable = ExcelMngr.Import(path);
                if (schemaValidator.Validate(dataTable))
                    return dataTable;
            }
            return null;
        }

        private ValueToRow ParseGoodAndRegion(DataRow row, ValueToRow valueToRow)
        {
            // Field<string> returns null for an empty cell, so a missing name stays null rather
            // than throwing.
            valueToRow.goodName = row.Field<string>("Номенклатура");
            valueToRow.regionName = row.Field<string>("Регион");
            return valueToRow;
        }

        private ValueToRow ParseIndicators(DataRow row, ValueToRow valueToRow)
        {
            // Cells are read as double and cast to decimal. A blank cell throws, which ImportExcel
            // reports as an indicator failure, and amounts after the failing one stay zero.
            valueToRow.profit = (decimal)row.Field<double>("Сумма продаж, руб");
            valueToRow.weight = (decimal)row.Field<double>("Вес, кг");
            valueToRow.grossProfit = (decimal)row.Field<double>("Валовая прибыль, руб");
            return valueToRow;
        }

        private ValueToRow ParseDateTime(DataRow row, ValueToRow valueToRow)
        {
            // Month must be a real date cell; otherwise dateMonth stays MinValue and the row is a
            // problem row.
            valueToRow.dateMonth = row.Field<DateTime>("Месяц");
            return valueToRow;
        }

        /// <summary>
        /// A per-row holder shared by the parse helpers and AddKsPlan. Its defaults (null names,
        /// DateTime.MinValue, zero amounts) are the markers ImportExcel tests to tell unparsed
        /// values.
        /// </summary>
        private class ValueToRow
        {
            public decimal profit { get; set; }
            public decimal weight { get; set; }
            public decimal grossProfit { get; set; }
            public DateTime dateMonth { get; set; }
            public string goodName { get; set; }
            public string regionName { get; set; }            
        }
    }
}
