/*
 * Declares a bundle of Kendo helper extensions: plugins, an OLAP data source, date sorting and
 * utilization functions. It also pulls in kendoCustomize.js.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.Kendo
{
	public static class kendoHelp
	{
		public static readonly BundleNode Scripts = new BundleNode
		{
			Key = "~/bundles/kendoHelp",
			fileUrls = new[]
			{
				"~/Scripts/kendo/kendoExt/kendoPlugins.js",
				"~/Scripts/kendo/kendoExt/KendoOlapDataSource.js",
				"~/Scripts/kendo/kendoExt/kendoHelper.js",
				"~/Scripts/kendo/kendoExt/sortKendoByDate.js",
				"~/Scripts/newJs/kendoCustomize.js",
				"~/Scripts/kendo/kendoExt/utilizationReportFunction.js"
			}
		};
	}
}
