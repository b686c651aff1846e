/*
 * Declares the Task script bundle, holding only the task planner modal manager script.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class Task
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/Task",
            fileUrls = new string[]
            {
                "~/Scripts/TaskPlanner/TaskPlannerModalManager.js",
            }
        };
    }
}
