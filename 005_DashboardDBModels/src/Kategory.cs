/*
 * Maps indicator categories: each Kategory holds the IndicatorsByPeriodRpt rows whose Kategory
 * navigation refers back to it, and its constructor starts that set empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using Dashboard.DB.Models.ModelsMetaData;

namespace Dashboard.DB.Models
{
    [Table("tst_Kategory")]
    [MetadataType(typeof(KategoryMetaData))]
    public class Kategory
    {

        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public Kategory()
        {
            // Created eagerly so indicators can be added to a new category without a null check.
            Indicators = new HashSet<IndicatorsByPeriodRpt>();
        }

        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Ссылка на поле индикатора
        /// </summary>
        public virtual ICollection<IndicatorsByPeriodRpt> Indicators { get; set; }
    }
}
