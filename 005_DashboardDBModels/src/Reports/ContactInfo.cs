/*
 * Defines the contact row of a receivables report and a Kendo grid filter converter for it.
 * ContactInfoConvertFilter keeps field names as given and turns each filter's text value into a
 * typed value. Sum becomes a decimal, ContactName and Supervizer keep the raw string, and any
 * other field throws.
 */
using Linq.Kendo.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Контакты для дебиторки
    /// </summary>
    public class ContactInfo
    {
        /// <summary>
        /// Id контакта
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Имя контакта
        /// </summary>
        public string ContactName { get; set; }

        /// <summary>
        /// Торговый представитель контакта 
        /// </summary>
        public string Employe { get; set; }

        /// <summary>
        /// Супервайзер
        /// </summary>
        public string Supervizer { get; set; }

        /// <summary>
        /// Агинг лист
        /// </summary>
        public Dictionary<string, decimal> values { get; set; }
        
        /// <summary>
        /// Тотал 
        /// </summary>
        public decimal Sum { get; set; }

        /// <summary>
        /// Цвета для значений
        /// </summary>
        public Dictionary<string, string> colors { get; set; }
  }

    public class ContactInfoConvertFilter : ConvertFilter
    {
        /// <summary>
        /// Returns the name unchanged; no renaming happens between grid columns and properties.
        /// </summary>
        public override string CastFieldName(string fieldName)
        {
            return fieldName;
        }

        public override object CastValue(GridFilter el)
        {
            var val = el.Value;
            var field = el.Field;
            switch (field)
            {
                // decimal.Parse follows the current culture's number format. A null, empty or
                // non-numeric value throws, and the error is rewrapped with the value in the
                // message and the original as the inner exception.
                case nameof(ContactInfo.Sum) :
                    try
                    {
                        return decimal.Parse(val);
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"Ошибка при преобразовании одной из сумм {val}", e);
                    }
                // Text fields pass through as the raw string, null included.
                case nameof(ContactInfo.ContactName) :
                case nameof(ContactInfo.Supervizer) :
                    return val;
                // Every other field, including Employe and id, is rejected here rather than passed
                // through.
                default :
                    throw new Exception($"Не предусмотренное поле {el.Field} со значением {val}");
            }
        }
    }

}
