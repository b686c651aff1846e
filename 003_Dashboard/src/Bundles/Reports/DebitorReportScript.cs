/*
 * Declares a single-file script bundle for DebitorReportScript.js, taken from the Scripts root
 * instead of the Reports folder.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class DebitorReportScript
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/DebitorReportScript",
            fileUrls = new[]
            {
                "~/Scripts/DebitorReportScript.js",
            }
        };
    }
}
