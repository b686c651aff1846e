namespace Dashboard.DB.Models
{
using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

/// <summary>
/// One row for each saved Excel export.
/// </summary>
[Table("dsh_ExcelSaveHistory")]
public class ExcelSaveHistory
{
    public int id { get; set; }

    /// <summary>
    /// Plain user name text, not a key to another table.
    /// </summary>
    public string user_Name { get; set; }

    public string fileName { get; set; }

    /// <summary>
    /// Наименование индикатора
    /// </summary>
    public string ReportName { get; set; }

    /// <summary>
    /// Дата создания отчета
    /// </summary>
    public DateTime hst_datetime { get; set; }

    /// <summary>
    /// json-представление фильтров
    /// </summary>
    public string filters { get; set; }
}

}
