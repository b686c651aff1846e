// Stand-in for System.Web.Optimization (not served here): a bundle is a key and the list of virtual paths it includes.
using System.Collections.Generic;

namespace System.Web.Optimization
{
    /// <summary>
    /// A named list of files (virtual paths, "~/..."), rendered as one tag per file.
    /// </summary>
    public class Bundle
    {
        private readonly List<string> includes = new List<string>();

        /// <summary>
        /// Creates an empty bundle under the given key ("~/bundles/...").
        /// </summary>
        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        internal string Path { get; private set; }

        /// <summary>
        /// Adds files; a path may hold "{version}" or "*" in its file name, which match every existing file of that shape.
        /// </summary>
        public Bundle Include(params string[] virtualPaths)
        {
            includes.AddRange(virtualPaths);
            return this;
        }

        /// <summary>
        /// The included paths, patterns expanded to the files that exist under the application root, each once.
        /// </summary>
        internal IEnumerable<string> Files(Func<string, string> mapPath)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var include in includes)
            {
                foreach (var file in BundleFiles.Expand(include, mapPath))
                {
                    if (seen.Add(file))
                    {
                        yield return file;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A bundle of scripts.
    /// </summary>
    public class ScriptBundle : Bundle
    {
        /// <summary>
        /// Creates an empty script bundle under the given key.
        /// </summary>
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    /// <summary>
    /// A bundle of style sheets.
    /// </summary>
    public class StyleBundle : Bundle
    {
        /// <summary>
        /// Creates an empty style bundle under the given key.
        /// </summary>
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }
}
