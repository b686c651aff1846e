/*
 * Ends each period at the date that EndQuarter returns for the given date.
 */
using System;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public class ByQuarter : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            return date.EndQuarter();
        }
    }
}
