/*
 * Declares a bundle that pairs the shared _ReportHelper script, which several report bundles also
 * include, with selectPeriods.js.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class ReportHelper
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/ReportHelper",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/Reports/selectPeriods.js"
            }
        };
    }
}
