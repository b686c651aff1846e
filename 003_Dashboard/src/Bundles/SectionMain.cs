/*
 * Declares the main section page's style bundle, which holds one sheet, sectionMain.css, under a
 * key ending in /css.
 */
using System.Web.Optimization;
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class SectionMain
    {
        /// <summary>
        /// Основная страница
        /// </summary>
        public static readonly BundleNode Css = new BundleNode
        {
            Key = "~/Content/SectionStyles/css",
            fileUrls = new string[]
            {
                "~/Content/SectionStyles/sectionMain.css"
            }
        };
    }
}
