/*
 * Maps a tree of job positions: parent_id and Parent link a position to the one above it, and
 * ChildrenPositions lists those below. The constructor starts the employee and KPI variant sets
 * empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.ModelsMetaData;
using Dashboard.DB.Models.KPI;

namespace Dashboard.DB.Models
{
    [Table("dsh_Position")]
    [MetadataType(typeof(PositionMetaData))]
    public class Position
    {
        public Position()
        {
            Employees = new HashSet<Employee>();
            KpiVariants = new HashSet<KpiVariant>();
        }

        public int id { get; set; }

        public string name { get; set; }

        public string shortName { get; set; }

        /// <summary>
        /// Null marks a root position with no parent.
        /// </summary>
        public int? parent_id { get; set; }

        public string treeKey { get; set; }

        /// <summary>
        /// Self-reference to the parent position; its inverse is ChildrenPositions.
        /// </summary>
        public virtual Position Parent { get; set; }

        public virtual ICollection<Position> ChildrenPositions { get; set; }

        public virtual ICollection<Employee> Employees { get; set; }

        public virtual ICollection<KpiVariant> KpiVariants { get; set; }
    }
}
