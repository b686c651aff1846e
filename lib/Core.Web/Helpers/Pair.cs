namespace Core.Web.Helpers
{
    /// <summary>
    /// Элемент списка поиска: id и название.
    /// </summary>
    public class Pair
    {
        /// <summary>
        /// Элемент списка поиска.
        /// </summary>
        public Pair(string id, string name)
        {
            this.id = id;
            this.name = name;
        }

        /// <summary>
        /// Id.
        /// </summary>
        public string id { get; private set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string name { get; private set; }
    }
}
