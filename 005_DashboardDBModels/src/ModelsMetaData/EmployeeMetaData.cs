/*
 * Employee metadata with labels: required surname, name and position_id; optional patron,
 * userName, endDate and parent_id; plus Position, Parent and ChildrenEmployees navigation
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Сотрудник")]
    class EmployeeMetaData
    {
        [DisplayName("ID")]
        [Key]
		public int id { get; set; }

		/// <summary>
		/// Required rejects null and empty strings, and by default whitespace-only ones too.
		/// </summary>
		[Required()]
		[DisplayName("Фамилия")]
		public string surname { get; set; }

        [Required()]
		[DisplayName("Имя")]
		public string name { get; set; }

		[DisplayName("Отчество")]
		public string patron { get; set; }

		[DisplayName("Пользователь")]
		public string userName { get; set; }

		[Required()]
		[DisplayName("Должность")]
		public int position_id { get; set; }

		/// <summary>
		/// DataType.Date makes editors treat endDate as a date without time, and DisplayFormat
		/// shows it as day.month.year; null leaves it unset.
		/// </summary>
		[DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
		[DisplayName("Дата увольнения")]
		[DisplayFormat( DataFormatString = "{0:dd.MM.yyyy}")]
		public DateTime? endDate { get; set; }

		[DisplayName("Вышестоящий сотрудник")]
		public int? parent_id { get; set; }

		
		[DisplayName("Должность")]
		public virtual Position Position { get; set; }

		[DisplayName("Вышестоящий сотрудник")]
		public virtual Position Parent { get; set; }

		[DisplayName("Подчиненные сотрудники")]
		public virtual ICollection<Position> ChildrenEmployees { get; set; }
    }
}
