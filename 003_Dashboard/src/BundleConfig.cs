/*
 * Registers the dashboard's script and style bundles with ASP.NET's System.Web.Optimization bundle
 * table. Two static arrays of BundleNode entries, taken from properties of a Bundles class, are
 * passed in turn to the AddScripts and AddStyles helpers of Core.Web.BundleConfig.BundleRegister,
 * together with the BundleCollection the caller supplies. After both are added, the bundleOptimize
 * app setting, read through Configuration.IsBundleOptimize, decides whether pages get the bundled
 * output or the individual files. A separate public array lists the paths of the section
 * view-model scripts.
 */
using System.Web;
using System.Web.Hosting;
using System.Web.Optimization;

namespace Dashboard
{
    /// <summary>
    /// Holds only static members. The arrays are set by static field initializers, which run before
    /// the body of RegisterBundles executes. That is why it does not matter that scripts and styles
    /// are declared after the method that reads them.
    /// </summary>
    public class BundleConfig
    {
        /// <summary>
        /// App-relative virtual paths of the section view-model scripts; the ~ prefix resolves to
        /// the application root. The order is kept as written. RegisterBundles does not read this
        /// array. It builds its bundles only from the scripts and styles arrays, so editing this
        /// list alone does not change what that method registers.
        /// </summary>
        public static readonly string[] viewModelsBundles = new[] {"~/Scripts/SectionViewModels/GraphicsViewModels.js", 
            "~/Scripts/SectionViewModels/ReceivableCardsViewModels.js",
            "~/Scripts/SectionViewModels/SalesCardsViewModels.js",
            "~/Scripts/SectionViewModels/SpeedometersViewModels.js",
            "~/Scripts/SectionViewModels/PieChartViewModels.js",
            "~/Scripts/SectionViewModels/WaffleChartViewModels.js",
            "~/Scripts/SectionViewModels/BasicMaterialTableViewModels.js"
        };

        /// <summary>
        /// Makes three steps in a fixed order: script nodes, then style nodes, then the global
        /// optimization switch. It reads no state besides the two static arrays and one app
        /// setting. Its only input is the collection it fills. Repeated calls hand the same nodes
        /// to the helpers again.
        /// </summary>
        public static void RegisterBundles(BundleCollection bundles)
        {
            // Each element is the Scripts node of a Bundles entry, handed over in the order the
            // scripts array lists them.
            Core.Web.BundleConfig.BundleRegister.AddScripts(bundles, scripts);
            // Styles use the Css node of each entry instead. Groups such as Kendo.kendo,
            // Arcticmodal, Tooltipster and HierarchyMenu appear in both arrays: one node carries
            // their scripts, the other their styles.
            Core.Web.BundleConfig.BundleRegister.AddStyles(bundles , styles) ;

            // EnableOptimizations is one static switch for the whole application and is set only
            // after both kinds of bundle are added. IsBundleOptimize yields false when
            // bundleOptimize is missing or not a boolean. For example, an absent key or the value
            // "yes" turns optimizations off, so each file is referenced separately. "true" or "
            // True " turns them on. Setting the switch here overrides the default that the
            // compilation debug setting would otherwise pick.
            BundleTable.EnableOptimizations = Configuration.IsBundleOptimize;
        }

        #region settings bundles

