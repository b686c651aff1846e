/*
 * Declares the DebitoreReport script bundle: the shared _ReportHelper and KendoGridBuider scripts
 * first, then the DebitoreGrid page script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class DebitoreReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/DebitoreReport",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/DebitoreGrid.js"
            }
        };
    }
}
