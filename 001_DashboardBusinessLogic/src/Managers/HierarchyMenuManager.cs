/*
 * Builds the employee hierarchy menu for the current user. It first loads visible employees whose
 * end date is unset or after today, joins them to their positions, and flags whether each employee
 * has any MDX filters. It then converts each row to a HierarchyMenuInfo whose two colors come from
 * per-employee database lookups. Finally it picks a root employee and passes the array through the
 * HierarchyMenuInfo helpers. The shared database context and the admin flag are fixed in the
 * constructor.
 */
using DashboardModels.Models.HierarchyMenu;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using System;
using System.Linq;
using System.Web;
using Microsoft.AspNet.Identity;
using DashboardModels.Models;

namespace Dashboard.BusinessLogic.Managers
{
    public class HierarchyMenuManager
    {
        private DashboardDB _db { get; set; }
        private Boolean _isAdminOrDirector;

        public HierarchyMenuManager(DashboardDB db, Boolean isAdminOrDirector)
        {
            this._db = db;
            this._isAdminOrDirector = isAdminOrDirector;
        }

        public HierarchyMenuInfo[] GetEmployeeMenuItems()
        {
            // An employee whose end date is exactly today is already excluded, because the check
            // requires endDate to be later than today.
            var shortEmploeeForHierarchy = _db.Employees.Where(e => (e.endDate == null || e.endDate > DateTime.Today) && e.isVisible).ToShortEmployes();
  
            // isExistFilters is true when any mdxFilters row has the same userName as the
            // employee.
            var employeeTreeKeysWithPositions = shortEmploeeForHierarchy.Join(
                                                                              _db.Positions,
                                                                              emp => emp.position_id,
                                                                              pos => pos.id,
                                                                              (emp, pos) => new
                                                                                            {
                                                                                             emp.id,
                                                                                             name = emp.nameWithPosition,
                                                                                             emp.treeKey,
                                                                                             emp.parent_id,
                                                                                             isExistFilters = _db.mdxFilters.Any(el => el.userName == emp.userName)
                                                                                      });
            
            // ToArray runs before Select so that GetColorExistFilters and GetColorMatching run in
            // memory, since LINQ to Entities cannot translate calls to these methods into SQL.
            // Each of those calls sends its own query for every row.
            var results = employeeTreeKeysWithPositions.OrderBy(el => el.treeKey)
                                                       .ToArray()
                                                       .Select(el => new HierarchyMenuInfo(false)
                                                       {
                                                           id = el.id,
                                                           name = el.name,
                                                           treeKey = el.treeKey,
                                                           parent_id = el.parent_id,
                                                           backColor = el.isExistFilters ? "#fff" : GetColorExistFilters(el.id),
                                                           color = GetColorMatching(el.id)
                                                       }).ToArray();

            // This depends on HttpContext.Current, so it only works inside a web request.
            var userName = HttpContext.Current.User.Identity.GetUserName();

            var employee = _db.Employees.ByUserName(userName);

            // Admins and directors start from the first visible, non-ended employee that has no
            // parent. Everyone else starts from their own record, which is null when the user name
            // matches no employee.
            var root = this._isAdminOrDirector ? _db.Employees.FirstOrDefault(e => e.isVisible && e.endDate == null && e.parent_id == null) : employee;

            // Paddings are set while the array is still sorted by treeKey. The next two helpers
            // take results by ref and may replace the array.
            HierarchyMenuInfo.SetPaddings(results);
            HierarchyMenuInfo.ExcludeParents(ref results, root);
            HierarchyMenuInfo.OrderByFullName(ref results);
            return results;
        }


        /// <summary>
        /// Gives the background for an employee without MDX filters: white when position_id is 1,
        /// otherwise red.
        /// </summary>
        public string GetColorExistFilters(int emploeeId)
        {
            var employee = _db.Employees.FirstOrDefault(el => el.id == emploeeId);

            return employee.position_id == 1 ? "#fff" : "#d9534f";
        }

        public string GetColorMatching(int emploeeId)
        {
            // Uses local time, and only the month and year are compared.
            var currentDate = DateTime.Now;

            // Takes the latest approval record for this employee dated in the current month and
            // year. A record from the same month of an earlier year does not match, because its
            // Year differs.
            var lastByCurrentDateApprovalHistory = _db.ApproveHistories
                                                      .OrderByDescending(el => el.hst_datetime)
                                                      .FirstOrDefault(el => el.employee_id == emploeeId 
                                                                         && el.hst_datetime.Month == currentDate.Month
                                                                         && el.hst_datetime.Year == currentDate.Year);

            // With no record this month the color is black, the same as for unapproved or unknown
            // statuses.
            if (lastByCurrentDateApprovalHistory == null)
                return "#000";

            switch(lastByCurrentDateApprovalHistory.approvalStatus_id)
            {
                case (int)ApprovalStatusEnum.НЕУТВЕРЖДЕННЫЙ:

                    return "#000";

                case (int)ApprovalStatusEnum.НА_УТВЕРЖДЕНИИ:

                    return "#c90";
                
                case (int)ApprovalStatusEnum.ОТКЛОНЕННЫЙ:

                    return "#c00";
                
                case (int)ApprovalStatusEnum.УТВЕРЖДЕННЫЙ:
                
                    return "#0c0";

                default:

                    return "#000";                      
            }
        }
    }
}
