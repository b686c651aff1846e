/*
 * Declares the sales indicators by nomenclature bundle: the shared report helper and grid builder,
 * then the nomenclature grid script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesIndicatorByNomenclature
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesIndicatorByNomenclature",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/NomenclatureGrid.js"
            }
        };
    }
}
