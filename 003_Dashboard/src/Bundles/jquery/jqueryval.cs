/*
 * Declares a validation bundle under the same key as JqueryMain.JqueryValidateJs, with fewer
 * files.
 */
using System.Web;
using Core.Web.BundleConfig;

namespace Dashboard.Bundles.jquery
{
	public static class jqueryval
	{
		public static readonly BundleNode Scripts = new BundleNode
		{
			Key = "~/bundles/jqueryval",
			fileUrls = new[]
			{
				"~/Scripts/jquery/jquery.validate*"
			}
		};
	}
}
