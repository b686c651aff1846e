/*
 * Declares the OLAP variant of the DebitoreReport bundle. It adds a Kendo data source extension
 * and lists the OLAP grid script before the OLAP page script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class DebitoreReportOlap
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/DebitoreReportOlap",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/kendo/kendoExt/KendoDebitoreDataSource.js",
                "~/Scripts/Reports/DebitoreReportOlapGrid.js",
                "~/Scripts/Reports/DebitoreReportOlap.js"
            }
        };
    }
}
