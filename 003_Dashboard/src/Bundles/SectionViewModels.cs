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
        /// Явный статический конструктор: без него Mono заполняет поля класса уже при компиляции обращающегося
        /// к ним метода (инициализатора BundleConfig), раньше, чем готов BundleConfig.viewModelsBundles.
        /// </summary>
        static SectionViewModels()
        {
        }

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
