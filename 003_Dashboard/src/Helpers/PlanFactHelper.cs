using System.Linq;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models;

namespace Dashboard.Helpers
{
    public class PlanFactHelper
    {
        private DashboardDB _db;
        public PlanFactHelper(DashboardDB db)
        {
            _db = db;
        }

        /// <summary>
        /// Admins and directors get the visible direct children of the root employee (parent_id
        /// null); everyone else gets only their own record if visible. Only those with hierarchy-10
        /// filters are returned, once each.
        /// </summary>
        public Employee[] GetEmployees(System.DateTime beginDate, bool isAdminOrDirector, Employee employee)
        {
            Employee parentEmp = null;
            // If no root exists, parentEmp stays null and the predicate below fails when the query
            // is built.
            if (isAdminOrDirector) parentEmp = _db.Employees.FirstOrDefault(el => el.parent_id == null);

            var empPredicate = isAdminOrDirector
                ? (System.Linq.Expressions.Expression<System.Func<Employee, bool>>)(el => el.parent_id == parentEmp.id && el.isVisible)
                : (el => el.id == employee.id && el.isVisible);

            //.. отобрать из списка mdx-фильтров по пользователям и иерархии "Регион" только те имена пользователей, которые были также получены
            //.. методом empPredicate
            var usersNames = _db.Employees.Where(empPredicate).Select(emp => emp.userName);

            //..запрашиваем данные из плановой БД, соотнося данные с ранее полученными
            return _db.mdxFilters.Where(mdx => usersNames.Contains(mdx.userName) && mdx.hierarchyId == (int)MdxHierarchies.Contact_Region)
                                .GroupBy(mdx => mdx.userName).Select(mdx => mdx.Key).Join<string, Employee, string, Employee>(_db.Employees, mdx => mdx, e => e.userName, (mdx, e) => e).ToArray();
        }
    }
}
