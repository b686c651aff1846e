/*
 * Row linking one dimension id to one user settings group id.
 */
namespace Dashboard.DB.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("rpt_ReportSetting")]
public class ReportSetting
{
    [Key]
    public int id { get; set; }

    public int dimension_id { get; set; }

    public int userSettingsGroup_id { get; set; }
}

}
