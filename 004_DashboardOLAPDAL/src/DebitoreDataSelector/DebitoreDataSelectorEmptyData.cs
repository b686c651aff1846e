/*
 * Implements the debitor selector by returning an empty string for any four dates; the factory
 * returns it when accounting is not calendar-month.
 */
using System;
using SystemExt;

namespace Dashboard.OLAP.DAL.DebitoreDataSelector
{
    class DebitoreDataSelectorEmptyData : IDebitoreDataSelector
    {
        public string GetDebitoreJson(DateTime firstDayOfQuarterPrevYear, DateTime lastDayOfQuarterPrevYear, DateTime firstDayOfQuarter, DateTime lastDayOfQuarter)
        {
            return "";
        }
    }
}
