/*
 * Abstract base whose only method maps a date range to per-month entries of a date and a day
 * count.
 */
using System;
using System.Collections.Generic;
using DashboardModels.Models.KPI;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public abstract class MonthByType 
    {
        public abstract Dictionary<DateTime, Tuple<DateTime, int>> GetDatesMonths(Range<DateTime> date);
    }
}
