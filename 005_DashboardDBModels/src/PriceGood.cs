/*
 * Header row for a set of goods prices, referenced by PriceGoodsDetail. It holds a Guid, a key, a
 * date, the change time and an optional price type id, with binaryGuid beside guid.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_PriceGoods")]
public class PriceGood
{
    [Key]
    public int id { get; set; }

    public System.Guid guid { get; set; }

    public string key { get; set; }

    public System.DateTime hst_datetime { get; set; }

    public System.DateTime date { get; set; }

    public string user1C { get; set; }

    public Nullable<bool> isDeleted { get; set; }

    public byte[] binaryGuid { get; set; }

    public Nullable<int> priceType_id { get; set; }

}

}
