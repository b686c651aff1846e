/*
 * Declares a single-file script bundle for kendoCustomize.js, a script that kendoHelp also
 * includes.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Kendo
{
	public static class kendoCustomize
	{
		public static readonly BundleNode Scripts = new BundleNode
		{
			Key = "~/bundles/kendoCustomize",
			fileUrls = new[]
			{
				"~/Scripts/newJs/kendoCustomize.js",
			}
		};
	}
}
