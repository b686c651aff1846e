/*
 * Declares the OLAP variant of the sales indicators by contact bundle: the shared report helper
 * and grid builder, then the OLAP contact grid.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesIndicatorByContactOLAP
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesIndicatorByContactOLAP",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/SalesIndicatorsGridByContactOLAP.js"
            }
        };
    }

}
