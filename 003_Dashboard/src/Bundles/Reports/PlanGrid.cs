/*
 * Declares the plan grid bundle: the plan grid script, then the calendar month control that
 * KSPlans also includes.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports
{
    public static class PlanGrid
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/PlanGrid",
            fileUrls = new[]
            {
                "~/Scripts/Reports/Plans/PlanGrid.js",
                "~/Scripts/Reports/Plans/CalendarMonthControl.js"
            }
        };
    }
}
