using System;
using System.Linq;
using System.Web.Optimization;

namespace Core.Web.BundleConfig
{
    /// <summary>
    /// Регистрация описаний бандлов в коллекции System.Web.Optimization.
    /// </summary>
    public static class BundleRegister
    {
        /// <summary>
        /// Добавляет ScriptBundle на каждый узел.
        /// </summary>
        public static void AddScripts(BundleCollection bundles, BundleNode[] nodes)
        {
            Add(bundles, nodes, key => new ScriptBundle(key));
        }

        /// <summary>
        /// Добавляет StyleBundle на каждый узел.
        /// </summary>
        public static void AddStyles(BundleCollection bundles, BundleNode[] nodes)
        {
            Add(bundles, nodes, key => new StyleBundle(key));
        }

        private static void Add(BundleCollection bundles, BundleNode[] nodes, Func<string, Bundle> create)
        {
            foreach (var node in nodes.Where(el => el != null))
            {
                bundles.Add(create(node.Key).Include(node.AllFileUrls().ToArray()));
            }
        }
    }
}
