/*
 * Filters correction rows to a detection-date range, inclusive at both ends; an endDate at
 * midnight leaves out later times on that same day.
 */
using System;
using System.Linq;
using Dashboard.DB.Models.Reports;

namespace Dashboard.DB.Models.ModelExt
{
    public static class CorrectDataGridExt
    {
        public static IQueryable<CorrectData> ByPeriod(this IQueryable<CorrectData> correctData, DateTime startDate, DateTime endDate)
        {
            return (from cd in correctData
                    where cd.DetectionDate >= startDate
                    where cd.DetectionDate <= endDate
                    select cd);
        }
    }
}
