/*
 * An Entity Framework 6 DbContext that exposes the dashboard's tables as DbSet properties and maps
 * how they relate. The connection comes from the config entry named ConnectionString. The public
 * constructor looks that entry up by name, while Create reads the raw string and passes it to the
 * private constructor. OnModelCreating sets foreign key columns, optional or required links and
 * cascade rules. Entity Framework reads each DbSet property's type to decide which entities belong
 * to the model, so removing a property can drop its table from the model unless a relationship
 * still reaches it.
 */
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using Dashboard.DB.Hack;
using Dashboard.DB.Models;
using Dashboard.DB.Models.BCG;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.Reports;
using Dashboard.DB.Models.TaskPlanner;
using System.Configuration;
using UserSettingsGroup = Dashboard.DB.Models.UserSettingsGroup;

namespace Dashboard.DB
{
    /// <summary>
    /// Instances track loaded entities and pending changes until SaveChanges, so one instance
    /// should serve a single unit of work and then be disposed.
    /// </summary>
    public class DashboardDB : DbContext
    {

        /// <summary>
        /// The name= prefix makes Entity Framework resolve the connection only from the config
        /// entry ConnectionString, never treating the text as a database name or a connection
        /// string. If that entry is missing, construction fails instead of creating a database by
        /// convention.
        /// </summary>
        public DashboardDB(): base("name=ConnectionString")
        {
        }

