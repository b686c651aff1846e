/*
 * Declares the KPI variants list bundle, which pairs its own script with Approve.js from the same
 * KPI folder.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class SalesPlansKpiGetVariantsListScript
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SalesPlansKpiGetVariantsListScript",
            fileUrls = new[]
            {
                "~/Scripts/Reports/KPI/SalesPlansKpiGetVariantsListScript.js",
                "~/Scripts/Reports/KPI/Approve.js"
            }
        };
    }
}
