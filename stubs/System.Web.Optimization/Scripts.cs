// Stand-in for System.Web.Optimization (not served here): Scripts.Render and Styles.Render write one tag per existing file of a bundle.
using System.IO;
using System.Text;

namespace System.Web.Optimization
{
    /// <summary>
    /// Tags of script bundles.
    /// </summary>
    public static class Scripts
    {
        /// <summary>
        /// A &lt;script&gt; tag for each existing file of each bundle named (a path that names no bundle is written as it is).
        /// </summary>
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render("<script src=\"{0}\"></script>", paths);
        }
    }

    /// <summary>
    /// Tags of style bundles.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// A &lt;link&gt; tag for each existing file of each bundle named (a path that names no bundle is written as it is).
        /// </summary>
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }

    /// <summary>
    /// Writes the tags of bundles.
    /// </summary>
    internal static class Tags
    {
        public static IHtmlString Render(string format, string[] paths)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                var files = bundle != null ? bundle.Files(MapPath) : new[] { path };
                foreach (var file in files)
                {
                    var url = file.StartsWith("~/") ? VirtualPathUtility.ToAbsolute(file) : file;
                    html.AppendFormat(format, HttpUtility.HtmlAttributeEncode(url)).AppendLine();
                }
            }
            return new HtmlString(html.ToString());
        }

        /// <summary>
        /// The file under the application root that "~/..." names.
        /// </summary>
        private static string MapPath(string virtualPath)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, virtualPath.Substring(2).Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
