/*
 * Declares the jQuery UI bundle; it also includes jquery.tristate.js, which the jquery bundle
 * lists too.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.jquery
{
	public static class jqueryui
	{
		public static readonly BundleNode Scripts = new BundleNode
		{
			Key = "~/bundles/jqueryui",
			fileUrls = new[]
			{
				"~/Scripts/jquery/jquery-ui-{version}.js",
				"~/Scripts/jquery/jquery.tristate.js"
			}
		};
	}
}
