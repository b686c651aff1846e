/*
 * Declares a single-file script bundle for TestDataChart.js, with a key matching the script's
 * name.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class TestDataChart
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/TestDataChart",
            fileUrls = new[]
            {
                "~/Scripts/Reports/TestDataChart.js",
            }
        };
    }
}
