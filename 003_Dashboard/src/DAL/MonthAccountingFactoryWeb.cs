/*
 * Chooses the month-accounting variant for the current web user from their roles and builds it for
 * an optional date. The FirstHierarchyLevel role is checked first and receives the region ids from
 * the user's stored region filters. Failing that, the Administrator, Director and SmallAdmin roles
 * get calendar accounting. Everyone else gets production accounting tied to the employee whose
 * userName matches the login, or to null when none matches.
 */
using Core.Web.Security.Principal;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using Dashboard.OLAP.DAL.FaceInRoleData;
using ServicesExt;
using System;
using System.Linq;
using System.Web;

namespace Dashboard.DAL
{
    public class MonthAccountingFactoryWeb : IMonthAccountingFactory
    {
        public MonthAccounting GetFaceInRoleData(DateTime? date = null)
        {
            MonthAccounting faceInRole;

            // This is checked before the admin roles, so a user who also holds Administrator still
            // gets the first-level variant.
            if (HttpContext.Current.User.IsInRoles("FirstHierarchyLevel"))
            {
                faceInRole = new FirstHierarchyLevelMonthAccounting(date, GetUserRegions());
            }
            else if (IsCalendarMonthAccounting())
            {
                faceInRole = new CalendarMonthAccounting(date);
            }          
            else
            {
                var employeeId = GetCurrentEmployeeId();                
                faceInRole = new ProdutionMonthAccounting(employeeId, date);
            }

            return faceInRole;
        }

        public bool IsCalendarMonthAccounting()
        {
            HttpContext hc = HttpContext.Current;
            // Returns false when there is no current HTTP request, instead of throwing.
            return hc != null && hc.User.IsInRoles("Administrator", "Director", "SmallAdmin");
        }

        private static int? GetCurrentEmployeeId()
        {
            var userName = HttpContext.Current.User.Identity.Name;
            // Matches userName exactly, with no lower-casing. With no matching employee, null is
            // returned and passed on to ProdutionMonthAccounting.
            var employee =
                DashboardDB.Create()
                    .Employees
                    .Where(e => e.userName == userName)
                    .Select(e => new { EmployeeId = e.id })
                    .FirstOrDefault();

            if (employee != null)
                return employee.EmployeeId;

            return null;
        }

        private static int[] GetUserRegions()
        {
            var userName = HttpContext.Current.User.Identity.Name;
            // Returns the value ids of the user's filters on the region hierarchy, or an empty
            // array when the user has none.
            var regions = 
                DashboardDB.Create()
                    .mdxFilters
                    .ByUserName(userName)
                    .ByHierarchy((int)MdxHierarchies.Contact_Region)
                    .Select(f => f.hierarchyValueId)
                    .ToArray();            
            return regions;
        }
    }
}
