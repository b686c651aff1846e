/*
 * Serves the list, details, create, edit and delete pages for IndicatorsByPeriodRpt records
 * through the db context and logger inherited from BaseController. The grid's rows come as Kendo
 * JSON from AllIndicatorsByPeriodRpts, while the other actions render views. Edit and delete each
 * take two steps: a GET action loads the record by id and shows a page, then the matching POST
 * action, guarded by an anti-forgery token, looks the record up again and saves. Every action
 * catches and logs its own exceptions; all but the delete POST then show the shared Error view,
 * and the delete POST answers with a JSON success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Dashboard.DB.Models;
using Dashboard.Controllers.Reports;

namespace Dashboard.Controllers
{
    public class IndicatorsByPeriodRptsController : BaseController
    {
        public ActionResult Index()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                logger.Error($"При обращении к Index произошла ошибка {ex}");
                return View("Error");
            }
        }

        /// <summary>
        /// Projects each record onto the five grid columns and loads the whole table with ToArray.
        /// ToDataSourceResult then applies, in memory, whatever paging, sorting, filtering or
        /// grouping the Kendo request carries. On failure the Error view is returned instead of
        /// JSON.
        /// </summary>
        public ActionResult AllIndicatorsByPeriodRpts(int page, [DataSourceRequest]DataSourceRequest request, string sort = null)
        {
            try
            {
                var result = db.IndicatorsByPeriodRpt
                        .Select(s => new
                        {
                            name = s.name,
                            aggregateType = s.aggregateType,
                            measureName = s.measureName,
                            bkgName = s.bkgName,
                            id = s.id
                        })
                        .ToArray()
                        .ToDataSourceResult(request);

                // Json without JsonRequestBehavior.AllowGet refuses GET requests, so the grid has
                // to fetch this action with POST.
                return Json(result);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе полного списка записей для таблицы IndicatorsByPeriodRpt произошла ошибка {ex}");
                return View("Error");
            }
        }

        /// <summary>
        /// A null id and an id with no matching record both end in the Error view after a log
        /// entry; only a found record reaches the Details view.
        /// </summary>
        public ActionResult Details(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"IndicatorsByPeriodRpt"} - 'Details' передан параметр id = null");
                    return View("Error");
                }
                IndicatorsByPeriodRpt indicatorsByPeriodRpt = db.IndicatorsByPeriodRpt
                        .FirstOrDefault(el => el.id == id);
                if (indicatorsByPeriodRpt == null)
                {
                    logger.Error($"Не удалось найти запись {"IndicatorsByPeriodRpt"} с id = {id}");
                    return View("Error");
                }
                return View(indicatorsByPeriodRpt);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе записи с id= {id} ошибка {ex} ");
                return View("Error");
            }
        }

        public ActionResult Create()
        {
            try
            {
                InitLists();
                return View();
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции CreateОшибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// Only the five listed properties are bound from the form. If validation fails, the form
        /// is shown again with the posted values and the ModelState errors. A failed save is logged
        /// by the inner catch and shows the Error view, and success redirects to the grid page.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "id,name,aggregateType,measureName,bkgName")]
               IndicatorsByPeriodRpt indicatorsByPeriodRpt)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        db.IndicatorsByPeriodRpt.Add(indicatorsByPeriodRpt);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Не удалось выполнить операцию {"IndicatorsByPeriodRpt"} - 'Create'. Ошибка: {ex}");
                        return View("Error");
                    }
                }
                InitLists(indicatorsByPeriodRpt);
                return View(indicatorsByPeriodRpt);
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции Create ошибка {ex}");
                return View("Error");
            }
        }

        /// <summary>
        /// Loads the record for the edit form; as in Details, a null or unknown id goes to the
        /// Error view.
        /// </summary>
        public ActionResult Edit(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"IndicatorsByPeriodRpt"} - 'Edit' передан параметр id = null");
                    return View("Error");
                }
                IndicatorsByPeriodRpt indicatorsByPeriodRpt = db.IndicatorsByPeriodRpt
                        .FirstOrDefault(el => el.id == id);
                if (indicatorsByPeriodRpt == null)
                {
                    logger.Error($"Не удалось найти запись {"IndicatorsByPeriodRpt"} с id = {id}");
                    return View("Error");
                }
                InitLists(indicatorsByPeriodRpt);
                return View(indicatorsByPeriodRpt);
            }
            catch (Exception ex)
            {
                logger.Error($"При редактировани записи с id = {id} ошибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// The posted object is never attached to the context. The tracked row is fetched by the
        /// posted id, and only name, aggregateType, measureName and bkgName are copied onto it, so
        /// SaveChanges writes those changes through change tracking.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,name,aggregateType,measureName,bkgName")]
            IndicatorsByPeriodRpt indicatorsByPeriodRpt)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        var editingIndicatorsByPeriodRpt = db.IndicatorsByPeriodRpt
                                .FirstOrDefault(el => el.id == indicatorsByPeriodRpt.id);
                        // A posted id with no stored record is logged and ends in the Error view
                        // without saving anything.
                        if (editingIndicatorsByPeriodRpt == null)
                        {
                            logger.Error($"Не удалось найти запись {"IndicatorsByPeriodRpt"} с id = {indicatorsByPeriodRpt.id}");
                            return View("Error");
                        }
		                editingIndicatorsByPeriodRpt.name = indicatorsByPeriodRpt.name;
		                editingIndicatorsByPeriodRpt.aggregateType = indicatorsByPeriodRpt.aggregateType;
		                editingIndicatorsByPeriodRpt.measureName = indicatorsByPeriodRpt.measureName;
		                editingIndicatorsByPeriodRpt.bkgName = indicatorsByPeriodRpt.bkgName;


                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Не удалось выполнить операцию {"IndicatorsByPeriodRpt"} - 'Edit'. Ошибка: {ex}");
                        return View("Error");
                    }
                }
                InitLists(indicatorsByPeriodRpt);
                return View(indicatorsByPeriodRpt);
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции Edit ошибка {ex} ");
                return View("Error");
            }
        }

        void InitLists(IndicatorsByPeriodRpt indicatorsByPeriodRpt = null) { }

        /// <summary>
        /// Shows only the confirmation page for a record; the removal itself happens in
        /// DeleteConfirmed.
        /// </summary>
        public ActionResult Delete(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"IndicatorsByPeriodRpt"} - 'Delete' передан параметр id = null");
                    return View("Error");
                }
                IndicatorsByPeriodRpt indicatorsByPeriodRpt = db.IndicatorsByPeriodRpt
                        .FirstOrDefault(el => el.id == id);
                if (indicatorsByPeriodRpt == null)
                {
                    logger.Error($"Не удалось найти запись {"IndicatorsByPeriodRpt"} с id = {id}");
                    return View("Error");
                }
                return View(indicatorsByPeriodRpt);
            }
            catch (Exception ex)
            {
                logger.Error($"При удалении записи с id= {id} ошибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// ActionName makes this POST handler answer the same Delete URL as the GET confirmation
        /// page. A script calling it receives JSON: success true after the row is removed and
        /// saved, false if any exception occurs. An unknown id returns the Error view instead of
        /// JSON.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                IndicatorsByPeriodRpt indicatorsByPeriodRpt = db.IndicatorsByPeriodRpt
                        .FirstOrDefault(el => el.id == id);
                if (indicatorsByPeriodRpt == null)
                {
                    logger.Error($"Не удалось найти запись {"IndicatorsByPeriodRpt"} с id = {id}");
                    return View("Error");
                }

                db.IndicatorsByPeriodRpt.Remove(indicatorsByPeriodRpt);
                db.SaveChanges();
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                logger.Error($"Не удалось выполнить операцию {"IndicatorsByPeriodRpt"} - 'DeleteConfirmed'. Ошибка: {ex}");
                return Json(new { success = false });
            }
        }

    }
}
