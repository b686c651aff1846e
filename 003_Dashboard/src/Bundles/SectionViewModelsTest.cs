using System.Linq;
using System.Web.Optimization;
using Core.Web.BundleConfig;

namespace Dashboard.Bundles
{
    /// <summary>
    /// Вынесены сюда, что бы в вьюхе их можно было назвать и подключить отдельно
    /// </summary>
    public static class SectionViewModelsTest
    {
        /// <summary>
        /// Явный статический конструктор: без него Mono заполняет поля класса уже при компиляции обращающегося
        /// к ним метода (инициализатора BundleConfig), раньше, чем готов BundleConfig.viewModelsBundles.
        /// </summary>
        static SectionViewModelsTest()
        {
        }

        /// <summary>
        /// Same shared view-model scripts as SectionViewModels, but ending with the test provider
        /// configuration instead, under its own key.
        /// </summary>
        public static readonly BundleNode Scripts = new BundleNode
        {
            Key = "~/bundles/SectionViewModelsTest",
            fileUrls = BundleConfig.viewModelsBundles.Concat(new[]
            {
                "~/Scripts/SectionViewModels/DataProviderConfigurationTest.js"
            }).ToArray()
            
            
        };
    }
}
