/*
 * Declares the sales indicators by contact bundle: the shared report helper and grid builder, then
 * the contact grid script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesIndicatorByContact
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesIndicatorByContact",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/SalesIndicatorsGridByContact.js"
            }
        };
    }

}
