/*
 * Ends each period at the date that EndHalfYear returns for the given date.
 */
using System;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public class ByHalfYear : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            return date.EndHalfYear();
        }
    }
}
