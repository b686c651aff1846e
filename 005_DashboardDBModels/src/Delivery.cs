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
