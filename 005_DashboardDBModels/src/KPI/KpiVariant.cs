/*
 * Maps the kpi_Variant table: a named KPI variant tied to a position, with its matrix values and
 * monthly employee assignments.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.ModelsMetaData;
using System.Data.Entity;

namespace Dashboard.DB.Models.KPI
{
    [Table("kpi_Variant")]
    [MetadataType(typeof(KpiVariantMetaData))]
    public class KpiVariant
    {
        public KpiVariant()
        {
            // Both collections start empty, so a new variant can be filled before saving.
            this.Matrix = new HashSet<KpiMatrix>();
            this.KpiEmployeeVariantsByMonth = new HashSet<KpiEmployeeVariantsByMonth>();
        }

        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int position_id { get; set; }

        public virtual Position Position { get; set; }
        public virtual ICollection<KpiMatrix> Matrix { get; set; }  
        public virtual ICollection<KpiEmployeeVariantsByMonth> KpiEmployeeVariantsByMonth { get; set; }
    }
}
