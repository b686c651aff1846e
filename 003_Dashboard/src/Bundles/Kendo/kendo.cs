/*
 * Declares the core Kendo bundles. The scripts hold the full Kendo library, its MVC wrapper, two
 * Russian locale files and jszip. The styles hold the material theme sheets plus local
 * customizations.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Kendo
{
    public static class kendo
    {
        /// <summary>
        /// jszip comes from a report folder, but it is part of this shared Kendo script bundle.
        /// </summary>
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/kendo",
            fileUrls = new[]
            {
                "~/Scripts/kendo/kendo.all.min.js",
                "~/Scripts/kendo/kendo.aspnetmvc.min.js",
                "~/Scripts/kendo/locale/ru-RU.js",
                "~/Scripts/kendo/locale/picker-ru-RU.js",
                "~/Scripts/Reports/GeneralStatement/jszip.min.js",
            }
        };
        /// <summary>
        /// Holds the same four theme sheets as KendoStandart.Css, with KendoCustomize.css appended
        /// last.
        /// </summary>
        public static readonly BundleNode Css = new BundleNode
        {
            Key = "~/Content/kendo/css",
            fileUrls = new[]
            {
                "~/Content/kendo/kendo.common-material.min.css",
                "~/Content/kendo/kendo.rtl.min.css",
                "~/Content/kendo/kendo.material.min.css",
                "~/Content/kendo/kendo.dataviz.min.css",
                "~/Content/kendo/KendoCustomize.css"
            }
        };
    }
}
