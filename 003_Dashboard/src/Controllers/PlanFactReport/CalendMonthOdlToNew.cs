/*
 * Two MonthByType variants that differ only in how a range is split into months: calendar months
 * through GetDatesByCalendersMonths and production months through GetDatesByProductionMonths.
 */
using System;
using System.Collections.Generic;
using DashboardModels.Models.KPI;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public class CalendarMonth : MonthByType
    {
        public override Dictionary<DateTime, Tuple<DateTime, int>> GetDatesMonths(Range<DateTime> date)
        {
            return date.GetDatesByCalendersMonths();
        }
    }

    public class ProductionMonth : MonthByType
    {
        public override Dictionary<DateTime, Tuple<DateTime, int>> GetDatesMonths(Range<DateTime> date)
        {
            return date.GetDatesByProductionMonths();
        }
    }
}
