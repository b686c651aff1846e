/*
 * Serves two access-rights screens. The first manages per-user MDX filters: Index and GetItems
 * feed the hierarchy and value pickers, GetAllAccessRights lists assigned filters with hierarchy
 * and value names, and AddAccessRight and DeleteAccessRights insert or remove mdxFilters rows
 * through the controller's shared db context. The second manages per-role module permissions:
 * GetModulesRigths returns every module with its rights bitmask decoded into four flags, and
 * UpdateRigths encodes the flags of an AccessRigthsModel back into a mask and inserts or updates
 * it. Most actions catch exceptions, log them, and answer with the Error view or a JSON object
 * with success set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Services;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.OLAP.DAL.Security;
using Dashboard.OLAP.Mdx;
using Dashboard.PermissionsConfiguration;
using Core.Web;
using DynamicPermissions.DynamicPermissions.Entity;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using ServicesExt;
using SystemExt;
using LinqExtIn;

namespace Dashboard.Controllers
{
    public class AccessRightsController : Reports.BaseController
    {
       public ActionResult Index() {
            try
            {
                // ToArray runs the query inside the try, so a database failure is logged and
                // renders the Error view here rather than failing while the view renders.
                ViewBag.Hierarchies = db.MdxHierarchy.OrderBy(el => el.name).ToArray();
                return View();
            }
            catch (Exception e)
            {
                logger.WebError("Ошибка при  обращении к методу Index контроллера AccessRightsController", e);
                return View("Error");
            }        
        }

        public ActionResult RolesRights() {
            // The SelectList is given no value or text field, so each role's string serves as
            // both.
            ViewBag.Roles = new SelectList(DashboardRoles.AllRoles);
            return View();
        }

        public ActionResult GetItems(int id) {
            try
            {
                // The security provider is resolved on each call; the values of hierarchy id are
                // sorted by name and passed as the partial view's model.
                var markers = InjectionHelper.Resolve<IMdxSecurityProvider>().GetMdxSecuriryValueByHierarchyId(db, id).OrderBy(o => o.name).ToArray();
                return PartialView(markers);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При попытке получения элемента с id = {0} произошла ошибка {1} ", id, e));
                return View("Error");
            }
        }

        [WebMethod]
        public ActionResult GetAllAccessRights(string userName) {
            try
            {
                // The anonymous-type join key matches a filter to a value only when both the value
                // id and the hierarchy id agree.
                var result = 
                    from el in db.mdxFilters
                    join lm in InjectionHelper.Resolve<IMdxSecurityProvider>().GetMdxSecuriryValue(db) on new { h = el.hierarchyValueId, hh = el.hierarchyId } equals new { h = lm.id ,hh = lm.hierarchyId}
                    select new { el.id, el.userName, lm.name, lm.hierarchyId, value = lm.name };

                // A null or empty userName leaves the query unfiltered, so filters for all users
                // are returned.
                if (!String.IsNullOrEmpty(userName)) {
                    result = from el in result where  el.userName == userName select el ;
                }

                // This inner join adds the hierarchy's display name; a row whose hierarchyId has
                // no MdxHierarchy record is dropped.
                var res = 
                    from el in result
                    join lm in db.MdxHierarchy on el.hierarchyId equals lm.id
                    select new AccessRightsInfo(){ id = el.id, userName = el.userName, mdxHierarchy = lm.name, mdxHierarchyValue =  el.name};

                // res is not materialized here; the query runs when the JsonResult is serialized.
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                logger.WebErrorWithStatusCode("Ошибка при получении данных о правах", e);
                return Json(new { success = false });
            }
        }

        [WebMethod]
        public ActionResult DeleteAccessRights(int id) {
            try
            {
                // A missing id is not treated as an error: nothing is removed and success true is
                // still returned.
                var el = db.mdxFilters.FirstOrDefault( el_ => el_.id == id);
                if (el != null) {                    
                    db.mdxFilters.Remove(el);
                    db.SaveChanges();
                 }

                return Json(new { success = true });
            }
            catch (Exception e)
            {
                logger.WebError(String.Format("Ошибка при удалении данных о правах (id = {0})", id), e);
                return Json(new { success = false});
            }
            
        }

        [WebMethod]
        public ActionResult AddAccessRight(string userName, int hierarchyValueId, int hierarchyId) {
            try
            {
                // The user's existing filters are joined to their hierarchies to get the group and
                // uniqueness flag; as a deferred query it runs again for each check below.
                var arrFilters = from f in db.mdxFilters.ByUserName(userName)
                                 join h in db.MdxHierarchy on f.hierarchyId equals h.id
                                 select new { hierarchyId = h.id, hierarchyValueId = f.hierarchyValueId, isUniqueInGroup = h.isUniqueInGroup, group_id = h.group_id};
               
                // Exact duplicates, meaning the same hierarchy and the same value, are rejected
                // first.
                if (arrFilters.FirstOrDefault(f => f.hierarchyId == hierarchyId && f.hierarchyValueId == hierarchyValueId) != null)
                {
                    /* Если назначение такого фильтра уже есть */
                    return Json(new { success = false, message = "Такой фильтр пользователю уже назначен" });
                }

                // An unknown hierarchyId leaves newHierarchy null; reading its group_id then
                // throws, and the catch answers success false.
                var newHierarchy = db.MdxHierarchy.FirstOrDefault(h => h.id == hierarchyId);
                // Example: if the user already holds a filter in a hierarchy of group 5, adding
                // any hierarchy of group 5 whose isUniqueInGroup is true is refused, while one
                // with the flag false is allowed.
                if (arrFilters.Where(f => f.group_id == newHierarchy.group_id).Any() && newHierarchy.isUniqueInGroup) {
                    return Json(new { success = false, message = "Фильтр данной группы пользователю уже назначен" });
                }

                var fl = new MdxFilter() { userName = userName, hierarchyValueId = hierarchyValueId, hierarchyId = hierarchyId };
                db.mdxFilters.Add(fl);
                db.SaveChanges();

                return Json(new { success = true });
            }
            catch (Exception e)
            {
                logger.WebError(String.Format("Ошибка записи данных о правах (userName = {0}, hierarchyValueId = {1}, hierarchyId = {2})", userName, hierarchyValueId, hierarchyId), e);
                return Json(new { success = false });
            }
        }

        public ActionResult GetModulesRigths(string role) {
            try
            {
                // GetRights opens its own context instead of using the controller's db.
                return Json(new { success = true, rigths = GetRights(role) }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {         
                logger.WebError(String.Format("Ошибка при получении разрешений для роли '{0}'", role),e);
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// All queries are turned into arrays inside the using block, so the returned models stay
        /// usable after the context is disposed.
        /// </summary>
        private static IEnumerable<AccessRigthsModel> GetRights(string role) {
            using (DashboardDB db = new DashboardDB())
            {
                // The role is expanded into its permission roles, and their concrete permissions
                // are loaded into memory.
                var rights = DBPermissionRightsByUserGetter.GetConcretePermissions(role.GetPermissionRolesForUser()).ToArray();

                // This is an in-memory left join. Each module appears, and a module with no
                // permission row gets mask 0, which yields four false flags. A module matched by
                // several rows appears once per row. Each flag is true when its Rights bit is
                // present in the mask.
                var result = 
                       (from el in db.Modules.ToArray()
                        join rigth in rights on el.id equals rigth.module_id into mrt
                        from moduleRight in mrt.DefaultIfEmpty() 
                        select new {el.id, el.name, el.parent_id, rights =moduleRight != null ?  moduleRight.maskRights : 0}).ToArray()
                        .Select(module => new AccessRigthsModel() { id = module.id, Name = module.name, parentId = module.parent_id, Create = (module.rights & (int)Rights.Create) != 0,Edit = (module.rights & (int)Rights.Edit) != 0,Read = (module.rights & (int)Rights.Read) != 0, Delete = (module.rights & (int)Rights.Delete) != 0}).ToArray();
                return result;
            }
        }

        /// <summary>
        /// An unknown module id throws inside the try and is reported as success false.
        /// </summary>
        public ActionResult UpdateRigths(string role, AccessRigthsModel accessRigths) {
            try
            {
                using (DashboardDB db = new DashboardDB())
	            {
                    var module = db.Modules.FirstOrDefault(el => el.id == accessRigths.id);
                    if (module == null)
                    {
                        throw new Exception(String.Format("Модуль с id={0} не обнаружен", accessRigths.id));
                    }

                    var ModulesRightsSet = db.ModulesRights;
                    // The role's existing row for this module is updated. If there is none, a new
                    // row is linked through the Module navigation property and added to the set.
                    var concretePerm = ModulesRightsSet.ByRole(role).FirstOrDefault(el => el.module_id == module.id);
                    if (concretePerm == null)
                    {
                        concretePerm = new ModulesRight(){Module = module, role = role}; 
                        ModulesRightsSet.Add(concretePerm);
                    }
                    // The whole mask is replaced, so any flag left false in the posted model
                    // clears that right.
                    concretePerm.right = accessRigths.GetRigths();
                    db.SaveChanges();
                }
                return Json(new { success = true }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                logger.WebError(String.Format("Ошибка при получении разрешений для роли '{0}'", role), e);
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }
    }

   


    /// <summary>
    /// Carries one module and its four rights flags. GetRights produces it for output, and it is
    /// bound from request data as UpdateRigths' input.
    /// </summary>
    public class AccessRigthsModel
    {
        public int id { get; set; }
        public string Name { get; set; }
        public int? parentId { get; set; }
        public bool Create { get; set; }
        public bool Edit { get; set; }
        public bool Read { get; set; }
        public bool Delete { get; set; }

        /// <summary>
        /// Adds the Rights value of each flag that is set; with no flags set the result is 0.
        /// </summary>
        public int GetRigth()
        {
            return 0 +
                    (Create ? (int)Rights.Create : 0) +
                    (Edit ? (int)Rights.Edit : 0) +
                    (Read ? (int)Rights.Read : 0) +
                    (Delete ? (int)Rights.Delete : 0);
        }

        /// <summary>
        /// Computes the same sum as GetRigth; this is the method UpdateRigths calls.
        /// </summary>
        public int GetRigths()
        {
            return 0 +
                    (Create ? (int)Rights.Create : 0) +
                    (Edit ? (int)Rights.Edit : 0) +
                    (Read ? (int)Rights.Read : 0) +
                    (Delete ? (int)Rights.Delete : 0);
        }
    }
}
