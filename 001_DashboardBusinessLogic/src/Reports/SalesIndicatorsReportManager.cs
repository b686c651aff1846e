/*
 * Runs four stored procedures for the sales indicators report, each taking begin and end date
 * parameters built by the same helper. Two of them also take a contact or good id. Every method
 * materializes results with ToArray, so the query runs at call time. The two delivery methods sort
 * by Date, newest first, while the contact and nomenclature lists keep the order the procedure
 * returns.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models.Reports;
using LinqExtIn;


namespace Dashboard.BusinessLogic.Reports
{
    public class SalesIndicatorsReportManager
    {
        /// <summary>
        /// Set only by the constructor, and shared by all queries.
        /// </summary>
        DashboardDB Db { get; set; }

        public SalesIndicatorsReportManager(DashboardDB db)
        {
            Db = db;            
        }

        public IEnumerable<SalesIndicatorsView> SalesIndicatorsViews(DateTime beginDate,DateTime endDate, int contact_id)
        {
            MySqlParameter beginSqlDateParam = DataContextExt.GetSqlDateParametr("@beginDate", beginDate);
            MySqlParameter endSqlDateParam = DataContextExt.GetSqlDateParametr("@endDate", endDate);

             var indicatorsView =
                Db.Database.SqlQuery<SalesIndicatorsView>("CALL [dsh_SalesIndicatorContactDeliveries](@beginDate, @endDate, @contact_id)",
                                           beginSqlDateParam, endSqlDateParam, new MySqlParameter("@contact_id", contact_id)).ToArray();


             return indicatorsView.OrderByDescending(o => o.Date);

        }

        /// <summary>
        /// Same shape as SalesIndicatorsViews, but it goes through another procedure keyed by
        /// good_id.
        /// </summary>
        public IEnumerable<SalesIndicatorsView> GetSalesIndicatorNomenclatureDeliveries(DateTime beginDate, DateTime endDate, int good_id)
        {
            MySqlParameter beginSqlDateParam = DataContextExt.GetSqlDateParametr("@beginDate", beginDate);
            MySqlParameter endSqlDateParam = DataContextExt.GetSqlDateParametr("@endDate", endDate);

            var indicatorsView =
               Db.Database.SqlQuery<SalesIndicatorsView>("CALL [dsh_SalesIndicatorNomenclatureDeliveries](@beginDate, @endDate, @good_id)",
                                          beginSqlDateParam, endSqlDateParam, new MySqlParameter("@good_id", good_id)).ToArray();


            return indicatorsView.OrderByDescending(o => o.Date);

        }

        /// <summary>
        /// Unsorted; the caller gets the procedure's own order.
        /// </summary>
        public IEnumerable<SalesIndicatorContactView> GetContactViewsByDate(DateTime beginDate,DateTime endDate)
        {
            MySqlParameter beginSqlDateParam = DataContextExt.GetSqlDateParametr("@beginDate", beginDate);
            MySqlParameter endSqlDateParam = DataContextExt.GetSqlDateParametr("@endDate", endDate);

            return
                Db.Database.SqlQuery<SalesIndicatorContactView>("CALL [dsh_SalesIndicatorContacts](@beginDate, @endDate)",
                                      beginSqlDateParam, endSqlDateParam).ToArray();    
        }

        public IEnumerable<SalesIndicatorsNomenclatureView> GetNomenclatureViewsByDate(DateTime beginDate, DateTime endDate)
        {
            MySqlParameter beginSqlDateParam = DataContextExt.GetSqlDateParametr("@beginDate", beginDate);
            MySqlParameter endSqlDateParam = DataContextExt.GetSqlDateParametr("@endDate", endDate);
            return
                Db.Database.SqlQuery<SalesIndicatorsNomenclatureView>(
                    "CALL [dsh_SalesIndicatorNomenclature](@beginDate, @endDate)", beginSqlDateParam, endSqlDateParam).
                    ToArray();
        }

    }
}
