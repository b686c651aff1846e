/*
 * Change log row recording the user name, the place changed, the ChangedType, the changes as text
 * and the time.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
/// <summary>
/// Хранить данные извне при создании или редактировании.
/// </summary>
[Table("RevisionHistory")]
public class RevisionHistory
{

    public int id { get; set; }

    public string user_Name { get; set; }

    public string placeChange { get; set; }

    public ChangedType typeChange { get; set; }

    public string changes { get; set; }

    public System.DateTime hst_datetime { get; set; }
}
}
