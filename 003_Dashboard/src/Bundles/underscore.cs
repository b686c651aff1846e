/*
 * Declares the underscore script bundle, holding only the minified underscore library from the
 * Scripts root.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class Underscore
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/underscore",
            fileUrls = new[]
            {
                "~/Scripts/underscore-min.js"
            }
        };
    }
}
