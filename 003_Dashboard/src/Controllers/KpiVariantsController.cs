/*
 * Serves the MVC pages that list, show, create, edit and delete KpiVariant records through the db
 * context inherited from BaseController. The list reaches a Kendo grid as JSON. Details, Edit and
 * Delete look a record up by id and render a view. The POST actions for create, edit and delete
 * require an anti-forgery token. Failures are logged through the inherited logger and answered
 * with the Error view, except that an exception in DeleteConfirmed is reported as JSON. InitLists
 * supplies the position drop-down used by the create and edit views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Kendo.Mvc.UI;
using Dashboard.Helpers;
using Kendo.Mvc.Extensions;



namespace Dashboard.Controllers
{
    public class KpiVariantsController : BaseController
    {
        public ActionResult Index()
        {
            try
            {
                return View();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При обращении к Index произошла ошибка {0}", ex));
                return View("Error");
            }
        }

        public ActionResult AllKpiVariants(int page, [DataSourceRequest] DataSourceRequest request, string sort = null)
        {
            try
            {
                // The projection flattens the related Position to its name and leaves the query
                // unexecuted. ToDataSourceResult can then apply the grid's paging, sorting and
                // filtering before any rows are read.
                var kpiVariants = db.KpiVariants.Select(s =>
                                                        new
                                                        {
                                                            name = s.name,
                                                            description = s.description,
                                                            position = s.Position.name,
                                                            id = s.id
                                                        });

                var defaultResult = kpiVariants.ToDataSourceResult(request);
                return Json(defaultResult);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При запросе полного списка записей для справочника {0} произошла ошибка {1}", "KpiVariant", ex));
                return View("Error");
            }
        }

        public ActionResult Details(int? id)
        {
            try
            {
                // A missing id is logged and answered with the Error view rather than a not-found
                // result; Edit and Delete open with the same check.
                if (!id.HasValue)
                {
                    logger.Error(string.Format("В метод {0} - 'Details' передан параметр id = null", "KpiVariant"));
                    return View("Error");
                }
                // FirstOrDefault gives null for an unknown id, which is also logged and sent to
                // the Error view.
                KpiVariant kpiVariant = db.KpiVariants.FirstOrDefault(el => el.id == id);
                if (kpiVariant == null)
                {
                    logger.Error(string.Format("Не удалось найти запись {0} с id = {1}", "KpiVariant", id));
                    return View("Error");
                }
                return View(kpiVariant);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При запросе записи с id={1} ошибка {0} ", ex, id));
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
                logger.Error(string.Format("При выполнении операции Create ошибка {0}", ex));
                return View("Error");
            }
        }

        // Чтобы защититься от атак чрезмерной передачи данных, включите определенные свойства для привязки. Дополнительные сведения 
        // см. в статье http://go.microsoft.com/fwlink/?LinkId=317598.

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "id,name,description,position_id")] KpiVariant kpiVariant)
        {
            try
            {
                // Binding is limited to id, name, description and position_id. When validation
                // fails, the form is shown again with the posted values.
                if (ModelState.IsValid)
                {
                    try
                    {
                        // A database error during the insert is caught here and leads to the Error
                        // view, not back to the form.
                        db.KpiVariants.Add(kpiVariant);
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(string.Format("Не удалось выполнить операцию {0} - 'Create'. Ошибка: {1}", "KpiVariant", ex));
                        return View("Error");
                    }
                }


                // The drop-down is rebuilt with the posted position preselected, because ViewBag
                // holds values for one request only.
                InitLists(kpiVariant);
                return View(kpiVariant);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При выполнении операции Create для объекта kpiVariant с id ={1} Ошибка {0}", ex, kpiVariant.id));
                return View("Error");
            }
            
        }


        public ActionResult Edit(int? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    logger.Error(string.Format("В метод {0} - 'Edit' передан параметр id = null", "KpiVariant"));
                    return View("Error");
                }
                KpiVariant kpiVariant = db.KpiVariants.FirstOrDefault(el => el.id == id);
                if (kpiVariant == null)
                {
                    logger.Error(string.Format("Не удалось найти запись {0} с id = {1}", "KpiVariant", id));
                    return View("Error");
                }
                InitLists(kpiVariant);
                return View(kpiVariant);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("при выполнении операции Edit записи KpiVariant с id ={1} ошибка {0} ", ex, id));
                return View("Error");
            }                        
        }

        // Чтобы защититься от атак чрезмерной передачи данных, включите определенные свойства для привязки. Дополнительные сведения 
        // см. в статье http://go.microsoft.com/fwlink/?LinkId=317598.

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,name,description,position_id")] KpiVariant kpiVariant)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        // The stored record is loaded and only name, description and position_id
                        // are copied onto it. The posted object is not attached, so other columns
                        // keep their stored values.
                        KpiVariant changed = db.KpiVariants.FirstOrDefault(el => el.id == kpiVariant.id);
                        if (changed == null)
                        {
                            logger.Error(string.Format("Не удалось найти запись {0} с id = {1}", "KpiVariant", kpiVariant.id));
                            return View("Error");
                        }

                        changed.name = kpiVariant.name;
                        changed.description = kpiVariant.description;
                        changed.position_id = kpiVariant.position_id;
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(string.Format("Не удалось выполнить операцию {0} - 'Edit'. Ошибка: {1}", "KpiVariant", ex));
                        return View("Error");
                    }
                }
                // Invalid input returns the edit form with the posted values and a rebuilt
                // position list.
                InitLists(kpiVariant);
                return View(kpiVariant);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При выполнении операции Edit записи KpiVariant с id ={1} ошибка {0}", ex, kpiVariant.id));
                return View("Error");
            }
            
        }

        private void InitLists(KpiVariant kpiVariant = null)
        {
            // Position options come from every Positions row, valued by id and labelled by name.
            // With no variant given, -1 is passed as the selected value.
            ViewBag.position_id = new SelectList(db.Positions, "id", "name", kpiVariant == null ? -1 : kpiVariant.position_id); 
        }

        public ActionResult Delete(int? id)
        {
            try
            {
                if (!id.HasValue)
                {
                    logger.Error(string.Format("В метод {0} - 'Delete' передан параметр id = null", "KpiVariant"));
                    return View("Error");
                }
                KpiVariant kpiVariant = db.KpiVariants.FirstOrDefault(el => el.id == id);
                if (kpiVariant == null)
                {
                    logger.Error(string.Format("Не удалось найти запись {0} с id = {1}", "KpiVariant", id));
                    return View("Error");
                }
                return View(kpiVariant);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("При удалении записи KpiVariant с id ={1} ошибка {0}", ex, id));
                return View("Error");
            }
        }

        /// <summary>
        /// ActionName makes this method answer POST requests to Delete, alongside the GET Delete
        /// confirmation page.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                KpiVariant kpiVariant = db.KpiVariants.FirstOrDefault(el => el.id == id);
                // An unknown id returns the Error view here, not JSON, although success and
                // exceptions are answered as JSON.
                if (kpiVariant == null)
                {
                    logger.Error(string.Format("Не удалось найти запись {0} с id = {1}", "KpiVariant", id));
                    return View("Error");
                }
                db.KpiVariants.Remove(kpiVariant);
                db.SaveChanges();
                // Success is true only after SaveChanges has returned; an exception from the
                // lookup, removal or save gives Success false.
                return Json(new { Success = true });                
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Не удалось выполнить операцию {0} - 'DeleteConfirmed'. Ошибка: {1}", "KpiVariant", ex));
                return Json(new { Success = false });
            }
        }
    }
}
