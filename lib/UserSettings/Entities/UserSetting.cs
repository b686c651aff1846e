namespace UserSettings.Entities
{
    /// <summary>
    /// Вид настройки; id совпадает со значением перечисления настроек.
    /// </summary>
    public class UserSetting
    {
        /// <summary>
        /// Id настройки.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Имя настройки.
        /// </summary>
        public string SettingName { get; set; }
    }
}
