/*
 * View and data shapes for employees and simple named items.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Models
{
    /// <summary>
    /// Carries an id, a name and a user name.
    /// </summary>
    public class DataFromKS
    {
        public int id { get; set; }
        public string name { get; set; }
        public string userName { get; set; }
    }

    /// <summary>
    /// The DisplayName attributes label the fields in views.
    /// </summary>
    public class EmployeeViewModel
    {
        public int id { get; set; }

        [DisplayName("Фамилия")]
        public string surname { get; set; }

        [DisplayName("Имя")]
        public string name { get; set; }

        [DisplayName("Отчество")]
        public string patron { get; set; }
        
        [DisplayName("Пользователь")]
        public string userName { get; set; }

        /// <summary>
        /// Nullable, so no value means no dismissal date is set. It renders as day.month.year.
        /// </summary>
        [DisplayName("Дата увольнения")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy}")]
        public DateTime? endDate { get; set; }

        [DisplayName("Вышестоящий сотрудник")]
        public string Parent { get; set; }

        [DisplayName("Должность")]
        public string Position { get; set; }
    }

    /// <summary>
    /// A plain id and name pair.
    /// </summary>
    public class GroupElement
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
