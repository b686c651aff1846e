/*
 * Declares a single-file script bundle for TestDataReportScript.js, with a key matching the
 * script's name.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class TestDataReportScript
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/TestDataReportScript",
            fileUrls = new[]
            {
                "~/Scripts/Reports/TestDataReportScript.js",
            }
        };
    }
}
