/*
 * Declares the site's script and style bundles as static BundleConfig.BundleNode fields, one small
 * static class per feature with a Scripts field, a Css field or both. Each node pairs a Key, the
 * virtual path the bundle is requested by, with fileUrls, the app-relative files that go into it
 * in array order. Each class's static initializer creates its nodes once, and the readonly fields
 * keep those references afterwards. A node can also list other nodes in childs, as LayoutAsync
 * does, so one key brings several feature bundles with it.
 */
using Core.Web;
using System.Web;
using System.Web.Optimization;

namespace Dashboard.Bundles
{
    using BundleConfig = Core.Web.BundleConfig;

    public static class AccessModules
    {
        /// <summary>
        /// In this file, keys under ~/bundles hold scripts and keys under ~/Content or
        /// ~/font-awesome hold stylesheets. Renaming a Key changes the path the bundle is requested
        /// by.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/AccessModules",
            fileUrls = new[]
                {
                    "~/Scripts/AccessRights/AccessModules.js",
                }
        };
    }
    public static class AccessRights
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/AccessRights",
            fileUrls = new[]
                {
                    "~/Scripts/AccessRights/AccessRightsGrid.js"
                }
        };
        /// <summary>
        /// A feature's style node sits beside its script node, so the pair is reached as
        /// AccessRights.Scripts and AccessRights.Css.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/AccessRights/css",
            fileUrls = new[]{
                "~/Content/AccessRights.css",
            }
        };
    }
    public static class Arcticmodal
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/arcticmodal",
            fileUrls = new[]{
                "~/Scripts/arcticmodal/jquery.arcticmodal.js",
                "~/Scripts/arcticmodal/jquery.arcticmodal-0.3.min.js",
            }
        };

        /// <summary>
        /// The arcticmodal stylesheet is read from the Scripts folder, while its Key places the
        /// bundle under ~/Content.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/arcticmodal/css",
            fileUrls = new[]{
                "~/Scripts/arcticmodal/jquery.arcticmodal-0.3.css"
            }
        };
    }
    public static class ArcticmodalJs
    {
        /// <summary>
        /// This node has the same Key, ~/bundles/arcticmodal, as Arcticmodal.Scripts, but it takes
        /// its files from Scripts/Controls/arcticmodal. The two are separate node objects with
        /// different file lists under one path.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/arcticmodal",
            fileUrls = new[]{
                "~/Scripts/Controls/arcticmodal/jquery.arcticmodal.js",
                "~/Scripts/Controls/arcticmodal/jquery.arcticmodal-0.3.min.js"
            }
        };
    }
    public static class BasicMaterial
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/basicMaterial",
            fileUrls = new[] {
                "~/Scripts/Controls/basicMaterial.js",
            }
        };
    }
    public static class BCG
    {
        /// <summary>
        /// The stylesheet comes from Content/reports, although the Key sits under Content/BCG.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css  = new BundleConfig.BundleNode
        {
            Key = "~/Content/BCG/css",
            fileUrls = new[] {
                "~/Content/reports/BCG.css",
            }
        };
    }
    public static class Bootstrap
    {
        /// <summary>
        /// Order matters in this list. bootstrap.js comes first, each ru locale file follows the
        /// picker it adds a language to, and bootstrap-date-init.js comes after all three pickers.
        /// Moving a line can leave a locale or the init script ahead of the picker it works on.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/bootstrap",
            fileUrls = new[]{
                        "~/Scripts/bootstrap/bootstrap.js",
                        "~/Scripts/bootstrap/bootstrap-datepicker/bootstrap-datepicker.js",
                        "~/Scripts/bootstrap/bootstrap-datepicker/locales/bootstrap-datepicker.ru.min.js",
                        "~/Scripts/bootstrap/bootstrap-datetimepicker/bootstrap-datetimepicker.js",
                        "~/Scripts/bootstrap/bootstrap-datetimepicker/locales/bootstrap-datetimepicker.ru.js",
                        "~/Scripts/bootstrap/bootstrap-timepicker/bootstrap-timepicker.js",
                        "~/Scripts/bootstrap/bootstrap-date-init.js",
                        "~/Scripts/bootstrap/respond.js"
                  }
        };
        /// <summary>
        /// Because the class is nested inside Bootstrap, its node is reached as
        /// Bootstrap.BootstrapModalJs.Scripts, the path LayoutAsync uses. The modal manager script
        /// is listed before bootstrap-modal.js.
        /// </summary>
        public static class BootstrapModalJs
        {
            public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
            {
                Key = "~/bundles/bootstrapModal",
                fileUrls = new[]{
                        "~/Scripts/bootstrap-modal-master/bootstrap-modalmanager.js",
                        "~/Scripts/bootstrap-modal-master/bootstrap-modal.js",
                  }
            };
        }
    }
    /// <summary>
    /// Unlike its neighbours, this class is not declared static. It holds only a static field, so
    /// no instance is needed to reach the node.
    /// </summary>
    public class bootstrapplugins
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/bootstrap-plugins",
            fileUrls = new[]
                        {
                            "~/Scripts/bootstrap/bootstrap-slider.min.js",
                            "~/Scripts/bootstrap/bootstrap-tagsinput.min.js",
                            "~/Scripts/bootstrap/bootstrap3-typeahead.min.js"
                        }
        };
    }
    public static class BootstrapTagsInput
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/bootstrap-tagsinput/css",
            fileUrls = new[] {
                        "~/Content/bootstrap-tagsinput.css",
                         }
        };
    }
     public static class ChangeLogin
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/ChangeLogin",
            fileUrls = new[] {
                  //Пользовательские скрипты
                  "~/Scripts/ChangeLogin.js",
              }
        };
    }
    public static class ExportExcel
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/ExpoertExcel",
            fileUrls = new[] {
                //Скрипт по отправке доступа к Excel Выгрузке по Дебиторке.
                "~/Scripts/Reports/ExportExcel.js",
              }
        };
    }
    public static class SignalR
    {
        /// <summary>
        /// The SignalR client file name carries its version number, so moving to another build
        /// means editing this path. taskNotifications.js is listed after the library, in the same
        /// bundle.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/signalR",
            fileUrls = new[] {
                        //SignalR
                        "~/Scripts/jquery/SignalR/jquery.signalR-2.2.1.min.js",
                        "~/Scripts/taskNotifications.js",
              }
        };
    }
    public static class TaskPostsTape
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/Tasks/TaskPostsTape",
            fileUrls = new[] {
                        "~/Content/Tasks/TaskPostsTape.css",
              }
        };
    }
    public static class LayoutAsync
    {
        /// <summary>
        /// Combines two scripts of its own with three child nodes: the bootstrap modal scripts, the
        /// jquery validation scripts and Pnotify. Reading those static fields runs their classes'
        /// static initializers first, so the childs array is built from nodes that already exist,
        /// even though Pnotify is declared further down. Declaration order between classes does not
        /// matter here.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/LayoutAsync",
            fileUrls = new[] {
                                "~/Scripts/logging.js",
                                "~/Scripts/bootstrap-typeahead.js",

              },
            childs = new[] {
                            Bootstrap.BootstrapModalJs.Scripts, 
                            JqueryMain.JqueryValidateJs.Scripts,
                            Pnotify.Scripts, 
              }

        };
    }
    public static class Pnotify
     { 
        /// <summary>
        /// Holds only the pnotify scripts. The matching pnotify.custom.min.css is part of
        /// LoadAnimate.Css, which is where these notifications get their styles.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/pnotify",
            fileUrls = new[] {
                    "~/Scripts/controls/pnotify/pnotify.custom.min.js",
                    "~/Scripts/controls/pnotify/notification.js",
                    "~/Scripts/controls/pnotify/taskNotificationControl.js"
              }
        };
    }
    public static class Constants
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/constants",
            fileUrls = new[] {
                    "~/Scripts/controls/constants.js",
              }
        };
    }
    public static class dataProvider
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {

            Key = "~/bundles/dataProvider",
            fileUrls = new[] {
                    "~/Scripts/controls/dataProvider.js",
                    "~/Scripts/controls/dataArrays.js"
              }
        };
    }
    public static class dataUrlProvider
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/dataUrlProvider",
            fileUrls = new[] {
                    "~/Scripts/controls/reportUrlProvider.js"
              }
        };
    }
    public static class DeleteModalWindowScript
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/DeleteModalWindowScript",
            fileUrls = new[] {
                 //Скрипт по Асинхронному обновлению страницы КП при удалении Работы, и появлении окна удаления.
                "~/Scripts/DeleteModalWindowScript.js",
              }
        };
    }
    public static class DeliveryStyle
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/DeliveryStyle/css",
            fileUrls = new[] {
                        "~/Content/DeliveryStyle.css",
              }
        };
    }
    public static class Extentions
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/Extentions",
            fileUrls = new[] {
                "~/Scripts/Extentions/DateExt.js",
              }
        };
    }
    public static class FilterControl
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {
            Key = "~/Content/FilterControl/css",
            fileUrls = new[] {
                        "~/Content/FilterControl.css",
              }
        };
        /// <summary>
        /// Css and Scripts are independent nodes with their own keys, so using one does not bring
        /// in the other.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/FilterControl",
            fileUrls = new[] {
                "~/Scripts/Reports/FilterControl.js",
              }
        };
    }
    public static class Flot
    {
        /// <summary>
        /// jquery.flot.js comes first because the other files are flot plugins that attach to it.
        /// Time, symbol, trendline, axis-label, tick-rotation and pie support all load together
        /// under one key.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {

            Key = "~/bundles/flot",
            fileUrls = new[] {
                "~/Scripts/flot/jquery.flot.js",
                "~/Scripts/flot/jquery.flot.time.js",
                "~/Scripts/flot/jquery.flot.tickrotor.js",
                "~/Scripts/flot/jquery.flot.trendline.js",
                "~/Scripts/flot/jquery.flot.symbol.js",
                "~/Scripts/flot/jquery.flot.axislabels.js",
                "~/Scripts/flot/jquery.flot.pie.js",
              }
        };
    }
    public static class Fontawesome
    {
        /// <summary>
        /// This is the only key outside ~/bundles and ~/Content; the stylesheet itself is read from
        /// Content.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/font-awesome/css",
            fileUrls = new[] {
                "~/Content/font-awesome.css",
              }
        };
    }
    public static class GeneralStatementCss
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/GeneralStatementCss",
            fileUrls = new[] {
                "~/Content/GeneralStatement/Index.css",
              }
        };
    }
    public static class graphics
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/graphics",
            fileUrls = new[] {
                        "~/Scripts/controls/graphics.js"
              }
        };
    }
    public static class Helpers
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/helpers",
            fileUrls = new[] {
                        "~/Scripts/Helpers/string-note.js",
              }
        };
    }
    public static class HierarchyMenu
    {
        /// <summary>
        /// In both lists the treeview library comes before the HierarchyMenu file:
        /// bootstrap-treeview.css before HierarchyMenu.css here, and bootstrap-treeview.js before
        /// HierarchyMenu.js in Scripts.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/HierarchyMenu",
            fileUrls = new[] {
                "~/Content/bootstrap-treeview.css",
                "~/Content/HierarchyMenu.css"
              }
        };
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/HierarchyMenu",
            fileUrls = new[] {
                "~/Scripts/bootstrap/bootstrap-treeview.js",
                "~/Scripts/Controls/HierarchyMenu.js",
              }
        };
    }
    public static class HighlightStyle
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/HighlightStyle/css",
            fileUrls = new[] {
                "~/Content/HighlightStyle.css",
              }
        };
    }
    public static class Knockout
    {
        /// <summary>
        /// {version} is the System.Web.Optimization placeholder that matches a version number in a
        /// file name, so an updated knockout file can be picked up without editing this path once
        /// it reaches Bundle.Include. The mapping plugin and koExt.js follow knockout itself.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/knockout",
            fileUrls = new[] {
                        "~/Scripts/knockout/knockout-{version}.js",
                        "~/Scripts/knockout/knockout.mapping-latest.js",
                        "~/Scripts/controls/koExt.js",
              }
        };
    }
    public static class koViewModels
    {
        /// <summary>
        /// Bundles the knockout view models with faceDataManager.js from the Section folder. This
        /// node lists no childs, so it does not bring in Knockout.Scripts.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode { 
            Key = "~/bundles/koViewModels",
            fileUrls = new[] {
                    "~/Scripts/controls/koViewModels.js",
                    "~/Scripts/Section/faceDataManager.js",
              } 
        };
    }
    public static class layout
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/layout",
            fileUrls = new[] {
                        "~/Scripts/mainMenu.js",
              }
        };
    }
    public static class LoadAnimate
    {
        /// <summary>
        /// Besides the loading-animation styles, this bundle carries the pnotify stylesheet for
        /// Pnotify.Scripts.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/LoadAnimate/css",
            fileUrls = new[] {
                "~/Content/LoadAnimate.css",
                "~/Content/pnotify/pnotify.custom.min.css",
              }
        };
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/loadAnimate",
            fileUrls = new[] {
                        "~/Scripts/loadAnimate.js",
              }
        };
    }
    public static class LoginStyle
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/LoginStyle/css",
            fileUrls = new[] {
                "~/Content/LoginStyle.css",
              }
        };
    }
    public static class MainCss
    {
        /// <summary>
        /// The general style bundle: bootstrap.css comes first, then the three picker themes, and
        /// site.css last. Because site.css comes last, its rules follow the library styles and win
        /// over them at equal specificity.
        /// </summary>
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/css",
            fileUrls = new[]{
                "~/Content/bootstrap.css",
                "~/Content/bootstrap-datepicker/bootstrap-datepicker3.css",
                "~/Content/bootstrap-datepicker/bootstrap-datetimepicker.css",
                "~/Content/bootstrap-datepicker/bootstrap-timepicker.css",
                "~/Content/site.css"
            }
        };
    }
    public static class modernizr
    {
        /// <summary>
        /// The trailing * is a bundling wildcard, so every file in Scripts whose name starts with
        /// modernizr- goes into this bundle.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/modernizr",
            fileUrls = new[]{
                "~/Scripts/modernizr-*"
            }
        };
    }
    public static class Moment
    {
        /// <summary>
        /// A single minified moment build that includes all of its locales.
        /// </summary>
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/moment",
            fileUrls = new[]{
                "~/Scripts/moment-with-locales.min.js"
            }
        };
    }
    public static class pieChart
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/pieChart",
            fileUrls = new[] {
                        "~/Scripts/controls/pieChart.js"
              }
        };
    }
    public static class PrMonthAlert
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/PrMonthAlert",
            fileUrls = new[] {
                //Только для Предупреждения в Отчете по продажам с частоной 
                "~/Scripts/Reports/OnlyForPrMonthAlert.js",
              }
        };
    }
    public static class SalesSalaryScript
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/SalesSalaryScript",
            fileUrls = new[] {
                //Скрипт по Отчету о Продажам - Обновление данных отчета о Продажах. Обновление информации в случае изменения параметров.
                "~/Scripts/SalesSalaryScript.js",
              }
        };
    }
    public static class SalesSalaryStyleCss
    {
        public static readonly BundleConfig.BundleNode Css = new BundleConfig.BundleNode
        {

            Key = "~/Content/SalesSalaryStyle/css",
            fileUrls = new[] {
                "~/Content/SalesSalaryStyle.css",
              }
        };
    }
    public static class scriptLoader
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/scriptLoader",
            fileUrls = new[] {
                        "~/Scripts/scriptLoader.js"
              }
        };
    }
    public static class SectionIndexScript
    {
        public static readonly BundleConfig.BundleNode Scripts = new BundleConfig.BundleNode
        {
            Key = "~/bundles/SectionIndexScript",
            fileUrls = new[] {
                 "~/Scripts/Section/SectionIndexScript.js",
              }
        };
    }
}
