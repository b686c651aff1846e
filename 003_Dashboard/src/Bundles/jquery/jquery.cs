/*
 * Declares the jQuery bundle; the {version} token in its first entry is a pattern, not a literal
 * file name.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.jquery
{
	public static class jquery
	{
		public static readonly BundleNode Scripts = new BundleNode
		{
			Key = "~/bundles/jquery",
			fileUrls = new[]
			{
				"~/Scripts/jquery/jquery-{version}.js",
				"~/Scripts/jquery/jquery.tristate.js"
			}
		};
	}
}
