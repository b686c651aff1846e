namespace Dashboard.OLAP.Mdx
{
    using System.Collections.Generic;

    /// <summary>
    /// Интерфейс к объекту, предоставляющему мэппинг
    /// </summary>
    public interface IHierarchiesMap
    {
        /// <summary>
        /// Свойство, возвращающее непосредственно мэппинг
        /// </summary>
        Dictionary<string, string> HierarchiesMap { get; }

        /// <summary>
        /// Метод получения значения по ключу
        /// </summary>
        /// <param name="name">Ключ, по которому необходимо получить значение</param>
        /// <returns>Значение в мэппинге по ключу</returns>
        string Map(string name);
    }
}
