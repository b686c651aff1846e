// Stand-in for Kendo.Mvc (not served here): the paging, sorting and filtering a Kendo grid asks for.
using System.Collections.Generic;
using System.ComponentModel;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// What a grid asks of its data: page (from 1), page size (0: all rows), sort and filter.
    /// </summary>
    public class DataSourceRequest
    {
        /// <summary>
        /// An empty request: the first page, no paging, no sort.
        /// </summary>
        public DataSourceRequest()
        {
            Page = 1;
        }

        /// <summary>
        /// The page asked for, counted from 1.
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Rows per page; 0 gives every row.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// The sort, in order of precedence; null when the grid sent none.
        /// </summary>
        public IList<SortDescriptor> Sorts { get; set; }

        /// <summary>
        /// The filter; null when the grid sent none.
        /// </summary>
        internal FilterNode Filter { get; set; }
    }

    /// <summary>
    /// A field to sort by and its direction.
    /// </summary>
    public class SortDescriptor
    {
        /// <summary>
        /// The field, a property of the rows.
        /// </summary>
        public string Member { get; set; }

        /// <summary>
        /// Ascending or descending.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }
    }
}
