/*
 * Declares a style bundle with only the four stock Kendo material theme sheets; kendo.Css lists
 * the same four and adds KendoCustomize.css.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Kendo
{
    public static class KendoStandart
    {
        public static readonly BundleNode Css = new BundleNode
        {
            Key = "~/Content/kendoStandart/css",
            fileUrls = new[]
            {
                "~/Content/kendo/kendo.common-material.min.css",
                "~/Content/kendo/kendo.rtl.min.css",
                "~/Content/kendo/kendo.material.min.css",
                "~/Content/kendo/kendo.dataviz.min.css",
            }
        };
    }
}
