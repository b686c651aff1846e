/*
 * Extension helpers for Employee that build a full name, look up one employee by login or id, and
 * project employees into ShortEmployee rows for lists. The queryable projection is built inside
 * the query and sorted by surname, name and position name. GetAllEmployeesWithEmptyEmployee runs
 * that sorted query and then places a blank entry with id 0 in front of the results.
 */
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models;

namespace Dashboard.DB.Models.ModelExt
{
    public static class EmployeeExt
    {
        /// <summary>
        /// Joins surname, name and patron with single spaces, in that order. string.Format turns a
        /// null part into an empty string, so a missing patron leaves a trailing space.
        /// </summary>
        public static string FIO(this Employee employee)
        {
            return string.Format("{0} {1} {2}", employee.surname, employee.name, employee.patron);
        }

        /// <summary>
        /// Returns null when no employee has that userName. Without an ordering, which of several
        /// matching rows comes back is not fixed.
        /// </summary>
        public static Employee ByUserName(this IQueryable<Employee> employee, string username)
        {
            return employee.FirstOrDefault(el => el.userName == username);
        }

        public static Employee ById(this IQueryable<Employee> employee, int id)
        {
            return employee.FirstOrDefault(el => el.id == id);
        }

        /// <summary>
        /// In-memory overload that compares with ordinary string equality. Gives null when nothing
        /// matches.
        /// </summary>
        public static Employee ByUserName(this Employee[] employee, string username)
        {
            return employee.FirstOrDefault(el => el.userName == username);
        }

        public static ShortEmployee ToShortEmployee(this Employee employee)
        {
            // name here is only surname and name; patron and position are not copied, and
            // nameWithPosition stays unset.
            return new ShortEmployee
            {
                id = employee.id,
                name = employee.surname + ' ' + employee.name,
                userName = employee.userName,
                position_id = employee.position_id,
                treeKey = employee.treeKey,
                parent_id = employee.parent_id
            };
        }

        public static IQueryable<ShortEmployee> ToShortEmployes(this IQueryable<Employee> employees)
        {
            // Sorting by nameWithPosition orders by surname first, then name, then the position
            // name in parentheses, because the string starts in that order.
            return employees.Select(el => new ShortEmployee
            {
                 id = el.id,
                 name = el.surname + " " + el.name,
                 nameWithPosition = el.surname + " " + el.name+" ("+el.Position.name+")",
                 userName = el.userName,
                 position_id = el.position_id,
                 treeKey = el.treeKey,
                 parent_id = el.parent_id
            }).OrderBy(o => o.nameWithPosition);
        }

        public static IEnumerable<ShortEmployee> ToShortEmployes(this IEnumerable<Employee> employees)
        {
            // This in-memory overload puts only surname and name into nameWithPosition, leaves
            // name unset and sorts by that string.
            return employees.Select(el => new ShortEmployee
            {
                id = el.id,
                nameWithPosition = el.surname + ' ' + el.name,
                userName = el.userName,
                position_id = el.position_id,
                treeKey = el.treeKey,
                parent_id = el.parent_id
            }).OrderBy(o => o.nameWithPosition);
        }

        public static IEnumerable<ShortEmployee> GetAllEmployeesWithEmptyEmployee(this IQueryable<Employee> employees)
        {
            var allEmployee = employees.ToShortEmployes().ToList();
            // Inserting at index 0 after the list is built keeps the blank entry first, whatever
            // the sort order of the other rows.
            allEmployee.Insert(0, GetEmptyShortEmployee());

            return allEmployee;
        }

        // ReSharper disable once InconsistentNaming
        public static ShortEmployee GetEmptyShortEmployee()
        {
            // Only id 0 and an empty name are set; every other field keeps its default.
            return new ShortEmployee { id = 0, name = "" };
        }
    }
}
