namespace Dashboard.Menu
{
    /// <summary>
    /// Базовый клсаа для элкментов меню 
    /// </summary>
    public abstract class SecurityMenuItem : ISecurityMenuItem
    {
        /// <summary>
        /// ID starts as an empty string rather than null.
        /// </summary>
        protected SecurityMenuItem()
        {
            ID = "";
        }
        /// <summary>
        /// Идентификатор
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Дочерние
        /// </summary>
        public ISecurityMenuItem[] Items { get; protected set; }


        /// <summary>
        /// Признак доступа к пункту меню
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// тип элемента
        /// </summary>
        public abstract MenuItemType Type { get; }
    }
}
