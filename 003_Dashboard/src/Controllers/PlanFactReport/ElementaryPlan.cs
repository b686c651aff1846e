/*
 * One piece of a range within one month: start date, days covered and the plan's daily rate.
 */
using System;

namespace Dashboard.Controllers.PlanFactReport
{
    public class ElementaryPlan
    {
        public DateTime Date { get; set; }
        public decimal PlanByDay { get; set; }
        public int CountDayInThisPeriod { get; set; }
    }
}
