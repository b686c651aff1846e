/*
 * Serves the list, details, create, edit and delete pages for basic-material price records. It
 * reads and writes them through the inherited db context and logs failures through the inherited
 * logger. Each GET action that takes an id looks the record up and falls back to the shared Error
 * view when the id is null or not found. The POST actions call CheckNullApplyDate before reading
 * ModelState.IsValid. On invalid input they rebuild the dropdowns with InitLists, so the form
 * reappears with the submitted values selected. Deletion is confirmed by a POST that answers with
 * JSON rather than a redirect.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Core.Web;
using BasicMaterialPrices = Dashboard.DB.Models.BasicMaterialPrice;

namespace Dashboard.Controllers
{
    public class BasicMaterialController : Reports.BaseController
    {
        // GET: BasicMaterial
        public ActionResult Index()
        {
            // An exception thrown while building the result is logged, and the Error view is
            // returned instead.
            try
            {
                return View();
            }
            catch (Exception e)
            {
                logger.WebError("При обращении к Index произошла ошибка", e);
                return View("Error");
            }
        }

        // GET: BasicMaterial/Details/5
        public ActionResult Details(int? id)
        {
            // A null id and an id with no matching record both end in the Error view, each with
            // its own log message. Edit and Delete repeat the same pair of checks.
            if (id == null)
            {
                logger.WebError($"В метод {nameof(BasicMaterialPrices)} - 'Details' передан параметр id = null");
                return View("Error");
            }

            var model = this.db.BasicMaterialPrices.FirstOrDefault(el => el.id == id);
            if (model == null)
            {
                logger.WebError($"Не удалось найти запись {nameof(BasicMaterialPrices)} с id = {id}");
                return View("Error");
            }

            return View(model);
        }

        // GET: BasicMaterial/Create
        public ActionResult Create()
        {
            // No record exists yet, so InitLists passes -1 as the selected value of every
            // dropdown.
            InitLists();

            return View();
        }

        // POST: BasicMaterial/Create
        // Чтобы защититься от атак чрезмерной передачи данных, включите определенные свойства, для которых следует выполнить привязку. Дополнительные 
        // сведения см. в статье https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "id,basicMaterial_id,basicMaterialPriceType_id,ApplyDate,Price")] BasicMaterialPrice basicMaterialPrice)
        {
            //Получаем сотрудника, отправившего запрос; администратору присваиваем первого из списка
            var employe = this.db.Employees.FirstOrDefault(el => el.userName == User.Identity.Name);
            // The price is stamped with an employee. Normally that is the one whose userName
            // equals the signed-in name, but for the Administrator role the first employee row
            // replaces that lookup.
            if (this.User.IsInRole("Administrator"))
            {
                employe = this.db.Employees.FirstOrDefault();
            }

            // This check runs before validation, so a request with no matching employee ends in
            // the Error view even when the form is also invalid.
            if (employe == null)
            {
                logger.WebError($"При добавлении цены на основное сырье сотрудником {this.GetCurrentUserName()} произошла ошибка, так как сотрудник не найден");
                return View("Error");
            }

            //Если дата применения не заполнена, добавляем ошибку модели
            this.CheckNullApplyDate(basicMaterialPrice);

            // CreatedDate and employee_id are left out of the Bind list and set here on the
            // server, so values posted for them are not bound.
            basicMaterialPrice.CreatedDate = DateTime.Now;
            basicMaterialPrice.employee_id = employe.id;

            // IsValid already reflects the ApplyDate error added above, so this test must stay
            // after CheckNullApplyDate.
            if (ModelState.IsValid)
            {
                try
                {
                    this.db.BasicMaterialPrices.Add(basicMaterialPrice);
                    this.db.SaveChanges();
                    return RedirectToAction(nameof(Index));
                }
                catch (Exception e)
                {
                    logger.WebError($"Не удалось выполнить операцию {nameof(BasicMaterialPrices)} - 'Create'. Ошибка: {e}");
                    return View("Error");
                }
            }
            else
            {
                // The invalid submission goes back to the form with its own material, price type
                // and employee ids selected in the dropdowns.
                this.InitLists(basicMaterialPrice);
                return View(basicMaterialPrice);
            }
        }

        // GET: BasicMaterial/Edit/5
        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                logger.WebError($"В метод {nameof(BasicMaterialPrices)} - 'Edit' передан параметр id = null");
                return View("Error");
            }

            var model = this.db.BasicMaterialPrices.FirstOrDefault(el => el.id == id);
            if (model == null)
            {
                logger.WebError($"Не удалось найти запись {nameof(BasicMaterialPrices)} с id = {id}");
                return View("Error");
            }

            // Unlike Create, the dropdowns preselect the stored record's material, price type and
            // employee.
            InitLists(model);

            return View(model);
        }

        // POST: BasicMaterial/Edit/5
        // Чтобы защититься от атак чрезмерной передачи данных, включите определенные свойства, для которых следует выполнить привязку. Дополнительные 
        // сведения см. в статье https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "id,basicMaterial_id,basicMaterialPriceType_id,CreatedDate,ApplyDate,Price,employee_id")] BasicMaterialPrice basicMaterialPrice)
        {
            //Если дата применения не заполнена, добавляем ошибку модели
            this.CheckNullApplyDate(basicMaterialPrice);

            if (ModelState.IsValid)
            {
                try
                {
                    // The posted object is not saved directly. The stored row is loaded and only
                    // four fields are copied onto it, so CreatedDate and employee_id keep their
                    // stored values even though the Bind list accepts them.
                    var model = this.db.BasicMaterialPrices.FirstOrDefault(el => el.id == basicMaterialPrice.id);
                    if (model == null)
                    {
                        logger.WebError($"Не удалось найти запись {nameof(BasicMaterialPrices)} с id = {basicMaterialPrice.id}");
                        return View("Error");
                    }

                    model.basicMaterial_id = basicMaterialPrice.basicMaterial_id;
                    model.basicMaterialPriceType_id = basicMaterialPrice.basicMaterialPriceType_id;
                    model.ApplyDate = basicMaterialPrice.ApplyDate;
                    model.Price = basicMaterialPrice.Price;

                    this.db.SaveChanges();
                    return RedirectToAction(nameof(Index));
                }
                catch (Exception e)
                {
                    logger.WebError($"Не удалось выполнить операцию {nameof(BasicMaterialPrices)} - 'Edit'. Ошибка: {e}");
                    return View("Error");
                }
            }
            else
            {
                // The redisplayed form keeps the submitted values, including the posted
                // CreatedDate and employee_id.
                InitLists(basicMaterialPrice);
                return View(basicMaterialPrice);
            }
        }

        //Проверка заполнения даты применения цены. Если дата не заполнена, добавляем ошибку модели
        private void CheckNullApplyDate(BasicMaterialPrice basicMaterialPrice)
        {
            // The error is added under the ApplyDate key, so it is reported against that property
            // and ModelState.IsValid becomes false. A filled date adds nothing.
            if (basicMaterialPrice.ApplyDate == null)
            {
                ModelState.AddModelError(nameof(BasicMaterialPrice.ApplyDate), "Укажите дату применения цены");
            }
        }

        /// <summary>
        /// Fills three ViewBag select lists whose keys equal the bound property names, which is the
        /// name MVC's DropDownList helpers use to find a field's list. With no record, -1 is passed
        /// as the selected value; otherwise the record's own ids are used. Example: a record with
        /// basicMaterial_id 3 yields a material list with the entry whose id is 3 selected.
        /// </summary>
        private void InitLists(BasicMaterialPrice basicMaterialPrice = null)
        {
            ViewBag.basicMaterial_id = new SelectList(db.BasicMaterials, nameof(BasicMaterial.id), nameof(BasicMaterial.Name), basicMaterialPrice == null? -1 : basicMaterialPrice.basicMaterial_id);

            ViewBag.basicMaterialPriceType_id = new SelectList(db.BasicMaterialPriceTypes, nameof(BasicMaterialPriceType.id), nameof(BasicMaterialPriceType.Name), basicMaterialPrice == null ? -1 : basicMaterialPrice.basicMaterialPriceType_id);

            // Employees pass through ToShortEmployes before listing, with id as the option value
            // and name as the text.
            ViewBag.employee_id = new SelectList(db.Employees.ToShortEmployes(), nameof(Employee.id), nameof(Employee.name), basicMaterialPrice == null ? -1 : basicMaterialPrice.employee_id);
        }

        // GET: BasicMaterial/Delete/5
        public ActionResult Delete(int? id)
        {
            if (id == null)
            {
                logger.WebError($"В метод {nameof(BasicMaterialPrices)} - 'Delete' передан параметр id = null");
                return View("Error");
            }

            // The GET only shows the record for confirmation; nothing is removed until the POST
            // below.
            var model = this.db.BasicMaterialPrices.FirstOrDefault(el => el.id == id);
            if (model == null)
            {
                logger.WebError($"Не удалось найти запись {nameof(BasicMaterialPrices)} с id = {id}");
                return View("Error");
            }

            return View(model);
        }

        // POST: BasicMaterial/Delete/5
        [HttpPost, ActionName(nameof(Delete))]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // The ActionName attribute routes POST requests for Delete to this method. A removed
            // record yields Json with true, and an exception while saving yields Json with false,
            // while an unknown id returns the Error view.
            try
            {
                var basicMaterial = this.db.BasicMaterialPrices.FirstOrDefault(el => el.id == id);
                if (basicMaterial == null)
                {
                    logger.WebError($"Не удалось найти запись {nameof(BasicMaterialPrices)} с id = {id}");
                    return View("Error");
                }

                this.db.BasicMaterialPrices.Remove(basicMaterial);
                this.db.SaveChanges();
                return Json(new j<bool>(true));
            }
            catch (Exception e)
            {
                logger.WebError($"Не удалось выполнить операцию {nameof(BasicMaterialPrices)} - 'DeleteConfirmed'. Ошибка: {e}");
                return Json(new j<bool>(false));
            }
        }
    }
}
