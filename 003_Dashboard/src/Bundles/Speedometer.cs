/*
 * Declares a single-script bundle for the speedometer control, exposed through the lowercase class
 * name speedometer.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class speedometer
    {
        public static readonly BundleNode Scripts = new BundleNode{
            Key = "~/bundles/speedometer",
            fileUrls = new string[]{
            "~/Scripts/controls/speedometer.js" 
            }
        };
    }
}
