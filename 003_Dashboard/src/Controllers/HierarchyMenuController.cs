/*
 * Returns the employee hierarchy menu as a JSON string. HierarchyMenuManager is told to build the
 * full hierarchy only for users in the Administrator or Director role.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Core.Web;
using Core.Web.Security.Principal;
using Dashboard.BusinessLogic.Managers;
using Newtonsoft.Json;

namespace Dashboard.Controllers
{
    public class HierarchyMenuController : Reports.BaseController
    {

        [HttpPost]
        public string GetHierarchyMenuItems()
        {
            try
            {
                var isFullHierarchy = HttpContext.User.IsInRoles("Administrator", "Director");
                var hierarchyManager = new HierarchyMenuManager(db, isFullHierarchy);

                return JsonConvert.SerializeObject(hierarchyManager.GetEmployeeMenuItems());
            }
            catch (Exception e)
            {
                NLogExt.WebError(logger,
                    $"В методе GetHierarchyMenuItems контроллера HierarchyMenuController произошла ошибка. Исключение: {e}");
                // On failure the reply is a plain text message rather than JSON.
                return "При получении данных произошла ошибка";
            }
        }      
    }
}
