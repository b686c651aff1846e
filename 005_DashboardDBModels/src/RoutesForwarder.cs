using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models;

namespace Dashboard.DB.Models
{
    /// <summary>
    /// Исторические данные о маршрутах
    /// </summary>
    [Table("ent_Forwarders")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class RoutesForwarder
    {
        /// <summary>
        /// Id
        /// </summary>
        [Key]
        public int id { get; set; }

        /// <summary>
        /// Глобальный идентификатор
        /// </summary>
        public Guid guid { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        [StringLength(100)]
        public string name { get; set; }

        /// <summary>
        /// Пометка на удаление
        /// </summary>
        public bool? isDeleted { get; set; }

        /// <summary>
        /// Идентификатор родителя
        /// </summary>
        public int? parentId { get; set; }

        /// <summary>
        /// Является группой
        /// </summary>
        public bool? isGroup { get; set; }

        /// <summary>
        /// Расстояние
        /// </summary>
        public int? distance { get; set; }

        /// <summary>
        /// Время исползденности
        /// </summary>
        public DateTime? outTime { get; set; }

        /// <summary>
        /// Идентификатор экспедитора
        /// </summary>
        public int? forwarder_id { get; set; }

        /// <summary>
        /// Стоимость рейса
        /// </summary>
        public int? costCruise { get; set; }

        /// <summary>
        /// Логистика норм
        /// </summary>
        public decimal? logisticsNorm { get; set; }

        /// <summary>
        /// Логистика максимум
        /// </summary>
        public decimal? logisticsMax { get; set; }

        /// <summary>
        /// Минимальный чек
        /// </summary>
        public decimal? minInvoice { get; set; }

        /// <summary>
        /// Минимальный средний чек
        /// </summary>
        public decimal? minAverageInvoice { get; set; }

        /// <summary>
        /// Прямая доставка
        /// </summary>
        public bool? directDelivery { get; set; }

        /// <summary>
        /// Идентификатор региона
        /// </summary>
        public int? region_id { get; set; }

        /// <summary>
        /// Идентификатор направления
        /// </summary>
        public int? direction_id { get; set; }

        /// <summary>
        /// Имя пользователя 1С
        /// </summary>
        [StringLength(10)]
        public string user1C { get; set; }

        /// <summary>
        /// Тип объекта
        /// </summary>
        [StringLength(20)]
        public string typeObject { get; set; }

        /// <summary>
        /// Дата и время
        /// </summary>
        public DateTime? hst_datetime { get; set; }

        /// <summary>
        /// Идентификатор контакта
        /// </summary>
        public int? contact_id { get; set; }
    }
}
