namespace Dashboard.DB.UserSettingRepository
{
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncallableCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dashboard.DB.UserSettingRepository.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string UserByUserName {
            get {
                return ResourceManager.GetString("UserByUserName", resourceCulture);
            }
        }

        internal static string InsertUser {
            get {
                return ResourceManager.GetString("InsertUser", resourceCulture);
            }
        }

        internal static string InsertUserSettingValue {
            get {
                return ResourceManager.GetString("InsertUserSettingValue", resourceCulture);
            }
        }

        internal static string UserSettingsByUserId {
            get {
                return ResourceManager.GetString("UserSettingsByUserId", resourceCulture);
            }
        }

        internal static string UserSettingsByGuid {
            get {
                return ResourceManager.GetString("UserSettingsByGuid", resourceCulture);
            }
        }

        internal static string GetUserSettings {
            get {
                return ResourceManager.GetString("GetUserSettings", resourceCulture);
            }
        }

        internal static string GetUserSettingsGroup {
            get {
                return ResourceManager.GetString("GetUserSettingsGroup", resourceCulture);
            }
        }

        internal static string GetUserSettingsCount {
            get {
                return ResourceManager.GetString("GetUserSettingsCount", resourceCulture);
            }
        }

        internal static string InsertNewUserSettingsGroup {
            get {
                return ResourceManager.GetString("InsertNewUserSettingsGroup", resourceCulture);
            }
        }

        internal static string UpdateUserSettingValue {
            get {
                return ResourceManager.GetString("UpdateUserSettingValue", resourceCulture);
            }
        }

        internal static string InsertUserSetting {
            get {
                return ResourceManager.GetString("InsertUserSetting", resourceCulture);
            }
        }

        internal static string UpdateUserSettingLinkValue {
            get {
                return ResourceManager.GetString("UpdateUserSettingLinkValue", resourceCulture);
            }
        }
    }
}
namespace Dashboard.DB.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    using Dashboard.DB.Models.KPI;

    /// <summary>
    /// Модель реализация таблицы ent_Delivery
    /// </summary>
    [Table("ent_Delivery")]
    public class Delivery
    {
        /// <summary>
                 /// id заявки на отгрузку
                 /// </summary>
        public int id { get; set; }

        /// <summary>
                 /// Дата создания (до формирования первого чека)
                /// </summary>
        public DateTime dateOpen { get; set; }

        /// <summary>
                 /// Дата завершения заявки на отгрузку (последний чек)
                /// </summary>
        public DateTime dateClose { get; set; }

        /// <summary>
                 /// Номер кассового чека
                 /// </summary>
        public string cashCheckNumber { get; set; }

        /// <summary>
                 /// Номер стола
                 /// </summary>
        public string boardNumber { get; set; }

        /// <summary>
                 /// Официант создавшый заявку
                 /// </summary>
        public string oficiant { get; set; }

        /// <summary>
                 /// Клиент, id из базы 1с
                /// </summary>
        public int? contact_id { get; set; }

        /// <summary>
                 /// Ключ заявки (идентификатор документа)
                 /// </summary>
        public string key { get; set; }
    }

    /// <summary>
    /// Модель реализация таблицы ent_DeliveryDetails
    /// </summary>
    [Table("ent_DeliveryDetails")]
    public class DeliveryDetail
    {
        /// <summary>
/// Id
/// </summary>
        public int id { get; set; }

        /// <summary>
                 /// Товар
                 /// </summary>
        public int good_id { get; set; }

        /// <summary>
                 /// id заявки на отгрузку
                 /// </summary>
        public int delivery_id { get; set; }

        /// <summary>
                 /// Сумма без скидки
                 /// </summary>
        public decimal sumBeforeDiscount { get; set; }

        /// <summary>
                 /// Сумма с учетом скидки
                 /// </summary>
        public decimal sumAfterDiscount { get; set; }

        /// <summary>
        /// Цена
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public int count { get; set; }
    }
}
