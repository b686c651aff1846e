/*
 * Declares the KS plans bundle. It combines utilization functions, date extensions, the report
 * helper and the grid builder with the KPI grid and the calendar month control, which PlanGrid
 * also uses.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class KSPlans
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/KSPlans",
            fileUrls = new[]
            {
                "~/Scripts/kendo/kendoExt/utilizationReportFunction.js",
                "~/Scripts/Extentions/DateExt.js",
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/KPI/KSPlansKPIGrid.js",
                "~/Scripts/Reports/Plans/CalendarMonthControl.js"
            }
        };
    }
}
