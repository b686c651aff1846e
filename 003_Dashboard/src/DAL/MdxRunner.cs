/*
 * Runs an MDX query on the server named by the "olap" connection string, first logging the query
 * text behind an optional prefix.
 */
using System.Configuration;
using NLog;
using Microsoft.AspNet.Identity.Owin;
using ServicesExt;
using SystemExt;
using Microsoft.AspNet.Identity;
using Microsoft.AnalysisServices.AdomdClient;
using Dashboard.OLAP.DAL;

namespace Dashboard.DAL
{
    public class MdxRunner
    {
        private static Logger logger = LogManager.GetLogger(typeof(MdxRunner).Name);

        /// <summary>
        /// Read once, when the class is first used; a missing "olap" entry makes that first use
        /// throw.
        /// </summary>
        private static readonly string _connectionString = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;

        public static CellSet Execute(string mdxQuery, string queryLogMessage = "")
        {
            logger.Info(queryLogMessage + mdxQuery);
            return MdxExecutor.RunMdx(mdxQuery, _connectionString);
        }
    }
}
