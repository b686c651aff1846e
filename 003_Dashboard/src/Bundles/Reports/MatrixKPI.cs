/*
 * Declares the KPI matrix bundle, with the grid script listed ahead of the page script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class MatrixKPI
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/MatrixKPI",
            fileUrls = new[]
            {
                "~/Scripts/Reports/MatrixKPIGrid.js",
                "~/Scripts/Reports/MatrixKPI.js"
            }
        };
    }
}
