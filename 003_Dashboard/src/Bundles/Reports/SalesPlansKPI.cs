/*
 * Declares the sales plans KPI bundle. Here the KPI grid and page scripts come first and the
 * shared utilization, date and report helpers follow, the reverse of the order in KSPlans.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesPlansKPI
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesPlansKPI",
            fileUrls = new[]
            {
                "~/Scripts/Reports/KPI/SalesPlansKPIGrid.js",
                "~/Scripts/Reports/KPI/SalesPlansKPI.js",
                "~/Scripts/kendo/kendoExt/utilizationReportFunction.js",
                "~/Scripts/Extentions/DateExt.js",
                "~/Scripts/Reports/_ReportHelper.js"
            }
        };
    }
}
