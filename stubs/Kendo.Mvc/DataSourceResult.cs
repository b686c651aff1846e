// Stand-in for Kendo.Mvc (not served here): the rows of one page and the number of rows in all pages, as a grid reads them.
using System.Collections;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// The answer to a grid: the rows of the page asked for and the total count after filtering.
    /// </summary>
    public class DataSourceResult
    {
        /// <summary>
        /// The rows of the page.
        /// </summary>
        public IEnumerable Data { get; set; }

        /// <summary>
        /// Number of rows that pass the filter, on all pages.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Aggregates of the rows; none are computed here.
        /// </summary>
        public IEnumerable AggregateResults { get; set; }

        /// <summary>
        /// Errors to show in the grid.
        /// </summary>
        public object Errors { get; set; }
    }
}
