/*
 * Declares the user setting bundle: the base settings manager, the grid columns manager and the
 * report-level settings manager, in that order.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class UserSetting
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/UserSetting",
            fileUrls = new[]
            {
                "~/Scripts/Reports/UserSettingManager.js",
                "~/Scripts/Reports/GridColumnsManager.js",
                "~/Scripts/Reports/ReportUserSettingManager.js"
            }
        };
    }
    
}
