/*
 * Declares a single-file bundle holding only the saved BCG grid script, without the other
 * BCGReport scripts.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SavedBCGReport
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SavedBCGReport",
            fileUrls = new[]
            {
                "~/Scripts/Reports/SavedBCGInitialDataGrid.js"
            }
        };
    }
}
