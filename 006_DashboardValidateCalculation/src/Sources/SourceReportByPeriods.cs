/*
 * Loads five sales indicators for one day from the stored procedure rpt_ByPeriods, calling it once
 * per indicator. Each call passes the same date as @beginDate and @endDate, together with the
 * indicator's ByPeriodIndicators code as @indicator. FillValuesJson then stores each call's rows
 * under the matching indicator name.
 */
using Dashboard.OLAP.DAL;
using LinqExtIn;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace Dashboard.ValidateCalculation.Sources
{
    class SourceReportByPeriods : BaseSource
    {
        public void SetSalesData(DateTime date)
        {
            // Keys are ByPeriodIndicators values cast to int and sent as @indicator; values are
            // the names the results are stored under, each also listed in Indicators. Adding the
            // same code twice would make Add throw.
            var indicatorNamesByWebServiceName = new Dictionary<int, string>();
                indicatorNamesByWebServiceName.Add((int)ByPeriodIndicators.sumPrice, "Отгрузка факт, руб");
                indicatorNamesByWebServiceName.Add((int)ByPeriodIndicators.weight, "Отгрузка факт, кг");
                indicatorNamesByWebServiceName.Add((int)ByPeriodIndicators.DeliveryCount, "Количество отгрузок, шт");
                indicatorNamesByWebServiceName.Add((int)ByPeriodIndicators.DeliveryTT, "Количество сработавших точек, шт");
                indicatorNamesByWebServiceName.Add((int)ByPeriodIndicators.Cost, "Себестоимость, руб");
            foreach (var indicatorNamePair in indicatorNamesByWebServiceName)
            {
                // A new command is built for each indicator because FillValuesJson binds it to its
                // own connection.
                var command = new MySqlCommand
                              {
                                  CommandType = CommandType.StoredProcedure,
                                  Parameters =
                                  {
                                      DataContextExt.GetSqlDateParametr("@beginDate", date),
                                      DataContextExt.GetSqlDateParametr("@endDate", date),
                                      new MySqlParameter("@period", MySqlDbType.Int64),
                                      new MySqlParameter("@indicator", indicatorNamePair.Key)
                                  },
                                  CommandText = "rpt_ByPeriods"
                              };
                // A failed query for one indicator is logged inside FillValuesJson and the loop
                // goes on to the next, so the other indicators can still be filled.
                FillValuesJson(date, indicatorNamePair.Value, command);
            }
        }

        protected override string[] Indicators
        {
            get
            {
                return new[]
                       {
                           "Отгрузка факт, руб", "Отгрузка факт, кг",
                           "Количество отгрузок, шт", "Количество сработавших точек, шт",
                           "Себестоимость, руб",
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
                Logger.Error("Непредвиденная ошибка в SourceReportByPeriods: {0}", exception);
            }
        }
    }
}
