/*
 * Supplies the fixed classification choices and a string for each ClassificationType's name and
 * identifier. GetAllClassification gives four value and label pairs. NameByType and IdByType cover
 * the same five types, including GoodName, which has no entry in that array.
 */
using Core.Web;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Dashboard.DB.Models;

namespace Dashboard.Controllers
{
    /// <summary>
    /// A plain id and name pair, separate from the string field of the same name in Classification
    /// below.
    /// </summary>
    public class classificationName
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class Classification
    {
        public int value;
        public string classificationName;

        /// <summary>
        /// Builds a new array on every call, so a caller that edits it does not affect any other
        /// caller; values run from 1 to 4.
        /// </summary>
        public static Classification[] GetAllClassification()
        {
            return new[]
            {
                new Classification {value = 1, classificationName = "Бренд"},
                new Classification {value = 2, classificationName = "Регионы"},
                new Classification {value = 3, classificationName = "Категории товаров"},
                new Classification {value = 4, classificationName = "Упаковка"},
            };
        }

        /// <summary>
        /// Static and mutable, so any change is seen by every later lookup; indexing with a type
        /// that has no entry throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ClassificationType, string> NameByType = new Dictionary<ClassificationType, string>()
        {
            {ClassificationType.Brand, "Good_brend"},
            {ClassificationType.Region, "Contact_Region"},
            {ClassificationType.GoodsCategory, "Goods_Type"},
            {ClassificationType.KindPacking, "Good_kindPacking"},
            {ClassificationType.GoodName, "Good_name"},
        };

        /// <summary>
        /// Each value is the matching NameByType string with Id appended, so a type added to one
        /// map must be added to the other.
        /// </summary>
        public static Dictionary<ClassificationType, string> IdByType = new Dictionary<ClassificationType, string>()
        {
            {ClassificationType.Brand, "Good_brendId"},
            {ClassificationType.Region, "Contact_RegionId"},
            {ClassificationType.GoodsCategory, "Goods_TypeId"},
            {ClassificationType.KindPacking, "Good_kindPackingId"},
            {ClassificationType.GoodName, "Good_nameId"},
        };
    }
}
