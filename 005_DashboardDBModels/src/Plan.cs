/*
 * Maps monthly plan figures that may be tied to a region: sum, weight, profit and margin, each
 * nullable so a missing figure stays distinct from zero.
 */
using Dashboard.DB.Models.ModelsMetaData;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models
{
    [Table("ent_Plan")]
    [MetadataType(typeof(PlanMetaData))]
    public class Plan
    {
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }
        public DateTime hst_datetime { get; set; }
        /// <summary>
        /// Stored as a SQL date, so any time of day on month is dropped when saved.
        /// </summary>
        [Column(TypeName = "date")] public DateTime month { get; set; }
        public decimal? sum { get; set; }
        public decimal? weight { get; set; }
        public decimal? profit { get; set; }
        public decimal? margin { get; set; }
        /// <summary>
        /// Nullable, so a plan row need not name a region.
        /// </summary>
        public int? region_id { get; set; }
    }
}
