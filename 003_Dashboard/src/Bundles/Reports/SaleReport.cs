/*
 * Declares the sales report bundle: the helper and the grid builder, then ReportByPeriods.js (the
 * ReportByPeriods bundle's page script), then its own SalesGrid script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SaleReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SaleReport",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/ReportByPeriods.js",
                "~/Scripts/Reports/SalesGrid.js"
            }
        };
    }
}
