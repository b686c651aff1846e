using System.Collections.Generic;

namespace OLAP.Mdx
{
    /// <summary>
    /// Элемент MDX-запроса. Текст элемента - его ToString().
    /// </summary>
    public interface IMdxElement
    {
        /// <summary>
        /// Вложенные элементы (члены множества, части кортежа, концы диапазона).
        /// </summary>
        IEnumerable<IMdxElement> GetChildren();
    }
}
