using System;

namespace UserSettings.Entities
{
    /// <summary>
    /// Значение настройки пользователя в группе; с guid - значение сохранённой ссылки на отчёт.
    /// </summary>
    public class UserSettingValue
    {
        /// <summary>
        /// Id значения.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Id пользователя.
        /// </summary>
        public int user_id { get; set; }

        /// <summary>
        /// Id настройки.
        /// </summary>
        public int userSetting_id { get; set; }

        /// <summary>
        /// Id группы настроек (отчёта).
        /// </summary>
        public int userSettingGroup_id { get; set; }

        /// <summary>
        /// Значение.
        /// </summary>
        public string SettingValue { get; set; }

        /// <summary>
        /// Guid ссылки, по которой настройки переданы другому пользователю.
        /// </summary>
        public Guid? guid { get; set; }
    }
}
