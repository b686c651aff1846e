/*
 * Turns Kendo grid request parameters for the receivables hierarchy into typed values. These are
 * the hierarchy level from a group's field name, the agreement id from a chain of groups, and a
 * set of overdue categories from a list of strings. Field names are parsed into MdxHierarchies and
 * category strings into DelayCategory, so the request text must match those member names. The
 * resulting Filter is what SqlQueryMngr.PrepeareBuild turns into a WHERE clause.
 */
using System;
using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models.Reports;
using Dashboard.Models.Kendo;
using Dashboard.DAL;
using SystemExt;

namespace Dashboard.Helpers.Debitore
{
    public static class HierarhyParamsManager
    {
        public static MdxHierarchies GetDataType(KendoGroup selectGroup)
        {
            if (selectGroup == null)
            {
                throw new ArgumentNullException("Не указан параметр типа выбираемых данных в иерархии дебиторской задолженности (KendoGroup)");
            }
            return selectGroup.field.Parse<MdxHierarchies>();
        }

        /// <summary>
        /// возвращает агриментИД уровня "Документ" из последней группировки вида "Документ; ...; документ"
        /// </summary>
        public static int GetAgreementId(KendoGroupFilter[] groupIds, DashboardDB db) 
        {     
            // A null or empty list fails here, before the backward scan.
            if (groupIds == null || groupIds.Length == 0)
            {
                throw new ArgumentException("Не заданы значения для параметров группировки (groupId)");
            }
            // Scans from the last group backwards and returns the nearest Agreement group that has
            // an id.
            for (int i = groupIds.Length - 1; i >= 0; i--)
            {
                var current = groupIds[i];
                // Groups for other fields, and Agreement groups without an id, are skipped; for
                // [Agreement 5, Document, Agreement without id] the result is 5.
                if (current.field.Parse<MdxHierarchies>() == MdxHierarchies.Contact_Agreement)
                {
                    if (current.id.HasValue)
                    {
                        return current.id.Value;
                    }
                }
            }
            // Reached only when no Agreement group in the list carries an id.
            throw new Exception("Не найдена группа со значением параметра id договора");
        }

        public static Filter GetFilter(ActionStringFilter httpFilter)
        {
            return new Filter
            {
                 ExpiriedCategories = GetDelayCategories(httpFilter)
            };
        }

        private static DelayCategory[] GetDelayCategories(ActionStringFilter filter)
        {
            var delayCategories = new System.Collections.Generic.List<DelayCategory>();
            // A null filter or null type list gives an empty array, not null, so
            // SqlQueryMngr.PrepeareBuild can call Any() on it.
            if (filter != null && filter.ExpiriedTypes != null)
            {
                var categories = filter.ExpiriedTypes.Select(x => x.Parse<DelayCategory>());
                delayCategories.AddRange(categories);
            }
            return delayCategories.ToArray();
        }
    }

    /// <summary>
    /// Overdue categories that restrict the per-agreement document query; built by GetFilter or
    /// directly.
    /// </summary>
    public class Filter
    {
        public DelayCategory[] ExpiriedCategories { get; set; }

        public Filter() { }

        public Filter(DelayCategory[] expiredCategories)
        {
            ExpiriedCategories = expiredCategories;
        }
    }

    /// <summary>
    /// Raw request model: category names as strings, parsed by GetDelayCategories.
    /// </summary>
    public class ActionStringFilter
    {
        public string[] ExpiriedTypes { get; set; }
    }
}
