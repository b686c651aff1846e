/*
 * Maps the source of calculated values: each Source holds the CalculateData and
 * CalculateDataByContacts rows whose Source navigation points back to it. The constructor starts
 * both sets empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models
{
    [Table("tst_Source")]
    public class Source
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public Source()
        {
            // Both sets are created eagerly so a new source never exposes null collections.
            CalculateData           = new HashSet<CalculateData>();
            CalculateDataByContacts = new HashSet<CalculateDataByContacts>();
        }
        
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set;}
        
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set;}
        
        /// <summary>
        /// Ссылка на поле данных
        /// </summary>
        public virtual ICollection<CalculateData> CalculateData {get;set;}

        /// <summary>
        /// Ссылка на поле данных
        /// </summary>
        public virtual ICollection<CalculateDataByContacts> CalculateDataByContacts {get;set;}
    }
}
