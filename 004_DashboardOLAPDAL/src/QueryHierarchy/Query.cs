/*
 * Abstract base that holds a query title and body text; subclasses implement GetResult to turn a
 * connection string into a result string.
 */
namespace Dashboard.OLAP.DAL.QueryHierarchy
{
    public abstract class Query 
    {
        public string QueryTitle { get; set; }

        public string QueryBody { get; set; }

        protected Query(string title, string body)
        {
            QueryTitle = title;
            QueryBody = body;
        }

        public abstract string GetResult(string olapConnection);
    }
}
