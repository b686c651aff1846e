/*
 * Import log message with its time, an importGuid and a guid. Both ids are nullable, so a message
 * may lack either.
 */
namespace Dashboard.DB.Models
{
using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
/// <summary>
/// Лог импорта на сервере
/// </summary>
[Table("ent_ImportLog")]
public class ImportLog
{

    public int id { get; set; }

    public Nullable<System.Guid> importGuid { get; set; }

    public Nullable<System.Guid> guid { get; set; }

    public string message { get; set; }

    public DateTime hst_datetime { get; set; }
}

}
