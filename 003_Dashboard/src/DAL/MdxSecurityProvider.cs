/*
 * Builds the per-user data restrictions applied to MDX queries. Stored filters, each a user,
 * hierarchy id and value id, are matched against a combined list of named values drawn from
 * several tables. Each value in that list is tagged with its hierarchy id. The matching names are
 * paired with the hierarchy's MDX name and turned into value elements. A single-user request
 * throws when the user has no filters and none of four listed roles, while the multi-user overload
 * skips that check. The value list is also exposed whole, or for one hierarchy through a stored
 * procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Core.Web.Security.Principal;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using Dashboard.OLAP.DAL.FaceInRoleData;
using Dashboard.OLAP.DAL.Security;
using Dashboard.OLAP.Mdx;
using Kendo.Mvc.Extensions;
using ServicesExt;
using SystemExt;
using OLAP.Mdx.MdxElements;

namespace Dashboard.DAL
{
    public class MdxSecurityProvider : IMdxSecurityProvider
    {
        public IEnumerable<MdxValueElement> GetSecurityFilters(string username)
        {
            using (var db = DashboardDB.Create())
            {
                var filters = db.mdxFilters.ByUserName(username);                
                // Users holding any of the four listed roles pass even with no filters, and for
                // them an empty filter set yields no elements; anyone else without filters gets
                // the exception with the user name in its message.
                if ( !Roles(username).Any(el => el == "Administrator" || el == "Director" || el == "SmallAdmin" || el == "Accountant") && !filters.Any())                
                    throw new EnableUserViewException($"Для пользователя {username} не предоставлены права доступа к данным. Обратитесь к администратору");

                // AdditionalWhere finishes its joins with ToArray, so every database read ends
                // before the using block disposes db.
                return AdditionalWhere(db, filters);
            }
        }

        private static IQueryable<string> Roles(string username)
        {
            var context = ApplicationDbContext.Create();
            // User names are compared in lower case on both sides, so "Admin" and "ADMIN" reach
            // the same account's role links.
            var selectRoles = context.Users.Where(el => el.UserName.ToLower() == username.ToLower()).SelectMany(el => el.Roles);
            
            // Joins the user's role links to the Roles table to return role names instead of ids;
            // the query is not run until the caller enumerates it, and a user with no roles yields
            // an empty sequence.
            var allRoles = 
                context.Roles
                    .Join(
                        selectRoles,
                            r => r.Id, 
                            ur => ur.RoleId,
                            (r, ur) => r.Name
                        );
            return allRoles;            
        }
        
        /// <summary>
        /// Collects the selectable values from nine sources, each row tagged with its hierarchy, so
        /// a filter can be looked up by the pair of hierarchy id and value id. Union drops rows
        /// identical in all three fields, and the result is sorted by name.
        /// </summary>
        public IEnumerable<MdxHierarchyValueView> GetMdxSecuriryValue(DashboardDB db)
        {                       
            // The three contact-level hierarchies all read the FirstLevels table; only the
            // hierarchy id placed on each row differs.
            var hierarchys7 = GetHierarchyLevels(db, (int)MdxHierarchies.Contact_FirstLevel);
            var hierarchys14 = GetHierarchyLevels(db, (int)MdxHierarchies.Contact_SecondLevel);
            var hierarchys15 = GetHierarchyLevels(db, (int)MdxHierarchies.Contact_ThirdLevel);
            var hierarchys8 = GetUsers(db);            
            var hierarchys9 = GetEmployees(db);
            var hierarchys10 = GetRegions(db);            
            var hierarchys13 = GetContactGroups(db);            
            var hierarchys6 = GetGoods(db);
            var hierarchys3 = GetGroupNMK(db);


            return hierarchys7.Union(hierarchys14).Union(hierarchys15).Union(hierarchys8).Union(hierarchys9).Union(hierarchys10)
                .Union(hierarchys13).Union(hierarchys6).Union(hierarchys3).OrderBy(el => el.name);                       
        }

        public IQueryable<MdxHierarchyValueView> GetMdxSecuriryValueByHierarchyId(DashboardDB db, int hierarchyId)
        {
            // Runs the stored procedure dsh_GetMdxFilters with the id bound as a parameter.
            // AsQueryable only wraps the raw query, so any further LINQ on the result is evaluated
            // in memory, not translated to SQL.
            var result = db.Database.SqlQuery<MdxHierarchyValueView>("CALL dsh_GetMdxFilters(@hierarchyId)", new MySqlConnector.MySqlParameter("hierarchyId", hierarchyId));
            return result.AsQueryable();
        }

        private IQueryable<MdxHierarchyValueView> GetHierarchyLevels(DashboardDB db, int hierarchyId)
        {
            return db.FirstLevels.Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = hierarchyId,
                                                    id = el.id,
                                                    name = el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetUsers(DashboardDB db)
        {
            return db.MainManagers.Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Contact_MainManager,
                                                    id = el.id,
                                                    name = el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetEmployees(DashboardDB db)
        {
            return db.Ent_Employees.Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Contact_Manager,
                                                    id = el.id,
                                                    name = el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetRegions (DashboardDB db)
        {
            return db.Regions.Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Contact_Region,
                                                    id = el.id,
                                                    name = el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetGroupNMK (DashboardDB db)
        {
            return db.GroupNMK.Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Good_GroupNMK,
                                                    id = el.id,
                                                    name = el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetContactGroups(DashboardDB db)
        {
            // The display name is the group key and name joined by a space, e.g. key 01 and name
            // Retail give "01 Retail". The treeKey order does not survive, because
            // GetMdxSecuriryValue re-sorts everything by name.
            return db.Contact_Groups.OrderBy(g => g.treeKey).Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Contact_Group,
                                                    id = el.id,
                                                    name = el.key + " " + el.name
                                                });
        }

        private IQueryable<MdxHierarchyValueView> GetGoods(DashboardDB db)
        {
            // Goods take their value id from id_good rather than id, which is what stored filters
            // for Good_name must hold.
            return db.Goods.OrderBy(g => g.name).Select(el => new MdxHierarchyValueView
                                                {
                                                    hierarchyId = (int)MdxHierarchies.Good_name,
                                                    id = el.id_good,
                                                    name = el.name
                                                });
        }
        
        public IEnumerable<MdxValueElement> GetSecurityFilters(IEnumerable<string> usernames)
        {
            using (var db = DashboardDB.Create())
            {
                // There is no role check here. If no listed user has filters, or the list is
                // empty, the result is simply empty. Contains on the list becomes a membership
                // test inside the query.
                var filters = db.mdxFilters.Where(el => usernames.Contains(el.userName));
                return AdditionalWhere(db, filters);
            }
        }

        /// <summary>
        /// Turns stored filters into MDX member values: each filter is matched to its value on both
        /// hierarchy and value id, and then the hierarchy's MDX name is attached; a value repeated in one
        /// hierarchy (filters of several users) is kept once per hierarchy. The filters are read
        /// first: the join's own query can't run on the connection while their reader is open.
        /// </summary>
        public IEnumerable<MdxValueElement> AdditionalWhere(DashboardDB db, IEnumerable<MdxFilter> mdxFilters)
        {
            var mdxHierarchyView = GetMdxSecuriryValue(db);
            var values =
                mdxFilters.ToArray().Join(
                    mdxHierarchyView,
                        el => new { hierarchyValueId = el.hierarchyValueId, hierarchyId = el.hierarchyId },
                        el => new { hierarchyValueId = el.id, hierarchyId = el.hierarchyId },
                        (filter, value) => new { mdxHierarchyValues = value.name, hierarchyId = value.hierarchyId })
                        .GroupBy(g => new { g.mdxHierarchyValues, g.hierarchyId })
                        .Select(g => new { mdxHierarchyValues = g.Key.mdxHierarchyValues, hierarchyId = g.Key.hierarchyId })
                        .Join(
                            db.MdxHierarchy,
                            el => el.hierarchyId,
                            el => el.id,
                            (value, hierarchy) => new { mdxName = hierarchy.mdxName, mdxHierarchyValues = value.mdxHierarchyValues }
                            ).ToArray();

            // The map comes from the container on each call. Map turns the stored MDX hierarchy
            // name into the hierarchy each element is built on.
            var hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();            
            // This Select is deferred. Mapping and element creation run only when the caller
            // enumerates, and they use just the array already read.
            return values.Select(el => new global::OLAP.Mdx.MdxElements.MdxHierarchy(hierarhyMap.Map(el.mdxName)).Value(el.mdxHierarchyValues));            
        }
    }
}
