/*
 * Copies a Kendo DataSourceResult's data, total, aggregates and errors into a subclass adding
 * pageNumber, which the constructor leaves at zero.
 */
using Kendo.Mvc.UI;

namespace Dashboard.Extensions
{
    public class DataSourceResultExt : DataSourceResult
    {
        public int pageNumber { get; set; }

        public DataSourceResultExt(DataSourceResult dataSourceResult)
        {
            this.Data = dataSourceResult.Data;
            this.Total = dataSourceResult.Total;
            this.AggregateResults = dataSourceResult.AggregateResults;
            this.Errors = dataSourceResult.Errors;
        }
    }
}
