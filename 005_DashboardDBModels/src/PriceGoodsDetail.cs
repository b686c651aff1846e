/*
 * One price line for one good within a PriceGood header.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

[Table("ent_PriceGoodsDetails")]
public class PriceGoodsDetail
{
    [Key]
    public int id { get; set; }

    /// <summary>
    /// ForeignKey ties this column to the PriceGood navigation property, since the name
    /// priceGoods_id would not be found by convention.
    /// </summary>
    [Column("priceGoods_id")]
    [ForeignKey("PriceGood")]
    public int priceGoods_id { get; set; }

    [Column("good_id")]
    [ForeignKey("Good")]
    public int good_id { get; set; }

    public decimal price { get; set; }

    public Nullable<int> recNum { get; set; }

    public virtual Good Good { get; set; }

    public virtual PriceGood PriceGood { get; set; }
}

}
