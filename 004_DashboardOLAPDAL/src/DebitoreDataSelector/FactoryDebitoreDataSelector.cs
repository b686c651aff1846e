/*
 * Picks the debitor data source from the calendar-month flag: true gives the SQL selector and
 * false gives the empty one. The private overload creates a new instance on each call for any of
 * the three DebitoreSourceType values.
 */
using System;

namespace Dashboard.OLAP.DAL.DebitoreDataSelector
{
    public class FactoryDebitoreDataSelector
    {
        /// <summary>
        /// Of the three sources, this public entry point only ever yields the SQL or the empty
        /// selector.
        /// </summary>
        public static IDebitoreDataSelector GetDebitoreDataSelector(bool isCalendarMonthAccounting)
        {
            if (isCalendarMonthAccounting)
            {
                return GetDebitoreDataSelector(DebitoreSourceType.SQLDB);
            }
            return GetDebitoreDataSelector(DebitoreSourceType.EmptyData);
        }

        // Получить IDebitoreDataSelector по источнику данных
        private static IDebitoreDataSelector GetDebitoreDataSelector(DebitoreSourceType sourceType)
        {
            IDebitoreDataSelector debitoreDataSelector = null;
            switch (sourceType)
            {
                case DebitoreSourceType.SQLDB:
                    debitoreDataSelector = new DebitoreDataSelectorSQL();
                    break;
                case DebitoreSourceType.OLAP:
                    debitoreDataSelector = new DebitoreDataSelectorOLAP();
                    break;
                case DebitoreSourceType.EmptyData:
                    debitoreDataSelector = new DebitoreDataSelectorEmptyData();
                    break;
                default:
                    // Reached only for a value outside the three enum members, for example an
                    // integer cast to DebitoreSourceType.
                    throw new ArgumentException($"Неожиданный DebitoreSourceType:{sourceType}");
            }
            return debitoreDataSelector;
        }
    }
}
