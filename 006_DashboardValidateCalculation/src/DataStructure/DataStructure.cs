/*
 * Entity classes for calculated indicator figures. CalculateData carries an optional value and
 * difference for an indicator and source at a check date and period, while CalculateDataByContacts
 * adds a contact id and a required value. IndicatorData and SourceData each gather both record
 * kinds, and an indicator points to a KategoryData that gathers indicators.
 */
using System;
using System.Collections.Generic;

namespace Dashboard.ValidateCalculation.DataStructure
{
    public class CalculateData
    {

        public int id { get; set; }
        public DateTime checkDate { get; set; }
        public DateTime period { get; set; }      
        /// <summary>
        /// Nullable, unlike the value in the per-contact struct, so a record can exist with no
        /// value set.
        /// </summary>
        public decimal? value { get; set; }
        public decimal? difference { get; set; }

        public virtual IndicatorData tst_Indicators { get; set; }
        public virtual SourceData tst_Source { get; set; }
    }

    /// <summary>
    /// A struct, so HashSet compares these by field values: two records with equal fields,
    /// including the same indicator and source references, count as one entry.
    /// </summary>
    public struct CalculateDataByContacts
    {
        public int id { get; set; }
        public DateTime checkDate { get; set; }
        public DateTime period { get; set; }              
        public int contact_id { get; set; }
        public decimal value { get; set; }
        public IndicatorData tst_Indicators { get; set; }
        public SourceData tst_Source { get; set; }
    }


    public class IndicatorData
    {
        /// <summary>
        /// Collections start empty rather than null, so records can be added right after
        /// construction.
        /// </summary>
        public IndicatorData()
        {
            this.tst_CalculateData = new HashSet<CalculateData>();
            this.tst_CalculateDataByContacts = new HashSet<CalculateDataByContacts>();
        }
        public int id { get; set; }
        public string name { get; set; }
        public KategoryData tst_Kategory { get; set; }

        public ICollection<CalculateData> tst_CalculateData { get; set; }
        public ICollection<CalculateDataByContacts> tst_CalculateDataByContacts { get; set; }     

    }

    public class KategoryData
    {
        public KategoryData()
        {
            this.tst_Indicators = new HashSet<IndicatorData>();
        }

        public int id { get; set; }
        public string name { get; set; }

        public virtual ICollection<IndicatorData> tst_Indicators { get; set; }
    }

    public class SourceData
    {
        public SourceData()
        {
            this.tst_CalculateData = new HashSet<CalculateData>();
            this.tst_CalculateDataByContacts = new HashSet<CalculateDataByContacts>();
        }

        public int id { get; set; }
        public string name { get; set; }

        public ICollection<CalculateData> tst_CalculateData { get; set; }
        public ICollection<CalculateDataByContacts> tst_CalculateDataByContacts { get; set; }
    }
}
