using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models
{
    /// <summary>
    /// Row of ent_Contacts; the key column is id_contact, so raw SQL must use that name rather than
    /// id.
    /// </summary>
    [Table("ent_Contacts")]
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    public class Contact
    {
        /// <summary>
        /// Id
        /// </summary>
        [Key]
        [Column("id_contact")]
        public int id { get; set; }

        /// <summary>
        /// Первое посещение
        /// </summary>
        public DateTime? FirstVisit { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Дата прихода
        /// </summary>
        public DateTime? DateIn { get; set; }

        /// <summary>
        /// Семейное положение
        /// </summary>
        public bool? MaritalStatus { get; set; }

        /// <summary>
        /// Город
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Телефон
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Торговый представитель (1С: Кем_управляется)
        /// </summary>
        [StringLength(20)]
        public string sales { get; set; }

        /// <summary>
        /// Ключ контрагента
        /// </summary>
        [StringLength(20)]
        public string contactKey { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        [Required]
        [StringLength(100)]
        public string name { get; set; }

        /// <summary>
        /// Полное название
        /// </summary>
        [StringLength(250)]
        public string fullName { get; set; }

        /// <summary>
        /// Признак "Справочный"
        /// </summary>
        public bool? isReport { get; set; }

        /// <summary>
        /// Ссылка на контакт первого уровня
        /// </summary>
        public int? firstLevel_id { get; set; }

        /// <summary>
        /// Ссылка на контакт второго уровня
        /// </summary>
        public int? secondLevel_id { get; set; }

        /// <summary>
        /// Почта
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Ссылка на контакт третьего уровня
        /// </summary>
        public int? thirdLevel_id { get; set; }

        /// <summary>
        /// Основной менеджер
        /// </summary>
        public int? mainManager_id { get; set; }

        /// <summary>
        /// Сотрудник
        /// </summary>
        public int? employe_id { get; set; }

        /// <summary>
        /// Nullable, so a contact without a region is allowed and joins on region must handle null.
        /// </summary>
        public int? region_id { get; set; }

        /// <summary>
        /// Компонент для пары гуид 1С и БД
        /// </summary>
        [Column("binaryGuid")]
        public Byte[] binaryGuid { get; set; }
    }
}
