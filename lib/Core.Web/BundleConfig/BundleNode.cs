using System.Collections.Generic;
using System.Linq;

namespace Core.Web.BundleConfig
{
    /// <summary>
    /// Описание бандла: виртуальный путь, его файлы по порядку загрузки и вложенные бандлы,
    /// файлы которых входят в этот бандл.
    /// </summary>
    public class BundleNode
    {
        /// <summary>
        /// Виртуальный путь бандла ("~/bundles/...").
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Файлы бандла.
        /// </summary>
        public string[] fileUrls { get; set; }

        /// <summary>
        /// Вложенные бандлы.
        /// </summary>
        public BundleNode[] childs { get; set; }

        /// <summary>
        /// Файлы бандла, затем файлы вложенных; каждый файл один раз.
        /// </summary>
        internal IEnumerable<string> AllFileUrls()
        {
            var own = fileUrls ?? new string[0];
            var nested = (childs ?? new BundleNode[0]).SelectMany(el => el.AllFileUrls());
            return own.Concat(nested).Distinct();
        }
    }
}
