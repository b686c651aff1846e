/*
 * Loads five sales indicators per contact for one day by calling the stored procedure
 * tst_SalesIndicatorContacts with the date as both @beginDate and @endDate, and maps its result
 * columns through FillValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using LinqExtIn;

namespace Dashboard.ValidateCalculation.Sources
{
    class SourceSalesIndicatorReport : BaseSource
    {
        private void SetSalesData(DateTime date)
        {
            // PlanSum is stored as Себестоимость, руб, so this source's cost comes from that
            // column; ContactsCount fills the active points indicator.
            var mapping = new Dictionary<string, string>
                          {
                              {"Sum", "Отгрузка факт, руб"},
                              {"PlanSum", "Себестоимость, руб"},
                              {"Weight", "Отгрузка факт, кг"},
                              {"DeliveryCount", "Количество отгрузок, шт"},
                              {"ContactsCount", "Количество сработавших точек, шт"}
                          };
            var command = new MySqlCommand
                          {
                              CommandType = CommandType.StoredProcedure,
                              Parameters =
                              {
                                  DataContextExt.GetSqlDateParametr("@beginDate", date),
                                  DataContextExt.GetSqlDateParametr("@endDate", date),
                              },
                              CommandText = "tst_SalesIndicatorContacts"
                          };
            // The procedure's contact column is contact_id; a failed query is logged inside
            // FillValues and leaves the indicators unfilled.
            FillValues(date, "contact_id", mapping, command);
        }

        /// <summary>
        /// Same five names as the mapping values above, so each column the procedure returns has an
        /// indicator in the provider.
        /// </summary>
        protected override string[] Indicators
        {
            get
            {
                return new[]
                {
                    "Отгрузка факт, руб",
                    "Отгрузка факт, кг",
                    "Количество отгрузок, шт",
                    "Себестоимость, руб",
                    "Количество сработавших точек, шт"
                };
            }
        }

        protected override void RecalculateData(DateTime date)
        {
            try
            {
                SetSalesData(date);
            }
            catch (Exception exception)
            {
                // Reaches here only for exceptions outside the query, such as a failed connection
                // open.
                Logger.Error("Непредвиденная ошибка в SourceSalesIndicatorReport: {0}", exception);
            }
        }
    }
}
