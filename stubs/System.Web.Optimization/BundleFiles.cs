// Stand-in for System.Web.Optimization (not served here): finds the files an included path names under the application root.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Web.Optimization
{
    /// <summary>
    /// Expansion of included virtual paths to existing files.
    /// </summary>
    internal static class BundleFiles
    {
        /// <summary>
        /// The virtual paths of the existing files that the path names: itself, or every file of its folder
        /// matching its file name, where "{version}" stands for a version number and "*" for any text.
        /// </summary>
        public static IEnumerable<string> Expand(string virtualPath, Func<string, string> mapPath)
        {
            var slash = virtualPath.LastIndexOf('/');
            var folder = virtualPath.Substring(0, slash + 1);
            var name = virtualPath.Substring(slash + 1);
            if (!name.Contains("{version}") && !name.Contains("*"))
            {
                var file = mapPath(virtualPath);
                return file != null && File.Exists(file) ? new[] { virtualPath } : new string[0];
            }

            var directory = mapPath(folder);
            if (directory == null || !Directory.Exists(directory))
            {
                return new string[0];
            }
            var pattern = new Regex("^" + Regex.Escape(name).Replace(@"\{version}", @"\d+(?:\.\d+)*").Replace(@"\*", ".*") + "$",
                RegexOptions.IgnoreCase);
            return Directory.GetFiles(directory)
                .Select(Path.GetFileName)
                .Where(el => pattern.IsMatch(el))
                .OrderBy(el => el, StringComparer.OrdinalIgnoreCase)
                .Select(el => folder + el)
                .ToArray();
        }
    }
}
