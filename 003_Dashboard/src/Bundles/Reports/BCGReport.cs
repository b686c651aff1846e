/*
 * Declares the BCG report script bundle of three files: initial data, its grid, then the matrix
 * script, in that order.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class BCGReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/BCGReport",
            fileUrls = new[]
            {
                "~/Scripts/Reports/BCGInitialData.js",
                "~/Scripts/Reports/BCGInitialDataGrid.js",
                "~/Scripts/Reports/BCGMatrix.js"
            }
        };
    }
}
