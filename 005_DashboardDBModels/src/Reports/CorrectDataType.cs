/*
 * Maps the lookup table of deviation types that CorrectData rows reference through type_id and
 * their Type navigation. Each type carries a display name, the system and place it concerns, a
 * description and an English unique name in idName, all captioned for editing forms.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Таблица типов оклонений
    /// </summary>
    [Table("ent_CorrectDataType")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class CorrectDataType
    {
        /// <summary>
        /// Key marks id as the primary key explicitly; CorrectData.type_id refers to it.
        /// </summary>
        [Key]
        public int id { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        [Display(Name = "Имя")]
        public string Name { get; set; }

        /// <summary>
        /// Система
        /// </summary>
        [Display(Name = "Система")]
        public string System { get; set; }

        /// <summary>
        /// Место
        /// </summary>
        [Display(Name = "Место")]
        public string Destination { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        [Display(Name = "Описание")]
        public string Description { get; set; }

        /// <summary>
        /// Уникальное имя на англ
        /// </summary>
        [Display(Name = "Уникальное имя")]
        public string idName { get; set; }
    }
}
