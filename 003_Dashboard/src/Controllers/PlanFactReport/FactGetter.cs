/*
 * Returns facts only. The skeleton gets "name" and zeroed "fact" keys and no plan keys, then the
 * OLAP facts are added in; employees the cube returns nothing for keep "0".
 */
using System;
using System.Collections.Generic;
using Dashboard.DB.Models;
using Microsoft.AnalysisServices.AdomdClient;
using SystemExt;
using OLAP.Mdx.Common;

namespace Dashboard.Controllers.PlanFactReport
{
    public class FactGetter : BasePlanFactGetter
    {
        public override Dictionary<int, Dictionary<string, string>> GetPlanFactInfo(int indicator, Employee[] employees, Range<DateTime> dateRange, PeriodType periodType, bool byPeriods)
        {
            var empVacant = GetEmployeesWithoutPlanFactByPeriods(employees, dateRange, periodType, byPeriods, false, true);
            AttachFacts(empVacant, indicator, employees, dateRange, periodType, byPeriods);
            return empVacant;
        }
    }
}
