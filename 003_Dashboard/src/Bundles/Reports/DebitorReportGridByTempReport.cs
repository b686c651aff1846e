/*
 * Declares a single-file script bundle whose key matches the name of its only script,
 * DebitorReportGridByTempReport.js.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class DebitorReportGridByTempReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/DebitorReportGridByTempReport",
            fileUrls = new[]
            {
                "~/Scripts/DebitorReportGridByTempReport.js",
            }
        };
    }
}
