/*
 * Declares a single-file script bundle for TestDataGrid.js, taken from the Reports scripts folder.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class TestDataGrid
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/TestDataGrid",
            fileUrls = new string[]
            {
                "~/Scripts/Reports/TestDataGrid.js",
            }
        };
    }
}
