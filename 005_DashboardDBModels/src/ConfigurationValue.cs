/*
 * A text value stored for one ConfigurationFields member, with the time it was added.
 */
namespace Dashboard.DB.Models
{
    using System;
    using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
public class ConfigurationValue
{
    [Key]
    public int id { get; set; }

    [DisplayName("Дата добавления")]
    public System.DateTime hst_datetime { get; set; }

    [DisplayName("Поле")]
    public ConfigurationFields field { get; set; }

    /// <summary>
    /// Kept as text for every field, so callers must convert it themselves.
    /// </summary>
    [DisplayName("Значение")]
    public string value { get; set; }
}

}
