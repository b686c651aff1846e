/*
 * Declares the OLAP variant of the report-by-periods bundle: the shared KendoGridBuider grid
 * builder, then the OLAP page script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class ReportByPeriodsOLAP
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/ReportByPeriodsOLAP",
            fileUrls = new[]
            {
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/ReportByPeriodsOLAP.js"
            }
        };
    }
}
