/*
 * Manages a hierarchy of positions: each row may point to a parent through parent_id and carries a
 * treeKey path built from its ancestors' ids. A root gets "." plus its id, and a child appends "."
 * plus its id to its parent's key, so id 9 under root 5 has ".5.9". Create and Edit build keys
 * with ParentTreeKey, and Edit rewrites the keys of a whole subtree when the parent changes.
 * InitLists fills the parent drop-down, where -1 stands for no parent. Delete refuses positions
 * that still have children.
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
using WebGrease.Css.Extensions;

namespace Dashboard.Controllers
{
    public class PositionsController : BaseController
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
        /// Projects name, short name, parent name and id in the database query, materialises the
        /// rows with ToArray, then applies the Kendo grid request in memory. As a plain Json
        /// result, it refuses GET requests.
        /// </summary>
        public ActionResult AllPositions(int page, [DataSourceRequest]DataSourceRequest request, string sort = null)
        {
            try
            {
                var result = db.Positions
                        .Select(s => new
                        {
                            name = s.name,
                            shortName = s.shortName,
                            parentName = s.Parent.name,
                            id = s.id
                        })
                        .ToArray()
                        .ToDataSourceResult(request);

                return Json(result);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе полного списка записей для справочника {"Positions"} произошла ошибка {ex}");
                return View("Error");
            }
        }

        /// <summary>
        /// A null or unknown id is logged and shows the Error view; otherwise the found position is
        /// displayed.
        /// </summary>
        public ActionResult Details(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"Positions"} - 'Details' передан параметр id = null");
                    return View("Error");
                }
                Position position = db.Positions
                        .FirstOrDefault(el => el.id == id);
                if (position == null)
                {
                    logger.Error($"Не удалось найти запись {"Positions"} с id = {id}");
                    return View("Error");
                }
                return View(position);
            }
            catch (Exception ex)
            {
                logger.Error($"При запросе записи с id={id} Ошибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// This action has no try/catch, so any exception from InitLists reading the positions
        /// propagates out of the action.
        /// </summary>
        public ActionResult Create()
        {
            InitLists();
            return View();
        }

        /// <summary>
        /// treeKey is not bound from the form; it is derived here from the parent's key and the new
        /// id.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "name,shortName,parent_id")]
               Position position)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        // The blank "no parent" choice arrives as -1 and is turned into null
                        // before the first save.
                        position.parent_id = position.parent_id == -1 ? null : position.parent_id;
                        db.Positions.Add(position);
                        db.SaveChanges();
                        // The id is read only after the first SaveChanges has stored the row.
                        // Example: parent key ".5" and new id 9 give ".5.9". With no parent,
                        // ParentTreeKey returns "" and the key is ".9".
                        position.treeKey = ParentTreeKey(position) + "." + position.id;
                        // The second save stores the computed tree key.
                        db.SaveChanges();

                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Не удалось выполнить операцию {"Positions"} - 'Create'. Ошибка: {ex}");
                        return View("Error");
                    }
                }
                // If validation fails, the drop-down is rebuilt with the posted parent selected
                // and the form is shown again.
                InitLists(position);
                return View(position);
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции Create для  position с id={position.id} Ошибка {ex} ");
                return View("Error");
            }

        }

        /// <summary>
        /// Returns "" for a root and otherwise the stored treeKey of the row named by parent_id, so
        /// the parent's key must already be set. A missing parent row throws; the inner catch in
        /// Create or Edit logs that and shows the Error view.
        /// </summary>
        private string ParentTreeKey(Position position)
        {
            if (position.parent_id == null)
            {
                return "";
            }
            else
            {
                var parentPosition = db.Positions.FirstOrDefault(el=>el.id==position.parent_id);
                if (parentPosition == null)
                {
                    throw new Exception($"Ошибка построения иерархии должностей. Для должности {position.name} не найдена родительская должность с id = {position.parent_id}");
                }
                return parentPosition.treeKey;
            }
        }

        /// <summary>
        /// Loads the position and the parent drop-down for the edit form; a null or unknown id ends
        /// in the Error view.
        /// </summary>
        public ActionResult Edit(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"Positions"} - 'Edit' передан параметр id = null");
                    return View("Error");
                }
                Position position = db.Positions
                        .FirstOrDefault(el => el.id == id);
                if (position == null)
                {
                    logger.Error($"Не удалось найти запись {"Positions"} с id = {id}");
                    return View("Error");
                }
                InitLists(position);
                return View(position);
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции Edit записи с id={id} Ошибка {ex}");
                return View("Error");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,name,shortName,parent_id")]
            Position position)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    try
                    {
                        var editingPosition = db.Positions
                                .FirstOrDefault(el => el.id == position.id);
                        if (editingPosition == null)
                        {
                            logger.Error($"Не удалось найти запись {"Positions"} с id = {position.id}");
                            return View("Error");
                        }

                        // -1 is the drop-down's no-parent entry from InitLists. It is mapped to
                        // null before being compared with the stored parent.
                        var newParentId = position.parent_id == -1 ? null : position.parent_id;
                        // Tree keys change only when the parent changes; editing only name or
                        // shortName leaves the subtree's keys as they are.
                        if (editingPosition.parent_id!=newParentId)
                        {
                            var oldKey = editingPosition.treeKey;
                            // ParentTreeKey reads position.parent_id, so the normalised value has
                            // to be written before the call. It also lets the re-shown form
                            // preselect the chosen parent.
                            position.parent_id = newParentId;
                            var parentKey = ParentTreeKey(position);
                            // The position itself or one of its descendants cannot become its
                            // parent: the tree would close into a loop.
                            if (parentKey == oldKey || parentKey.StartsWith(oldKey + "."))
                            {
                                // Example: with oldKey ".5", a new parent keyed ".5.9" matches the
                                // prefix ".5." and is rejected. A key ".51" does not match,
                                // because the dot is part of the prefix.
                                ModelState.AddModelError("parent_id", "Должность не может подчиняться самой себе или своей подчиненной должности");
                                InitLists(position);
                                return View(position);
                            }
                            // Key of the moved position itself; for example, parent ".7" and id 5
                            // give ".7.5".
                            var newKey = parentKey + "." + position.id;
                            // ToArray loads the matching rows as tracked entities, and each key
                            // has its oldKey + "." segment replaced. Moving ".5" under ".7" turns
                            // a descendant ".5.9" into ".7.5.9". The moved row's own key ".5" has
                            // no trailing dot, so Replace leaves it unchanged, which is why it is
                            // set directly afterwards.
                            db.Positions.Where(el => el.treeKey.StartsWith(oldKey)).ToArray().ForEach(el=> el.treeKey=el.treeKey.Replace(oldKey+".",newKey+"."));
                            editingPosition.treeKey = newKey;
                        }

                        editingPosition.name=position.name;
                        editingPosition.shortName = position.shortName;
                        editingPosition.parent_id = newParentId;
                        // A single SaveChanges writes the edited fields, the new parent and all
                        // rewritten tree keys together.
                        db.SaveChanges();
                        return RedirectToAction("Index");
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Не удалось выполнить операцию {"Positions"} - 'Edit'. Ошибка: {ex}");
                        return View("Error");
                    }
                }
                InitLists(position);
                return View(position);
            }
            catch (Exception ex)
            {
                logger.Error($"При выполнении операции Edit для position с id={position.id} Ошибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// The -1 entry with a blank name exists only in this in-memory list and is never added to
        /// the context. It is preselected when the position is null or has no parent; otherwise the
        /// current parent is selected. The list still offers the position itself and its
        /// descendants, and the check in Edit POST is what rejects those choices.
        /// </summary>
        void InitLists(Position position = null)
        {
            var positionsWithEmpty = db.Positions.ToList();
            positionsWithEmpty.Add(new Position { id = -1, name = " " });
            ViewBag.parent_id = new SelectList(positionsWithEmpty, "id", "name",position!=null&&position.parent_id!=null?position.parent_id:-1);       
        }

        /// <summary>
        /// Shows the delete confirmation page; a null or unknown id ends in the Error view.
        /// </summary>
        public ActionResult Delete(int? id)
        {
            try
            {
                if (id == null)
                {
                    logger.Error($"В метод {"Positions"} - 'Delete' передан параметр id = null");
                    return View("Error");
                }
                Position position = db.Positions
                        .FirstOrDefault(el => el.id == id);
                if (position == null)
                {
                    logger.Error($"Не удалось найти запись {"Positions"} с id = {id}");
                    return View("Error");
                }
                return View(position);
            }
            catch (Exception ex)
            {
                logger.Error($"При удалении записи с id={id} Ошибка {ex} ");
                return View("Error");
            }
        }

        /// <summary>
        /// ActionName maps this POST handler to the Delete URL. It answers with a JSON success flag
        /// once the row is removed, or false if an exception occurs.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            try
            {
                Position position = db.Positions
                        .FirstOrDefault(el => el.id == id);
                if (position == null)
                {
                    logger.Error($"Не удалось найти запись {"Positions"} с id = {id}");
                    return View("Error");
                }

                // A position that is still the parent of another position is not removed; this
                // case, like an unknown id, answers with the Error view rather than the JSON flag.
                if (db.Positions.Where(el => el.parent_id == id).Any())
                {
                    logger.Error($"Не удалось удалить запись {"Positions"} с id = {id}. В БД имеются должности, ссылающиеся на данную запись");
                    return View("Error");
                }
  
                db.Positions.Remove(position);
                db.SaveChanges();
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                logger.Error($"Не удалось выполнить операцию {"Positions"} - 'DeleteConfirmed'. Ошибка: {ex}");
                return Json(new { success = false });
            }
        }

    }
}
