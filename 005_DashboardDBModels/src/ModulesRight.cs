/*
 * One right value granted to a role name on one module; role is required and at most 50 characters
 * long.
 */
namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    [Table("dsh_ModulesRight")]
    public class ModulesRight
    {
        public ModulesRight() { }

        [Key, Column("id")]
        public int id { get; set; }

        [Required, StringLength(50)]
        public string role { get; set; }

        public int module_id { get; set; }

        public virtual Module Module { get; set; }

        public int right { get; set; }
    }
}
