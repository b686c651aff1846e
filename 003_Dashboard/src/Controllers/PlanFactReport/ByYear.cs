/*
 * Ends each period at the date that EndYear returns for the given date.
 */
using System;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public class ByYear : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            return date.EndYear();
        }
    }
}
