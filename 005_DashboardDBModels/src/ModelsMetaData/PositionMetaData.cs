/*
 * Position metadata: labelled key, required name up to 150 characters, shortName up to 150,
 * optional parent_id, and navigation to the parent, child positions and employees, forming a
 * self-referencing hierarchy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Должность")]
	class PositionMetaData
    {
        [DisplayName("ID")]
        [Key]
		public int id { get; set; }

		[DisplayName("Наименование")]
		[Required()]
		[StringLength(150)]
		public string name { get; set; }

		[DisplayName("Аббревиатура")]
		[StringLength(150)]
		public string shortName { get; set; }

		[DisplayName("Вышестоящая должность")]
		public int? parent_id { get; set; }

	
		[DisplayName("Вышестоящая должность")]
		public virtual Position Parent { get; set; }

		[DisplayName("Подчиненные должности")]
		public virtual ICollection<Position> ChildrenPositions { get; set; }

		[DisplayName("Сотрудники")]
		public virtual ICollection<Employee> Employees { get; set; }
       
    }
}
