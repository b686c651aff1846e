/*
 * Ends a period on the last day of the date's month: 15 Mar gives 1 Apr minus a day, 31 Mar.
 */
using System;

namespace Dashboard.Controllers.PlanFactReport
{
    public class ByCalendarMonth : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            date = date.AddMonths(1);
            return new DateTime(date.Year, date.Month, 1).AddDays(-1);
        }
    }
}
