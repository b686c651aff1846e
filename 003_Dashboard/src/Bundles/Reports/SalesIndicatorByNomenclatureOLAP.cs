/*
 * Declares the OLAP variant of the sales indicators by nomenclature bundle: the shared report
 * helper and grid builder, then the OLAP nomenclature grid.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesIndicatorByNomenclatureOLAP
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesIndicatorByNomenclatureOLAP",
            fileUrls = new[]
            {
                "~/Scripts/Reports/_ReportHelper.js",
                "~/Scripts/kendo/kendoExt/KendoGridBuider.js",
                "~/Scripts/Reports/NomenclatureGridOLAP.js"
            }
        };
    }
}