        /// <summary>
        /// Takes a literal connection string rather than a config name, and is reachable only
        /// through Create.
        /// </summary>
        private DashboardDB(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// История загрузки табелей в excel
        /// </summary>
        public virtual DbSet<ExcelSaveHistory> ExcelSaveHistories { get; set; }

        /// <summary>
        /// RelatedUserName 
        /// </summary>
        public virtual DbSet<RelatedUserName> RelatedUserNames { get; set; }

        /// <summary>
        /// RoleIndicator - Индикатор-Роли
        /// </summary>
        public virtual DbSet<RoleIndicator> RoleIndicators { get; set; }

        /// <summary>
        /// SalesPlans - Планы 
        /// </summary>
        public virtual DbSet<SalesPlans> SalesPlans { get; set; }


        /// <summary>
        /// История по справочнику Прайс Лист
        /// </summary>
        public virtual DbSet<PriceGood> PriceGoods { get; set; }
        /// <summary>
        /// История по справочнику детали Прайс Лист
        /// </summary>
        public virtual DbSet<PriceGoodsDetail> PriceGoodsDetails { get; set; }
        /// <summary>
        /// Good - Номенклатура
        /// </summary>
        public virtual DbSet<Good> Goods { get; set; }

        /// <summary>
        /// GoodsType - Класс товара
        /// </summary>
        public virtual DbSet<GoodsType> GoodsType { get; set; }

        /// <summary>
        /// KindPacking - Вид Упаковки
        /// </summary>
        public virtual DbSet<KindPacking> KindPackings { get; set; }

        /// <summary>
        /// Contact_Group - ?
        /// </summary>
        public virtual DbSet<Contact_Group> Contact_Groups { get; set; }

        /// <summary>
        /// GroupNMK - Группа Номенклатуры
        /// </summary>
        public virtual DbSet<GroupNMK> GroupNMK { get; set; }
        /// <summary>
        /// Plan - План
        /// </summary>
        public virtual DbSet<Plan> Plans { get; set; }
        /// <summary>
        /// KSPlan - КС-План
        /// </summary>
        public virtual DbSet<KSPlan> KSPlans { get; set; }
        /// <summary>
        /// Contact - Справочник контактов
        /// </summary>
        public virtual DbSet<Contact> Contacts { get; set; }

        /// <summary>
        /// CalculateData - Рассчитанные величины
        /// </summary>
        public virtual DbSet<CalculateData> CalculateData { get; set; }

        /// <summary>
        /// // CalculateDataByContacts - Рассчитанные величины по контактам
        /// </summary>
        public virtual DbSet<CalculateDataByContacts> CalculateDataByContacts { get; set; }

        /// <summary>
        /// // IndicatorsByPeriodRpt - Отчетные показатели вычисляемые по месяцам
        /// </summary>
        public virtual DbSet<IndicatorsByPeriodRpt> IndicatorsByPeriodRpt { get; set; }


        /// <summary>
        /// // Source - Источники данных
        /// </summary>
        public virtual DbSet<Source> Source { get; set; }

        /// <summary>
        /// // Kategory - Тектонические группы
        /// </summary>
        public virtual DbSet<Kategory> Kategory { get; set; }

        public virtual DbSet<Position> Positions { get; set; }

        /// <summary>
        /// Each Employee needs a Position through position_id, and employees also form a tree
        /// through parent_id (see OnModelCreating).
        /// </summary>
        public virtual DbSet<Employee> Employees { get; set; }

        public virtual DbSet<MainManager> MainManagers { get; set; }
        public virtual DbSet<FirstLevel> FirstLevels { get; set; }
        public virtual DbSet<Ent_Employee> Ent_Employees { get; set; }
        public virtual DbSet<MdxFilter> mdxFilters { get; set; }
        public virtual DbSet<MdxHierarchy> MdxHierarchy { get; set; }

        // ----------------------- For BCG ----------------------- //
        public virtual DbSet<bcg_InitialData> InitialDatas { get; set; }
        /// <summary>
        /// Detail rows cascade with their bcg_InitialData parent, so deleting an initial data row
        /// removes its details as well.
        /// </summary>
        public virtual DbSet<bcg_InitialDataDetails> InitialDataDetailses { get; set; }

        // ----------------------- For KPI ----------------------- //
        public virtual DbSet<KpiMatrix> KpiMatrix { get; set; }
        public virtual DbSet<KpiVariant> KpiVariants { get; set; }
        public virtual DbSet<KpiEmployeeVariantsByMonth> KpiEmployeeVariantsByMonth { get; set; }
        public virtual DbSet<KpiApprovalStatus> KpiApprovalStatuses { get; set; }
        /// <summary>
        /// Each KpiApproveHistory row needs a monthly KPI variant, an employee and an approval
        /// status, all set up in OnModelCreating.
        /// </summary>
        public virtual DbSet<KpiApproveHistory> ApproveHistories { get; set; }

        // ----------------------- For EDO ----------------------- //

        /// <summary>
        /// // Brand - Брэнд
        /// </summary>
        public virtual DbSet<Brand> Brands { get; set; }

        /// <summary>
        /// // Region - Регион номенклатуры
        /// </summary>
        public virtual DbSet<Region> Regions { get; set; }


        // ----------------------- For Salary ----------------------- //

        // Salary Сallculation
        public virtual DbSet<Salary> Salary { get; set; }
        /// <summary>
        /// Parameter rows belong to both a Salary and an indicator, and both foreign keys are
        /// required.
        /// </summary>
        public virtual DbSet<SalaryIndicatorParametrs> SalaryIndicatorParametrs { get; set; }
        /// <summary>
        /// Fines are deleted together with the Salary they belong to.
        /// </summary>
        public virtual DbSet<SalaryFines> SalaryFines { get; set; }

        // ----------------------- For Web application ----------------------- //

        public virtual DbSet<Module> Modules { get; set; }
        /// <summary>
        /// Every right needs a Module through module_id.
        /// </summary>
        public virtual DbSet<ModulesRight> ModulesRights { get; set; }

        public virtual DbSet<Dimension> Dimensions { get; set; }
        public virtual DbSet<DimensionCategory> DimensionCategories { get; set; }
        public virtual DbSet<RevisionHistory> RevisionHistories { get; set; }
        public virtual DbSet<ReportSetting> ReportSettings { get; set; }
        public virtual DbSet<UserSettingsGroup> UserSettingsGroups { get; set; }
        public virtual DbSet<ConfigurationValue> ConfigurationValues { get; set; }

        // ------------------------ For Tasks ------------------------ //

        public virtual DbSet<Task> Tasks { get; set; }
        public virtual DbSet<TaskState> TaskStates { get; set; }
        public virtual DbSet<TaskPost> TaskPosts { get; set; }
        public virtual DbSet<TaskFile> TaskFiles { get; set; }

        // ------------------------ For Reports ------------------------ //

        public virtual DbSet<CorrectDataType> CorrectDataTypes { get; set; }
        public virtual DbSet<CorrectData> CorrectDatas { get; set; }

        //------------------------- Для загрузки прайс листа----------------------//
        public virtual DbSet<BasicMaterial> BasicMaterials { get; set; }
        public virtual DbSet<BasicMaterialPrice> BasicMaterialPrices { get; set; }
        public virtual DbSet<BasicMaterialPriceType> BasicMaterialPriceTypes { get; set; }

        //------------------------- Для загрузки klookR3 и klook ------------------------//

        public virtual DbSet<ImportLog> ImportLogs { get; set; }
        public virtual DbSet<ContactCategory> ContactCategories { get; set; }

        public virtual DbSet<HackGoodGroup> HackGoodGroups { get; set; }
        public virtual DbSet<HackGoodsInGroup> HackGoodsInGroups { get; set; }

        // ----------------------- For Workflow ----------------------- //

        public virtual DbSet<Delivery> Deliveries { get; set; }
        public virtual DbSet<DeliveryDetail> DeliveryDetails { get; set; }

        /// <summary>
        /// Reads the connection string straight from ConfigurationManager and builds the context
        /// from it. If no ConnectionString entry exists, the indexer returns null and reading its
        /// ConnectionString property throws a NullReferenceException.
        /// </summary>
        public static DashboardDB Create()
        {
            string connString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

            var entityBuilder = new EntityConnectionStringBuilder();
            entityBuilder.Provider = "System.Data.SqlClient";
            entityBuilder.ProviderConnectionString = connString;
            return new DashboardDB(connString);
        }

        /// <summary>
        /// Entity Framework calls this once per context type while building the model and caches
        /// the result, so a change here affects every instance. WithRequired makes the foreign key
        /// non-nullable, and WithOptional makes it nullable. Where WillCascadeOnDelete is not
        /// called, required links cascade under the default convention and optional ones do not.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // A Good may have no group. In that case groupNMK_id is null, and deleting a GroupNMK
            // does not delete its goods.
            modelBuilder.Entity<GroupNMK>().HasMany(e => e.Goods).WithOptional(e => e.GroupNMK).HasForeignKey(e => e.groupNMK_id);

            // Modules form a tree through parent_id. A null parent_id marks a top-level module.
            modelBuilder.Entity<Module>().HasMany(e => e.Childs).WithOptional(e => e.Parent).HasForeignKey(el => el.parent_id);
            modelBuilder.Entity<Module>().HasMany(e => e.Rigths).WithRequired(e => e.Module).HasForeignKey(el => el.module_id);

            // A CalculateData row needs both a Source and an indicator, so a row can be inserted
            // only when both keys point to existing records.
            modelBuilder.Entity<Source>().HasMany(e => e.CalculateData).WithRequired(e => e.Source).HasForeignKey(e => e.source_id);
            modelBuilder.Entity<IndicatorsByPeriodRpt>().HasMany(e => e.CalculateData).WithRequired(e => e.Indicators).HasForeignKey(e => e.indicator_id);

            // CalculateDataByContacts follows the same two required links as CalculateData.
            modelBuilder.Entity<Source>().HasMany(e => e.CalculateDataByContacts).WithRequired(e => e.Source).HasForeignKey(e => e.source_id);
            modelBuilder.Entity<IndicatorsByPeriodRpt>().HasMany(e => e.CalculateDataByContacts).WithRequired(e => e.Indicators).HasForeignKey(e => e.indicator_id);

            // Every indicator must belong to a Kategory, and every dimension must belong to a
            // DimensionCategory.
            modelBuilder.Entity<Kategory>().HasMany(e => e.Indicators).WithRequired(e => e.Kategory).HasForeignKey(e => e.kategory_id);
            modelBuilder.Entity<DimensionCategory>().HasMany(e => e.Dimensions).WithRequired(e => e.DimensionCategory).HasForeignKey(e => e.dimensionCategory_id);

            // Initial data may exist without an indicator. Because this link does not cascade,
            // deleting an indicator leaves its initial data in place. The database rejects the
            // delete while rows still reference it, unless those rows are loaded so Entity
            // Framework can null out their indicator_id first.
            modelBuilder.Entity<IndicatorsByPeriodRpt>()
                .HasMany(e => e.InitialDatas)
                .WithOptional(e => e.Indicator)
                .HasForeignKey(e => e.indicator_id)
                .WillCascadeOnDelete(false);

            // Sales plans, salary parameters and KPI matrix rows each need an indicator through
            // indicator_id.
            modelBuilder.Entity<IndicatorsByPeriodRpt>().HasMany(e => e.SalesPlans).WithRequired(e => e.Indicator).HasForeignKey(e => e.indicator_id);
            modelBuilder.Entity<IndicatorsByPeriodRpt>().HasMany(e => e.SalaryIndicatorParametrs).WithRequired(e => e.Indicator).HasForeignKey(e => e.indicator_id);           
           
            modelBuilder.Entity<IndicatorsByPeriodRpt>().HasMany(e => e.KpiMatrix).WithRequired(e => e.Indicator).HasForeignKey(e => e.indicator_id);

            // The cascade is turned on explicitly, so removing an initial data row also removes
            // its details in the database.
            modelBuilder.Entity<bcg_InitialData>().HasMany(e => e.InitialDataDetails).WithRequired(e => e.InitialData).HasForeignKey(e => e.initialData_id).WillCascadeOnDelete(true);

            // Deleting a Salary removes its indicator parameters and fines in the database.
            modelBuilder.Entity<Salary>().HasMany(e => e.SalaryIndicatorParametrs).WithRequired(e => e.Salary).HasForeignKey(e => e.salary_id).WillCascadeOnDelete(true);
            modelBuilder.Entity<Salary>().HasMany(e => e.SalaryFines).WithRequired(e => e.Salary).HasForeignKey(e => e.salary_id).WillCascadeOnDelete(true);
            
            // A KPI variant owns its matrix rows and the monthly employee assignments that select
            // it. Both require variant_id.
            modelBuilder.Entity<KpiVariant>().HasMany(e => e.Matrix).WithRequired(e => e.Variant).HasForeignKey(e => e.variant_id);
            modelBuilder.Entity<KpiVariant>().HasMany(e => e.KpiEmployeeVariantsByMonth).WithRequired(e => e.Variant).HasForeignKey(e => e.variant_id);

            // Neither link from Position cascades, so a Position cannot be deleted while employees
            // or KPI variants still reference it.
            modelBuilder.Entity<Position>().HasMany(e => e.Employees).WithRequired(e => e.Position).HasForeignKey(e => e.position_id).WillCascadeOnDelete(false);
            modelBuilder.Entity<Position>().HasMany(e => e.KpiVariants).WithRequired(e => e.Position).HasForeignKey(e => e.position_id).WillCascadeOnDelete(false);

            // Positions form a tree through parent_id. A null parent_id marks a top-level
            // position. The self-reference does not cascade (it would form a cycle).
            modelBuilder.Entity<Position>().HasMany(el => el.ChildrenPositions).WithOptional(el => el.Parent).HasForeignKey(el => el.parent_id).WillCascadeOnDelete(false);

            // Employees form the staff hierarchy the same way. A null parent_id is a head of the
            // tree. The self-reference does not cascade either.
            modelBuilder.Entity<Employee>().HasMany(el => el.ChildrenEmployees).WithOptional(el => el.Parent).HasForeignKey(el => el.parent_id).WillCascadeOnDelete(false);
            // Sales plans, salary records and monthly KPI variants each require an employee_id.
            modelBuilder.Entity<Employee>().HasMany(e => e.SalesPlans).WithRequired(e => e.Employee).HasForeignKey(e => e.employee_id);
            modelBuilder.Entity<Employee>().HasMany(e => e.Salary).WithRequired(e => e.Employee).HasForeignKey(e => e.employee_id);
            modelBuilder.Entity<Employee>().HasMany(e => e.KpiEmployeeVariantsByMonth).WithRequired(e => e.Employee).HasForeignKey(e => e.employee_id);
            // Each approval history row belongs to exactly one monthly employee KPI variant
            // through employeeVariantsByMonth_id.
            modelBuilder.Entity<KpiEmployeeVariantsByMonth>().HasMany(e => e.ApproveHistories).WithRequired(e => e.EmployeeVariantsByMonth).HasForeignKey(e => e.employeeVariantsByMonth_id);

            // An approval history row also requires the employee who made the step and a status.
            // Both keys must be set before SaveChanges. This key does not cascade, so an approval
            // row has one cascade path, through its monthly KPI variant.
            modelBuilder.Entity<Employee>().HasMany(e => e.ApprovalHistories).WithRequired(e => e.Employee).HasForeignKey(e => e.employee_id).WillCascadeOnDelete(false);
            modelBuilder.Entity<KpiEmployeeVariantsByMonth>().HasMany(e => e.ApproveHistories).WithRequired(e => e.EmployeeVariantsByMonth).HasForeignKey(e => e.employeeVariantsByMonth_id);
            // approvalStatus_id records which KpiApprovalStatus the history step set.
            modelBuilder.Entity<KpiApprovalStatus>().HasMany(e => e.ApprovalHistories).WithRequired(e => e.ApprovalStatus).HasForeignKey(e => e.approvalStatus_id);

            //Для Прайс листа
            modelBuilder.Entity<BasicMaterial>().HasMany(x => x.BasicMaterialPrices).WithRequired(x => x.BasicMaterial).HasForeignKey(x => x.basicMaterial_id);
            modelBuilder.Entity<BasicMaterialPriceType>().HasMany(x => x.BasicMaterialPrices).WithRequired(x => x.BasicMaterialPriceType).HasForeignKey(x => x.basicMaterialPriceType_id);
            modelBuilder.Entity<Employee>().HasMany(x => x.BasicMaterialPrices).WithRequired(x => x.Employee).HasForeignKey(x => x.employee_id);

        }
    }
}
