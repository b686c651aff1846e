namespace UserSettings.Entities
{
    /// <summary>
    /// Пользователь, которому принадлежат настройки.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Id пользователя.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Имя пользователя (логин).
        /// </summary>
        public string UserName { get; set; }
    }
}
