/*
 * Declares the d3 script bundle: d3 itself, then crossfilter, dc and an updating crossfilter
 * script, all under one key.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class D3
    {
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/d3",
            fileUrls = new[]
            {
                "~/Scripts/d3/d3.js", 
                "~/Scripts/d3/crossfilter.min.js", 
                "~/Scripts/d3/dc.js", 
                "~/Scripts/d3/updatingCrossfilter.js"
            }
        };
    }
}
