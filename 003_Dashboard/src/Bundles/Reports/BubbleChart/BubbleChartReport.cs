/*
 * Declares the bubble chart report bundle from four scripts in one folder: report, Kendo and
 * actions, with the main script listed last.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports.BubbleChart
{
    public static class BubbleChartReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/BubbleChartReport",
            fileUrls = new[]
            {
                "~/Scripts/Reports/BubbleChart/BubbleChartReport.js",
                "~/Scripts/Reports/BubbleChart/BubbleChartKendo.js",
                "~/Scripts/Reports/BubbleChart/BubbleChartActions.js",
                "~/Scripts/Reports/BubbleChart/BubbleChartMain.js"
            }
        };
    }
}
