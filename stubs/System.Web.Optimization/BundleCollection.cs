// Stand-in for System.Web.Optimization (not served here): the application's bundles by key.
using System.Collections.Generic;

namespace System.Web.Optimization
{
    /// <summary>
    /// The registered bundles, by key.
    /// </summary>
    public class BundleCollection
    {
        private readonly Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers a bundle; a bundle under the same key is replaced.
        /// </summary>
        public void Add(Bundle bundle)
        {
            bundles[bundle.Path] = bundle;
        }

        internal Bundle GetBundleFor(string bundleVirtualPath)
        {
            Bundle bundle;
            return bundles.TryGetValue(bundleVirtualPath, out bundle) ? bundle : null;
        }
    }

    /// <summary>
    /// The application-wide bundles.
    /// </summary>
    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        /// <summary>
        /// The bundles of the application.
        /// </summary>
        public static BundleCollection Bundles
        {
            get { return bundles; }
        }

        /// <summary>
        /// Kept as set; no minifier stands in here, so the tags always name the files one by one.
        /// </summary>
        public static bool EnableOptimizations { get; set; }
    }
}
