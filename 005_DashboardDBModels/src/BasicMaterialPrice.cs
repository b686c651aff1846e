/*
 * A price of one basic material under one price type, entered by an employee, with each related
 * row held both as an id and as a navigation property.
 */
namespace Dashboard.DB.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[MetadataType(typeof(ModelsMetaData.BasicMaterialPriceMetaData))]
[Table("ent_BasicMaterialPrice")]
public class BasicMaterialPrice
{

    public int id { get; set; }

    public int basicMaterial_id { get; set; }

    public int basicMaterialPriceType_id { get; set; }

    public System.DateTime CreatedDate { get; set; }

    /// <summary>
    /// ApplyDate may be null; it displays as the date only, in day.month.year form.
    /// </summary>
    [DataType(DataType.Date)]
    [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy}")]
    public Nullable<System.DateTime> ApplyDate { get; set; }

    public decimal Price { get; set; }

    public int employee_id { get; set; }

    public virtual BasicMaterial BasicMaterial { get; set; }

    public virtual BasicMaterialPriceType BasicMaterialPriceType { get; set; }

    public virtual Employee Employee { get; set; }
}

}
