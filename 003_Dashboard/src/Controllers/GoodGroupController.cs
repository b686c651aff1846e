/*
 * Serves the group-of-goods directory through ASP.NET MVC: a grid feed that lists each group with
 * its goods, and Create, Details, Edit and Delete pages for the HackGoodGroups set. The db context
 * and logger come from the base controller. Each action that takes an id follows the same pattern:
 * a null id or a missing record is logged and the shared Error view is returned. POST actions save
 * changes through db.SaveChanges and then redirect, or, for delete, answer with a JSON success
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dashboard.DB.Hack;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Web.Routing;
using Core.Web;

namespace Dashboard.Controllers
{
    public class GoodGroupController : Reports.BaseController
    {
        public ActionResult Index()
        {
            try
            {
                return View();

            }
            #region Exception

            catch (Exception e)
            {
                NLogExt.WebError(logger, "При обращении к Index произошла ошибка", e);
                return View("Error");

            }
            #endregion
        }

        /// <summary>
        /// Builds the Kendo grid data as JSON. The joins are inner joins, so a group with no goods,
        /// or whose links point to no existing good, is left out of the list.
        /// </summary>
        public ActionResult AllHackGoodGroups(int page, [DataSourceRequest] DataSourceRequest request, string sort = null)
        {
            try
            {
                // Pairs each group-membership row with its good record, so the good's name can be
                // read in the next query.
                var goodgroup = (from gig in db.HackGoodsInGroups
                                 join g in db.Goods on gig.good_id equals g.id_good
                                 select new
                                 {
                                     gig = gig,
                                     g = g
                                 });


                // Groups the joined rows by group id and name. ToArray loads the rows into memory
                // before String.Join runs, because Entity Framework cannot translate String.Join
                // to SQL. For example, group 5 "Fruit" with goods apple and pear becomes one row
                // whose Goods is "apple,pear".
                var goodGroups = (from gg in db.HackGoodGroups
                         join gig in goodgroup on gg.id equals gig.gig.goodGroup_id
                         select new
                         {
                             id = gg.id,
                             Name = gg.Name,
                             goodName = gig.g.name
                         })
                         .GroupBy(el => new { el.id, el.Name })
                        .ToArray()
                        .Select(el => new GoodGroupList
                        {
                            id = el.Key.id,
                            Name = el.Key.Name,
                            Goods = String.Join(",", el.Select(x => x.goodName))
                        });


                // Kendo applies the request's paging, sorting and filtering to the sequence that
                // is already in memory, not in the database.
                var result = goodGroups.ToDataSourceResult(request);
                return Json(result);
            }



            #region Exception

            catch (Exception e)
            {
                NLogExt.WebError(logger, String.Format("При запросе полного списка записей для справочника {0} произошла ошибка ", "HackGoodGroups"), e);
                return View("Error");
            }
            #endregion
        }

        public ActionResult Details(int? id)
        {
            // A missing id is logged and shown as an error, not as a 404.
            if (id == null)
            {
                NLogExt.WebError(logger, String.Format("В метод {0} - 'Details' передан параметр id = null", "HackGoodGroups"));
                return View("Error");
            }

            // FirstOrDefault returns null when no row has this id, and the check below handles
            // that case.
            var goodGroup = db.HackGoodGroups.FirstOrDefault(el => el.id == id);

            if (goodGroup == null)
            {
                NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "HackGoodGroups", id));
                return View("Error");
            }

            return View(goodGroup);
        }

        public ActionResult Create()
        {
            InitLists();
            return View();
        }

        /// <summary>
        /// Only id and Name are bound from the posted form. Any other property of the entity keeps
        /// its default value.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "id,Name")]HackGoodGroup hackGoodGroup)
        {
            // When validation fails, the form is shown again with the values the user submitted.
            if (ModelState.IsValid)
            {
                try
                {
                    db.HackGoodGroups.Add(hackGoodGroup);
                    db.SaveChanges();
                    // Redirecting after a successful save means that refreshing the page does not
                    // post the form a second time.
                    return RedirectToAction("Index");

                }
                #region Exception

                catch (Exception e)
                {
                    NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'Create'. Ошибка: {1}", "HackGoodGroups", e));
                    return View("Error");
                }
                #endregion
            }

            InitLists(hackGoodGroup);
            return View(hackGoodGroup);
        }

        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                NLogExt.WebError(logger, String.Format("В метод {0} - 'Edit' передан параметр id = null", "HackGoodGroups"));
                return View("Error");
            }

            var goodGroup = db.HackGoodGroups.FirstOrDefault(el => el.id == id);


            if (goodGroup == null)
            {
                NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "HackGoodGroups", id));
                return View("Error");
            }

            InitLists(goodGroup);

            return View(goodGroup);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,Name")]HackGoodGroup hackGoodGroup)
        {
            if (ModelState.IsValid)
            {
                try
                {

                    // Loads the tracked entity and copies only Name onto it. SaveChanges then
                    // writes just that change, and the other columns are left as they are.
                    var entityHackGoodGroup = db.HackGoodGroups.FirstOrDefault(el => el.id == hackGoodGroup.id);

                    if (entityHackGoodGroup == null)
                    {
                        NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "HackGoodGroups", hackGoodGroup.id));
                        return View("Error");
                    }

                    entityHackGoodGroup.Name = hackGoodGroup.Name;

                    db.SaveChanges();
                    return RedirectToAction("Index");
                }
                #region Etception

                catch (Exception e)
                {
                    NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'Edit'. Ошибка: {1}", "HackGoodGroups", e));
                    return View("Error");
                }
                #endregion
            }

            InitLists(hackGoodGroup);
            return View(hackGoodGroup);
        }

        /// <summary>
        /// Called before every form view, with the model when there is one, so that any lists a
        /// form needs can be prepared in one place.
        /// </summary>
        private void InitLists(HackGoodGroup hackGoodGroup = null)
        {

        }

        public ActionResult Delete(int? id)
        {
            if (id == null)
            {
                NLogExt.WebError(logger, String.Format("В метод {0} - 'Delete' передан параметр id = null", "HackGoodGroups"));
                return View("Error");
            }

            var goodGroup = db.HackGoodGroups.FirstOrDefault(el => el.id == id);

            if (goodGroup == null)
            {
                NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "HackGoodGroups", id));
                return View("Error");
            }
            return View(goodGroup);
        }

        /// <summary>
        /// ActionName maps this POST to the Delete route. It needs its own method name because its
        /// parameter list would otherwise clash with the GET Delete.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                // A missing record returns the Error view here, while other failures below return
                // JSON with success set to false.
                var goodGroup = db.HackGoodGroups.FirstOrDefault(el => el.id == id);

                if (goodGroup == null)
                {
                    NLogExt.WebError(logger, String.Format("Не удалось найти запись {0} с id = {1}", "HackGoodGroups", id));
                    return View("Error");
                }

                // Remove only marks the entity for deletion. The row is deleted when SaveChanges
                // runs, and any exception it throws is caught below.
                db.HackGoodGroups.Remove(goodGroup);
                db.SaveChanges();
                return Json(new { success = true });

            }
            #region Exception

            catch (Exception e)
            {
                NLogExt.WebError(logger, String.Format("Не удалось выполнить операцию {0} - 'DeleteConfirmed'. Ошибка: {1}", "HackGoodGroups", e));
                return Json(new { success = false });
            }
            #endregion
        }
    }

    /// <summary>
    /// One row of the grid data returned by AllHackGoodGroups. Goods holds the group's good names
    /// joined by commas.
    /// </summary>
    public class GoodGroupList
    {
        public String Name { get; set; }
        public int id { get; set; }
        public String Goods { get; set; }
    }
}
