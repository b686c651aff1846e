/*
 * Declares the three debitor data sources and the single method every selector implements: four
 * quarter bounds in, JSON text out.
 */
using System;

namespace Dashboard.OLAP.DAL.DebitoreDataSelector
{
    public enum DebitoreSourceType { SQLDB, OLAP, EmptyData }
    public interface IDebitoreDataSelector
    {
        string GetDebitoreJson(DateTime firstDayOfQuarterPrevYear, DateTime lastDayOfQuarterPrevYear, DateTime firstDayOfQuarter, DateTime lastDayOfQuarter);
    }
}
