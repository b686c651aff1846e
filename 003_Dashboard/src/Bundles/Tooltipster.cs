/*
 * Declares both parts of the tooltipster plugin as two separate nodes under different keys: its
 * combined minified script and its stylesheet.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class Tooltipster
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/tooltipster",
            fileUrls = new string[]
            {
                "~/Scripts/tooltipster.bundle.min.js",
            }
        };

        /// <summary>
        /// This style key ends in /css, while the script key sits under ~/bundles.
        /// </summary>
        public static readonly BundleNode Css = new BundleNode
        {
            Key = "~/Content/tooltipster.bundle.min/css",
            fileUrls = new string[]
            {
                "~/Content/tooltipster.bundle.min.css"
            }
        };
    }
}
