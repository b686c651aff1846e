/*
 * Display labels for a material price record: material, price type, entry and apply dates, price
 * and employee. Each navigation property and its foreign-key id share one label, so forms show the
 * same caption whether bound to the object or to the id.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    public class BasicMaterialPriceMetaData
    {
        public int id { get; set; }

        [DisplayName("Серье")]
        public virtual BasicMaterial BasicMaterial { get; set; }

        [DisplayName("Тип цены")]
        public virtual BasicMaterialPriceType BasicMaterialPriceType { get; set; }

        [DisplayName("Дата внесения")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Дата применения")]
        public DateTime? ApplyDate { get; set; }

        [DisplayName("Цена")]
        public decimal Price { get; set; }

        [DisplayName("Сотрудник")]
        public virtual Employee Employee { get; set; }

        [DisplayName("Серье")]
        public int basicMaterial_id { get; set; }
        [DisplayName("Тип цены")]
        public int basicMaterialPriceType_id { get; set; }
        [DisplayName("Сотрудник")]
        public int employee_id { get; set; }



    }
    
  
}
