/*
 * Returns plans and facts together. The skeleton is built first because both attach steps index
 * into its entries, and AttachFacts also parses the "0" it holds.
 */
using System;
using System.Collections.Generic;
using Dashboard.DB.Models;
using SystemExt;
using OLAP.Mdx.Common;

namespace Dashboard.Controllers.PlanFactReport
{
    public class PlanFactGetter : BasePlanFactGetter
    {
        public override Dictionary<int, Dictionary<string, string>> GetPlanFactInfo(int indicator, Employee[] employees, Range<DateTime> dateRange, PeriodType periodType, bool byPeriods)
        {
            var dictEmployeeMap = GetEmployeesWithoutPlanFactByPeriods(employees, dateRange, periodType, byPeriods, true, true);
            AttachPlans(dictEmployeeMap, indicator, employees, dateRange, periodType, byPeriods);
            AttachFacts(dictEmployeeMap, indicator, employees, dateRange, periodType, byPeriods);
            return dictEmployeeMap;
        }
    }
}
