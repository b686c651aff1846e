namespace Dashboard.OLAP.Mdx
{
    using System.Collections.Generic;
    using System.Linq;

    using Dashboard.DB;

    /// <summary>
    /// Класс, предоставляющий мэппажч для иерархий
    /// </summary>
    public class HierrarhiesMapGetter : IHierarchiesMap
    {
        /// <summary>
        /// Статическая переменная, сохраняющая мэппинг при первом обращении к синглтону HierarchiesMap
        /// </summary>
        private static Dictionary<string, string> _hierarchiesMap;

        /// <summary>
        /// Lock object shared by all instances because the cached map is static, so one load serves
        /// every instance.
        /// </summary>
        private static readonly object threadlock = new object();

        /// <summary>
        /// Свойство, возвращающее мэппинг (синглтон)
        /// </summary>
        public Dictionary<string, string> HierarchiesMap
        {
            get
            {
                // The null check and the load both run under the lock, so concurrent first callers
                // wait and the database is read once per process. If the load throws, the field
                // stays null and the next call tries again.
                lock (threadlock)
                {
                    if (_hierarchiesMap == null)
                    {
                        using (var db = DashboardDB.Create())
                        {
                            // ToDictionary throws on a duplicate or null value key, and the map
                            // then stays unloaded.
                            _hierarchiesMap = db.Dimensions.ToDictionary(d => d.value, d => d.olapDimension);
                        }
                    }

                    // Every caller gets the same dictionary instance, so a change made through one
                    // caller is seen by all.
                    return _hierarchiesMap;
                }
            }
        }

        /// <summary>
        /// Метод, осуществляющий трансляцию имени мера в maxDB в имя меры в OLAP-cубе.
        /// </summary>
        /// <param name="name">Имя мера в теблице фактов</param>
        /// <returns>Имя измерения в OLAP-cубе</returns>
        public string Map(string name)
        {
            // An unknown name yields null instead of throwing. The property is read twice, and
            // each read takes the lock.
            return !this.HierarchiesMap.ContainsKey(name) ? null : this.HierarchiesMap[name];
        }
    }
}
