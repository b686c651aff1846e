/*
 * Declares a one-sheet style bundle for the OLAP sales indicator contact view; its key ends in
 * Contact, not /css.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Reports {
    public static class SalesIndicatorReportOLAPController {
        public static readonly BundleNode Css = new BundleNode {
            Key = "~/Content/SalesIndicatorReportOLAPController/Contact",
            fileUrls = new[]
            {
                "~/Content/SalesIndicatorReportOLAPController/Contact.css"
            }
        };
    }
}
