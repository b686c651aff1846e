/*
 * Loads five sales indicators per contact for one day by calling the stored procedure
 * FaceSalesByContacts with the date as @period, and maps its result columns through FillValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using LinqExtIn;

namespace Dashboard.ValidateCalculation.Sources
{
    class SourceSrez : BaseSource
    {
        private void SetSalesData(DateTime date)
        {
            // planSum is stored as Себестоимость, руб; contactCount fills the active points
            // indicator and delCount the delivery count.
            var mapping = new Dictionary<string, string>
                          {
                              {"delRub", "Отгрузка факт, руб"},
                              {"planSum", "Себестоимость, руб"},
                              {"delKg", "Отгрузка факт, кг"},
                              {"delCount", "Количество отгрузок, шт"},
                              {"contactCount", "Количество сработавших точек, шт"},
                          };
            var command = new MySqlCommand
                          {
                              CommandType = CommandType.StoredProcedure,
                              CommandText = "FaceSalesByContacts",
                              Parameters = {DataContextExt.GetSqlDateParametr("@period", date)}
                          };
            // This procedure names its contact column id_contact, unlike the contact_id used by
            // most other sources.
            FillValues(date, "id_contact", mapping, command);
        }

        protected override string[] Indicators
        {
            get
            {
                return new[]
                       {
                           "Отгрузка факт, руб",
                           "Отгрузка факт, кг",
                           "Количество отгрузок, шт",
                           "Количество сработавших точек, шт",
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
                // Reaches here only for exceptions outside the query; query errors are logged
                // inside FillValues.
                Logger.Error("Непредвиденная ошибка в SourceSrez: {0}", exception);
            }
        }
    }
}
