/*
 * Maps the lookup table of return causes to an entity with an identity key and a required name of
 * at most 200 characters.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models
{
    [Table("ent_CauseReturn")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class CauseReturn
    {
        public int id  { get; set; } // int IDENTITY(1,1) NOT NULL,
        /// <summary>
        /// Required plus StringLength make validation reject a null name or one longer than 200
        /// characters.
        /// </summary>
        [Required]
        [StringLength(200)]
        public  string name { get; set; } // varchar NOT NULL,
    }
}
