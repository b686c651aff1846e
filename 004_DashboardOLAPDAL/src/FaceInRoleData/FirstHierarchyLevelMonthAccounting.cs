/*
 * Calendar accounting limited to a fixed set of region ids. Before the plans query runs, the
 * Contact_Region filter is replaced by the names of regions, read from the database, whose ids are
 * in that set. If the caller supplied region names, the result is narrowed to those names.
 */
using System;
using System.Linq;
using Dashboard.DB;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public class FirstHierarchyLevelMonthAccounting : CalendarMonthAccounting
    {
        private int[] _regionsIds;

        public FirstHierarchyLevelMonthAccounting(DateTime? date, int[] regionsIds) : base(date)
        {
            _regionsIds = regionsIds;
        }

        public override string GetPlansJson(System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>> filters = null)
        {
            if (filters == null)
            {
                // A null argument becomes an empty dictionary, so the region entry can be set
                // below.
                filters = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>>();
            }
            using (var db = Dashboard.DB.DashboardDB.Create())
            {
                System.Collections.Generic.IEnumerable<string> regions = null;
                if (filters.ContainsKey("Contact_Region"))
                {
                    var names = filters["Contact_Region"];
                    // An intersection of the caller's names and the allowed ids. For example,
                    // names {A, B} with allowed regions named {B, C} give {B}; no overlap gives an
                    // empty array.
                    regions = (from r in db.Regions where (names.Contains(r.name) && _regionsIds.Contains(r.id)) select r.name).ToArray();
                }
                else
                {
                    regions = (from r in db.Regions where (_regionsIds.Contains(r.id)) select r.name).ToArray();
                }
                    

                // A dictionary passed in by the caller is changed in place, and its Contact_Region
                // entry is overwritten.
                filters["Contact_Region"] = regions;
                return GetOlapPlans(filters);
            }
        }
    }
}
