/*
 * Declares a jQuery validation script bundle inside a nested class. It combines the validate
 * plugin files, matched by a trailing wildcard, with a Russian methods file, the masked input
 * plugin and a local validation helper.
 */
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    public static class JqueryMain
    {
        public static class JqueryValidateJs
        {
            public static readonly BundleNode Scripts = new BundleNode
            {
                Key = "~/bundles/jqueryval",
                fileUrls = new string[]
                {
                    "~/Scripts/jquery/validate/jquery.validate*",
                    "~/Scripts/jquery/validate/validate_methods_ru.js",
                    "~/Scripts/jquery/jquery.maskedinput.js",
                    "~/Scripts/viewsScript/validationHelper.js"
                }
            };
        }
    }
}
