/*
 * Declares the general statement bundle: its page script, followed by a copy of kendo.all.min.js
 * from a different folder than the kendo bundle's.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class GeneralStatementScript
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/GeneralStatementScript",
            fileUrls = new[]
            {
                "~/Scripts/Reports/GeneralStatement/GeneralStatementScript.js",
                "~/Scripts/kendo/2017/kendo.all.min.js",
            }
        };
    }
}
