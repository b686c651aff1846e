/*
 * One sales line for display: delivery-or-return text, contact, weight, sum, key, date and an
 * optional plan flag, each labelled; contact_id and good_id have no label.
 */
using Dashboard.DB.Models.ModelsMetaData;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.Reports
{
    public class SalesIndicatorsView
    {
        public int id { get; set; }
        [DisplayName("Отгрузка/Возврат")]
        public string isDelivery { get; set; }
        [DisplayName("Контакт")]
        public string Contact { get; set; }
        [DisplayName("Вес кг")]
        public decimal Weight { get; set; }
        [DisplayName("Сумма")]
        public decimal Sum { get; set; }
        [DisplayName("Ключ")]
        public string key { get; set; }
        [DisplayName("Дата")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy}")]
        public DateTime Date { get; set; }
        [DisplayName("Плановая")]
        public bool? IsPlan { get; set; }
        public int contact_id { get; set; }
        public int good_id { get; set; }
    }
    
}
