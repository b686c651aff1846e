/*
 * Declares a single-script bundle for the waffle chart control, exposed through the lowercase
 * class name waffleChart.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class waffleChart
    {
        public static readonly BundleNode Scripts = new BundleNode{
            Key = "~/bundles/waffleChart",
            fileUrls = new[]{
                "~/Scripts/Controls/waffleChart.js"
            }
        };
    }
}
