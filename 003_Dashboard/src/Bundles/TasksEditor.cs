/*
 * Declares the tasks editor style bundle: one sheet whose path is its key plus the .css extension.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class TasksEditor
    {
        public static readonly BundleNode Css = new BundleNode 
        {
            Key = "~/Content/Tasks/TasksEditor",
            fileUrls = new string[]
            {
                "~/Content/Tasks/TasksEditor.css"
            }
        };
    }
}
