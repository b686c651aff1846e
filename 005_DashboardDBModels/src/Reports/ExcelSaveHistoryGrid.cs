using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Отображение истории сохранения 
    /// </summary>
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    // ReSharper disable AssignNullToNotNullAttribute
    public class ExcelSaveHistoryGrid
    {
        /// <summary>
        /// Id 
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Имя пользователя сохранившего файл
        /// </summary>
        [DisplayName("Имя пользователя")]
        [StringLength(100)]
        public string user_Name { get; set; }

        /// <summary>
        /// Имя файла
        /// </summary>
        [Display(Name = "Имя файла")]
        public string fileName { get; set; }

        /// <summary>
        /// Отчет: #ExcelSaveReport# "TopReports"
        /// </summary>
        [Display(Name = "Отчет")]
        public string ReportName { get; set; }

        /// <summary>
        /// Дата сохранения
        /// </summary>
        [DisplayName("Дата выгрузки")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime hst_datetime { get; set; }

        /// <summary>
        /// Примененные фильтры
        /// </summary>
        [Display(Name = "Фильтры")] public string filters { get; set; }
    }
}
