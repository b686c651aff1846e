/*
 * Declares a single-file script bundle whose key matches its only script,
 * SalesIndicatorReportOLAPContactScript.js, in the Reports folder.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesIndicatorReportOLAPContactScript
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesIndicatorReportOLAPContactScript",
            fileUrls = new[]
            {
                "~/Scripts/Reports/SalesIndicatorReportOLAPContactScript.js"
            }
        };
    }
}
