/*
 * An employee row in dsh_Employee with name parts, a user name and a position, placed in a tree by
 * parent_id and treeKey. It is linked to sales plans, monthly KPI variants, approval histories,
 * salaries and basic material prices.
 */
namespace Dashboard.DB.Models
{
    using System;
    using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.KPI;
    [Table("dsh_Employee")]
    [MetadataType(typeof(ModelsMetaData.EmployeeMetaData))]
    public class Employee
    {
        /// <summary>
        /// ChildrenEmployees is not set here, so on a newly built employee it stays null until
        /// filled; the other five collections start empty.
        /// </summary>
        public Employee()
        {
            this.SalesPlans = new HashSet<SalesPlans>();
            this.KpiEmployeeVariantsByMonth = new HashSet<KpiEmployeeVariantsByMonth>();
            this.ApprovalHistories = new HashSet<KpiApproveHistory>();
            this.Salary = new HashSet<Salary>();
            this.BasicMaterialPrices = new HashSet<BasicMaterialPrice>();
        }
    
        public int id { get; set; }
        public string surname { get; set; }
        public string name { get; set; }
        public string patron { get; set; }
        public string userName { get; set; }
        public int position_id { get; set; }
        public Nullable<System.DateTime> endDate { get; set; }
        public Nullable<int> parent_id { get; set; }
        public string treeKey { get; set; }
        public bool isVisible { get; set; }
    
        /// <summary>
        /// Parent and ChildrenEmployees make the employee tree navigable both upward and downward.
        /// </summary>
        public virtual Employee Parent { get; set; }
        public virtual Position Position { get; set; }
        public virtual ICollection<Employee> ChildrenEmployees { get; set; }
        public virtual ICollection<SalesPlans> SalesPlans { get; set; }
        public virtual ICollection<KpiEmployeeVariantsByMonth> KpiEmployeeVariantsByMonth { get; set; }
        public virtual ICollection<KpiApproveHistory> ApprovalHistories { get; set; }
        public virtual ICollection<Salary> Salary { get; set; }
        public virtual ICollection<BasicMaterialPrice> BasicMaterialPrices { get; set; }
    }
}
