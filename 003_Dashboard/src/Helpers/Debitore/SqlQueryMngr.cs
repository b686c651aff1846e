/*
 * Produces a receivables report as a JSON string from MySQL by filling placeholders in fixed SQL
 * templates from DebitoreSqlQuery. A caller first picks a template with a PrepeareBuild overload:
 * all agreements, or the documents of one agreement, optionally limited to overdue categories.
 * Build then inserts the date and runs the query. The result is the "jsontext" column of the first
 * row returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MySqlConnector;
using System.Configuration;
using Dashboard.DB.Models.Reports;
using SystemExt;

namespace Dashboard.Helpers.Debitore
{
    public class SqlQueryMngr
    {
        public string SqlQuery { get; set; }
        private string _sqlQueryAllContragent = DebitoreSqlQuery.AllAgreements;
        private string _sqlQueryByDocument = DebitoreSqlQuery.Document;
        /// <summary>
        /// DelayCategory - поля задержек в бд
        /// </summary>
        private Dictionary<DelayCategory, string> _DBExpiredFieldAlias = new Dictionary<DelayCategory, string>
        {
            {DelayCategory.Debitore0Days, "LimitDebitore"},
            {DelayCategory.Debitore7Days, "Debitore7Days"},
            {DelayCategory.Debitore14Days, "Debitore14Days"},
            {DelayCategory.Debitore21Days, "Debitore21Days"},
            {DelayCategory.Debitore28Days, "Debitore28Days"},
            {DelayCategory.DebitoreMoreThen28Days, "DebitoreMoreThen28Days"}
        };
        public string Build(DateTime calculateDate)
        {
            // PrepeareBuild must run before each Build, because SqlQuery is overwritten with the
            // dated text and no <calculateDate> placeholder is left for a second call.
            SqlQuery = SetDateToQuery(calculateDate); 
            return ExecutedQuery();
        }

        public void PrepeareBuild()
        {
            SqlQuery = _sqlQueryAllContragent;
        }

        public void PrepeareBuild(int agreementId, Filter filter)
        {
            // A filter with categories yields e.g. "WHERE Debitore7Days!=0 OR Debitore14Days!=0"; each
            // category must have an alias in the dictionary or the lookup throws.
            string strFilter = filter != null && filter.ExpiriedCategories.Any() ? "WHERE " + string.Join(" OR ", filter.ExpiriedCategories.Select(dc => _DBExpiredFieldAlias[dc] + "!=0")) : "";
            // The agreement id goes in as its decimal text; with no categories the placeholder
            // becomes "", so the query has no WHERE clause.
            SqlQuery = _sqlQueryByDocument.Replace("<agreementId>", agreementId.ToString()).Replace("<ExpiredConditionalDays>", strFilter);
        }

        private string ExecutedQuery()
        {
            // An empty query returns null without opening a connection.
            if (string.IsNullOrEmpty(SqlQuery))
            {
                return null;
            }
            string jsonString = null;

            using (MySqlConnection connection = new MySqlConnection(Configuration.DashboardConnection))
            {
                using (MySqlCommand command = new MySqlCommand(SqlQuery, connection))
                {
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read; with no rows the result stays null.
                        if (reader.Read())
                        {
                            // A database NULL becomes an empty string here, not null.
                            jsonString = reader["jsontext"].ToString();
                        }
                    }
                }
            }
            return jsonString;
        }

        private string SetDateToQuery(DateTime calculateDate)
        {
            // The template receives the day after calculateDate; for example, the last day of a
            // month becomes the first day of the next.
            calculateDate = calculateDate.AddDays(1);
            return SqlQuery.Replace("<calculateDate>", calculateDate.DateToString());
        }
    }
}