        /// <summary>
        /// Script bundles to register, in the order they are passed to AddScripts; the //scripts
        /// marker does not split the array. A bundle defined in Bundles but left out of this list
        /// is not registered by RegisterBundles, so a new script bundle needs its Scripts node
        /// added here. Every element must be a BundleNode, because new[] infers the array type from
        /// its elements.
        /// </summary>
        readonly static Core.Web.BundleConfig.BundleNode[] scripts = new[]
                                                                 {
                                                                     Bundles.SignalR.Scripts,
                                                                     Bundles.ChangeLogin.Scripts,
                                                                     Bundles.waffleChart.Scripts,
                                                                     Bundles.BasicMaterial.Scripts,
                                                                     Bundles.pieChart.Scripts,
                                                                     Bundles.speedometer.Scripts,
                                                                     Bundles.graphics.Scripts,
                                                                     Bundles.jquery.jquery.Scripts,
                                                                     Bundles.jquery.jqueryui.Scripts,
                                                                     Bundles.jquery.jqueryval.Scripts,
                                                                     Bundles.modernizr.Scripts,
                                                                     Bundles.scriptLoader.Scripts,
                                                                     Bundles.TestDataGrid.Scripts,
                                                                     Bundles.Knockout.Scripts,
                                                                     Bundles.Kendo.kendo.Scripts,
                                                                     Bundles.Kendo.kendoHelp.Scripts,
                                                                     Bundles.Kendo.kendoCustomize.Scripts,
                                                                     Bundles.Underscore.Scripts,
                                                                     Bundles.Tooltipster.Scripts,

//scripts
                                                                     Bundles.layout.Scripts,
                                                                     Bundles.Extentions.Scripts,
                                                                     Bundles.ExportExcel.Scripts,
                                                                     Bundles.FilterControl.Scripts,
                                                                     Bundles.UserSetting.Scripts,
                                                                     Bundles.Reports.SalesIndicatorByContact.Scripts,
                                                                     Bundles.D3.Scripts,
                                                                     Bundles.Moment.Scripts,
                                                                     Bundles.bootstrapplugins.Scripts,
                                                                     Bundles.Helpers.Scripts,
                                                                     Bundles.Reports.BubbleChart.BubbleChartReport.Scripts,
                                                                     Bundles.Reports.SalesIndicatorByContactOLAP.Scripts,
                                                                     Bundles.Reports.DebitoreReport.Scripts,
                                                                     Bundles.Reports.DebitoreReportOlap.Scripts,
                                                                     Bundles.Reports.SalesIndicatorByNomenclature.Scripts,
                                                                     Bundles.Reports.SalesIndicatorByNomenclatureOLAP.Scripts,
                                                                     Bundles.Reports.SaleReport.Scripts,
                                                                     Bundles.Reports.ReportHelper.Scripts,
                                                                     Bundles.Reports.ReportByPeriods.Scripts,
                                                                     Bundles.Reports.ReportByPeriodsOLAP.Scripts,
                                                                     Bundles.Reports.AnalizeByPeriods.Scripts,
                                                                     Bundles.Reports.AnalizeByPeriodsOLAP.Scripts,
                                                                     Bundles.Reports.TestDataChart.Scripts,
                                                                     Bundles.Reports.PlanFactReport.Scripts,
                                                                     Bundles.Reports.PlanFactKS.Scripts,
                                                                     Bundles.dataProvider.Scripts,
                                                                     Bundles.dataUrlProvider.Scripts,
                                                                     Bundles.koViewModels.Scripts,
                                                                     Bundles.Flot.Scripts,
                                                                     Bundles.Bootstrap.Scripts,
                                                                     Bundles.Reports.DebitorReportScript.Scripts,
                                                                     Bundles.Reports.DebitorReportGridByTempReport.Scripts,
                                                                     Bundles.Reports.GeneralStatementScript.Scripts,
                                                                     Bundles.Reports.SalesIndicatorReportOLAPContactScript.Scripts,
                                                                     Bundles.DeleteModalWindowScript.Scripts,
                                                                     Bundles.Reports.SalesPlansKpiGetVariantsListScript.Scripts,
                                                                     Bundles.SectionViewModels.Scripts,
                                                                     Bundles.SectionViewModelsTest.Scripts,
                                                                     Bundles.Constants.Scripts,
                                                                     Bundles.Reports.BCGReport.Scripts,
                                                                     Bundles.Reports.SavedBCGReport.Scripts,
                                                                     Bundles.Arcticmodal.Scripts,
                                                                     Bundles.LoadAnimate.Scripts,
                                                                     Bundles.AccessRights.Scripts,
                                                                     Bundles.AccessModules.Scripts,
                                                                     Bundles.SalesSalaryScript.Scripts,
                                                                     Bundles.Reports.MatrixKPI.Scripts,
                                                                     Bundles.Reports.SalesPlansKPI.Scripts,
                                                                     Bundles.Reports.PlanGrid.Scripts,
                                                                     Bundles.Reports.KSPlans.Scripts,
                                                                     Bundles.SectionIndexScript.Scripts,
                                                                     Bundles.Reports.TestDataReportScript.Scripts,
                                                                     Bundles.HierarchyMenu.Scripts,
                                                                     Bundles.PrMonthAlert.Scripts,
                                                                     Bundles.Task.Scripts,
                                                                     Bundles.LayoutAsync.Scripts
                                                                 };
        /// <summary>
        /// Style bundles passed to AddStyles, built from the Css node of each entry in the order
        /// listed. A group with both scripts and styles, such as FilterControl or LoadAnimate, has
        /// to appear in both arrays before both kinds are registered.
        /// </summary>
        readonly static Core.Web.BundleConfig.BundleNode[] styles = new[]
                                                                 {
                                                                     Bundles.MainCss.Css,
                                                                     Bundles.Kendo.kendo.Css,
                                                                     Bundles.Kendo.KendoStandart.Css,
                                                                     Bundles.Arcticmodal.Css,
                                                                     Bundles.Fontawesome.Css,
                                                                     Bundles.BCG.Css,
                                                                     Bundles.AccessRights.Css,
                                                                     Bundles.HighlightStyle.Css,
                                                                     Bundles.DeliveryStyle.Css,
                                                                     Bundles.HierarchyMenu.Css,
                                                                     Bundles.GeneralStatementCss.Css,
                                                                     Bundles.SalesSalaryStyleCss.Css,
                                                                     Bundles.FilterControl.Css,
                                                                     Bundles.LoginStyle.Css,
                                                                     Bundles.BootstrapTagsInput.Css,
                                                                     Bundles.SectionMain.Css,
                                                                     Bundles.LoadAnimate.Css,
                                                                     Bundles.Reports.SalesIndicatorReportOLAPController.Css,
                                                                     Bundles.Tooltipster.Css,
                                                                     Bundles.TaskPostsTape.Css
                                                                 };

        #endregion
    }
}
