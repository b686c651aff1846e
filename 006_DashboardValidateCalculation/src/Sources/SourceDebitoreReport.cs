/*
 * Loads the three debt indicators per contact for one day by calling the stored procedure
 * tst_ContactsDebitReports with the date as @byDate and mapping its AllSum, debtSum and from8
 * columns through FillValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using LinqExtIn;

namespace Dashboard.ValidateCalculation.Sources
{
    class SourceDebitoreReport : BaseSource
    {
        private void SetDebitData(DateTime date)
        {
            var mapping = new Dictionary<string, string>
                          {
                                {"AllSum", "Задолженность, руб"},
                                {"debtSum", "Просроченная задолженность, руб"},
                                {"from8", "Просроченная задолженность от 8 дней, руб"},
                          };
            var command = new MySqlCommand
                          {
                              CommandType = CommandType.StoredProcedure,
                              CommandText = "tst_ContactsDebitReports",
                              Parameters = { DataContextExt.GetSqlDateParametr("@byDate", date)}
                          };
            // The procedure's contact column is contact_id; query errors are logged inside
            // FillValues and leave these indicators unfilled.
            FillValues(date, "contact_id", mapping, command);
        }

        protected override string[] Indicators
        {
            get { return new[] { "Задолженность, руб", "Просроченная задолженность, руб", "Просроченная задолженность от 8 дней, руб" }; }
        }

        protected override void RecalculateData(DateTime date)
        {
            try
            {
                SetDebitData(date);
            }
            catch (Exception exception)
            {
                // Reaches here only for exceptions outside the query itself, such as a failed
                // connection open.
                Logger.Error("Непредвиденная ошибка: {0} Debitore", exception);
            }
        }
    }
}
