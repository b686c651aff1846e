/*
 * A dashboard module in a tree built through parent_id, with its child modules and the role rights
 * attached to it.
 */
namespace Dashboard.DB.Models
{
    using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    [Table("dsh_Module")]
    public class Module
    {
        public Module()
        {
            // Childs and Rigths start empty so children and rights can be added before saving.
            Childs = new Collection<Module>();
            Rigths = new Collection<ModulesRight>();
        }
    
        [Key, Column("id")]
        public int id { get; set; }

        [Required, StringLength(150)]
        public string name { get; set; }

        public int? parent_id { get; set; }
    
        public Module Parent { get; set; }
        public virtual ICollection<Module> Childs { get; set; }
        public virtual ICollection<ModulesRight> Rigths { get; set; }
    }
}
