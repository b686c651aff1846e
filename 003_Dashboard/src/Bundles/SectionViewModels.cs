using System.Linq;
using System.Web.Optimization;
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    /// <summary>
    /// Вынесены сюда, что бы в вьюхе их можно было назвать и подключить отдельно
    /// </summary>
    public static class SectionViewModels
    {
        /// <summary>
        /// Shared view-model scripts first, then this page's configuration script last, so it can
        /// rely on everything loaded before it.
        /// </summary>
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SectionViewModels",
            fileUrls = BundleConfig.viewModelsBundles.Concat(new[]
            {
                "~/Scripts/SectionViewModels/DataAdapterConfiguration.js"
            }).ToArray()
        };
    }
}
