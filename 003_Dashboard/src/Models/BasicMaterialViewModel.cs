/*
 * View models for basic-material prices. BasicMaterialViewModel is one price entry for a good,
 * price type and date, with display labels for views. Bmp groups a good with its price-type
 * entries, and Bmpt is one price per price type with a colour. BasicMaterialIndicarot pairs an
 * indicator with a value and a colour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Dashboard.Models
{
    public class BasicMaterialViewModel
    {
        public int id { get; set; }

        /// <summary>
        /// DisplayName supplies the label that views show instead of the property name.
        /// </summary>
        [DisplayName("Сырье")]
        public string GoodName { get; set; }
        
        [DisplayName("Тип цены")]
        public string PriceType { get; set; }

        [DisplayName("Дата внесения")]
        public DateTime CreatedDate { get; set; }

        [DisplayName("Дата применения")]
        public DateTime ApplyDate { get; set; }

        [DisplayName("Внесено сотрудником")]
        public string Employee { get; set; }

        [DisplayName("Цена")]
        public decimal Price { get; set; }
    }

    /// <summary>
    /// The class name is used as it stands by any code that refers to it.
    /// </summary>
    public class BasicMaterialIndicarot
    {
        public string IndicatorName { get; set; }
        public int IndicatorId { get; set; }
        public decimal Value { get; set; }
        public string Color { get; set; }

    }

    public class Bmp
    {
        public int GoodId { get; set; }
        public string GoodName { get; set; }
        /// <summary>
        /// This is a non-generic IEnumerable, so consumers get untyped elements and must cast each
        /// one themselves.
        /// </summary>
        public System.Collections.IEnumerable Bmpts { get; set; }
    }

    public class Bmpt
    {
        public int PriceTypeId { get; set; }
        public string PriceTypeName { get; set; }
        public decimal Price { get; set; }
        public string  Color { get; set; }

    }
}
