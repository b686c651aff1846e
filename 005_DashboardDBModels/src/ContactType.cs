/*
 * Maps contact types to an entity that holds its contacts in a Contacts collection, which the
 * constructor starts as an empty set.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models
{
    [Table("ent_ContactType")]
    public class ContactType
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public ContactType()
        {
            // Assigned here so a newly built contact type never exposes a null Contacts collection
            // to code that adds to it.
            Contacts = new HashSet<Contact>();
        }

        public int id { get; set; } // int NOT NULL,

        [Required]
        [StringLength(50)]
        public string name { get; set; } // varchar NOT NULL,

        public virtual ICollection<Contact> Contacts { get; set; }
    }
}
