/*
 * Declares the OLAP variant of the by-periods analysis bundle: the shared KendoGridBuider grid
 * builder, then the OLAP page script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class AnalizeByPeriodsOLAP
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/AnalizeByPeriodsOLAP",
            fileUrls = new[]
            {
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/AnalizeByPeriodsOLAP.js"
            }
        };
    }
}
