/*
 * Returns plans only: the skeleton gets "name" and zeroed "plan" keys, then AttachPlans overwrites
 * them with rounded plan values in invariant-culture form.
 */
using System;
using System.Collections.Generic;
using Dashboard.DB.Models;
using SystemExt;
using OLAP.Mdx.Common;

/*
 * Реализация для кэлендарных месяцев : План. 
 */

namespace Dashboard.Controllers.PlanFactReport
{
    public class PlanGetter : BasePlanFactGetter
    {
        public override Dictionary<int, Dictionary<string, string>> GetPlanFactInfo(int indicator, Employee[] employees, Range<DateTime> dateRange, PeriodType periodType, bool byPeriods)
        {
            var empVacant = GetEmployeesWithoutPlanFactByPeriods(employees, dateRange, periodType, byPeriods, true, false);
            AttachPlans(empVacant, indicator, employees, dateRange, periodType, byPeriods);
            return empVacant;
        }
    }
}
