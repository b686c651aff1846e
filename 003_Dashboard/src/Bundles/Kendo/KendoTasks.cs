/*
 * Declares the Kendo task script bundle: a row-selection grid extension, then the task-specific
 * Kendo functions.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Kendo
{
    public static class KendoTasks
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/kendoTasks",
            fileUrls = new[]
            {
                "~/Scripts/kendo/kendoExt/selectRowGrid.js",
                "~/Scripts/kendo/kendoExt/TasksKendoFunction.js"
            }
        };
    }
}
