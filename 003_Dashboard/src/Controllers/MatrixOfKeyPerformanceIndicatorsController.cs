/*
 * Serves a page and Ajax endpoints for viewing and editing a matrix of KPI weights per position,
 * variant and production month. Index builds a position tree menu and current production-month
 * labels. GetPositionMenuItems limits that tree to the user's own branch unless the user holds one
 * of four roles. GetKPI loads the matrix for a position and month, seeding it from the previous
 * month when it is empty, and GetJson serialises indicators with their per-variant weights.
 * UpdateKPI checks the position against the same menu, then UpdateValues adds, changes or removes
 * KpiMatrix rows before a single SaveChanges.
 */
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using DashboardModels.Models.Extensions;
using DashboardModels.Models.HierarchyMenu;
using DashboardModels.Models.KPI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Services;
using Dashboard.Controllers.Reports;
using OLAP.Mdx.Common;
using Core.Web;
using Newtonsoft.Json;
using SystemExt;
using SystemExt.Collections;
using Core.Web.Security.Principal;
using System.Text;

namespace Dashboard.Controllers
{
    public class MatrixOfKeyPerformanceIndicatorsController : Reports.BaseController
    {
   
       #region Методы

       #region Публичные

       /// <summary>
       /// Основная таблица для отображения иерархического меню является представлением главной страницы
       /// </summary>   
       /// <returns></returns>

       public ActionResult Index()
       {
           try
           {
               // The menu array is reused for the tree data below, and it may be null when
               // GetPositionMenuItems failed or found no employee for the login.
               ViewBag.HierarchyMenuItems = GetPositionMenuItems();
               
               // All four values come from the current time: the production month string, its
               // title, and its first and last days formatted as dd.MM.yyyy.
               ViewBag.ProductionDate = DateMdxHelper.GetProductionMonthYearString(DateTime.Now);
               ViewBag.ProductionDateTitle = DateMdxHelper.GetProductionMonthTitle(DateTime.Now);
               ViewBag.ProductionDateBegin = DateTime.Now.BeginProductionMonth().ToString("dd.MM.yyyy");
               ViewBag.ProductionDateEnd = DateTime.Now.EndProductionMonth().ToString("dd.MM.yyyy");

               // The data is serialised twice: Newtonsoft produces JSON text, and
               // JavaScriptSerializer then encodes that text as a JSON string literal, so the view
               // receives a quoted string.
               ViewBag.TreeViewData = new JavaScriptSerializer().Serialize(JsonConvert.SerializeObject(HierarchyMenuInfo.GetTreeViewData(ViewBag.HierarchyMenuItems), Newtonsoft.Json.Formatting.None));

               return View();
           }
           catch (Exception ex)
           {
               // Any failure while preparing the page is logged and the Error view is rendered
               // instead.
               logger.WebError(string.Format("При обращении к Index произошла ошибка {0}", ex));
               return View("Error");
           }
       }

       #endregion

       #region Вспомогательные методы

       /// <summary>
       /// Заполняет модель массивом для выпадающего списка должностей и подразделений
       /// </summary>
       /// <returns></returns>

       private HierarchyMenuInfo[] GetPositionMenuItems()
       {
           HierarchyMenuInfo[] positionsMenuItems = null;
           try
           {
               // All positions are loaded into memory before projecting to menu items and are
               // sorted by treeKey.
               var positions = db.Positions.ToArray().Select(el => new HierarchyMenuInfo(true) { id = el.id, name = el.name, treeKey = el.treeKey, parent_id = el.parent_id }).OrderBy(el => el.treeKey).ToArray();
               // Users in any of these four roles see every position; everyone else sees only
               // their own branch.
               if (!User.IsInRoles("Administrator", "Director", "SmallAdmin", "Accountant"))
               {
                   var userName = User.Identity.Name;

                   // The employee is matched by login name; if none is found, the result stays
                   // null.
                   Employee employee = db.Employees.FirstOrDefault(e => e.userName == userName);
                   if (employee != null)
                   {
                       var parentPositionId = employee.position_id;
                       var parentPosition  = db.Positions.FirstOrDefault(p => p.id == parentPositionId);
                       // A position is kept when its treeKey contains the employee's position
                       // treeKey, so the employee's own position is always included along with
                       // those whose keys extend it.
                       if (parentPosition != null)
                           positionsMenuItems = positions.Where(p => p.treeKey.Contains(parentPosition.treeKey)).ToArray();
                   }
               }
               else
                   positionsMenuItems = positions.ToArray();

               // Paddings are computed on the filtered array, so indentation reflects only the
               // visible items.
               HierarchyMenuInfo.SetPaddings(positionsMenuItems);
           }
           catch (Exception e)
           {
               // Exceptions are swallowed after logging, so callers receive null if the failure
               // happened before the assignment.
               logger.WebError(string.Format("Ошибка  в методе MatrixOfKeyPerformanceIndicatorsController-GetPositionMenuItems {0} ", ""), e);
           }

           return positionsMenuItems;
       }

       #endregion

       #region Методы, вызываемые с страницы на Ajax

       /// <summary>
       /// Возвращает таблицу для матрицы
       /// </summary>
       /// <param name="position_id">Id должности для вывода матрицы по KPI</param>
       /// <param name="date">Дата формирования матрицы</param>
       /// <returns></returns>

       [WebMethod]
       public ActionResult GetKPI(int position_id, string date, bool cbViewAllIndicator)
       {
           try
           {
               // The date string is parsed as a production month, and that month selects the
               // matrix rows.
               var parsedDate = SystemExt.DateTimeExt.ParseProductionMonth(date);

               KpiMatrixDbManager kpiMatrixDbManager = new KpiMatrixDbManager(db, parsedDate, position_id);
               // The matrix is materialised so its length can be checked and it can be reused for
               // filtering and JSON.
               var matrix = kpiMatrixDbManager.GetKpiMatrix().ToArray();

               if (matrix.Length == 0)
               {
                   // An empty month is seeded from the previous month and then read again; if that
                   // month is empty too, the matrix stays empty.
                   kpiMatrixDbManager.CopyFromPrevMonth();
                   matrix = kpiMatrixDbManager.GetKpiMatrix().ToArray();
               }

               IQueryable<IndicatorsByPeriodRpt> indicators = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt).WithoutGrowthIndicators().ForPlans();

               // Unless all indicators are requested, only indicators that already have matrix
               // rows are returned.
               if (!cbViewAllIndicator)
               {
                   var indicatorsIds = matrix.Select(el => el.indicator_id).ToArray();
                   indicators = indicators.Where(ind => indicatorsIds.Contains(ind.id));
               }

               var json = GetJson(indicators.ToArray(), matrix);

               // GetJson already returns serialised text, so it is sent as raw content rather than
               // through Json().
               return Content(json, "text/json");
           }
           catch (Exception ex)
           {
               logger.WebError(string.Format("Ошибка при получении данных матрицы КПР"), ex);
               // Failures return a false flag as JSON rather than the Error view, so the Ajax
               // caller can detect them.
               return Json(new J<bool>(false));
           }
       }

       /// <summary>
       /// Обновляет вес KPI
       /// </summary>
       /// <param name="values">Значения</param>
       /// <param name="date">Дата</param>
       /// <returns></returns>
       [HttpPost]
       [WebMethod]
       public ActionResult UpdateKPI(int position_id, string values, string date)
       {
           try
           {
               var parsedDate = SystemExt.DateTimeExt.ParseProductionMonth(date);

               // The values parameter is a JSON array of MatrixValue items, each carrying
               // indicatorId, variantId and value.
               var matrixValues = new JavaScriptSerializer().Deserialize<IEnumerable<MatrixValue>>(values);

               // Менять веса можно только у должностей, которые пользователь видит в меню
               var positions = GetPositionMenuItems();
               // The same visibility rules as the menu apply, so a position outside the user's
               // tree is rejected before any change is made.
               if (positions == null || positions.All(el => el.id != position_id))
               {
                   return Json(new J<bool>(false));
               }

               try
               {
                   // Existing rows are indexed by indicator and then by variant; a duplicate
                   // indicator/variant pair makes ToDictionary throw, which the catch below
                   // reports as false.
                   var matrixValuesFromDb = new KpiMatrixDbManager(db, parsedDate, position_id).GetKpiMatrix()
                                    .GroupBy(el => el.indicator_id)
                                    .ToDictionary(el => el.Key, gr => gr.ToDictionary(el => el.variant_id, el => el));

                   UpdateValues(matrixValues, matrixValuesFromDb, parsedDate);

                   // All additions, removals and value changes are committed together by this one
                   // call.
                   db.SaveChanges();
                   return Json(new J<bool>(true));
               }
               catch (Exception ex)
               {
                   logger.WebError(string.Format("Ошибка при получении данных матрицы КПР"), ex);
                   return Json(new J<bool>(false));
               }
           }
           catch (Exception e)
           {
               // This outer handler covers failures in date parsing, deserialisation and the menu
               // lookup.
               logger.WebError(string.Format("При выполнении операции UpdateKPI с value = {0}, date = {1} ошибка {2} ", values, date, e));
               return View("Error");
           }
       }

       private void UpdateValues(IEnumerable<MatrixValue> matrixValues, Dictionary<int, Dictionary<int, KpiMatrix>> matrixValuesFromDb, DateTime month)
       {
           // A zero value means no weight, so existing rows for zero entries are collected for
           // deletion; the query is lazy and runs when RemoveRange enumerates it.
           var unnecessaryEntities = matrixValues.Where(el => el.value == decimal.Zero).Select(el => GetMatrixValueFromDb(matrixValuesFromDb, el))
               .Where(rv => rv != null);

           db.KpiMatrix.RemoveRange(unnecessaryEntities);

           foreach (var updatedValue in matrixValues)
           {
               var valueFromDb = GetMatrixValueFromDb(matrixValuesFromDb, updatedValue);

               // Zero values never create a row; they only remove one that already exists.
               if (updatedValue.value == decimal.Zero)
               {
                   if (valueFromDb != null)
                   {
                       db.KpiMatrix.Remove(valueFromDb);
                   }
               }
               else
               {
                   if (valueFromDb == null)
                   {
                       // A new row is built from the submitted indicator and variant and the
                       // parsed month, and it is added to the context before its value is set.
                       valueFromDb = new KpiMatrix { indicator_id = updatedValue.indicatorId, variant_id = updatedValue.variantId, month = month };
                       db.KpiMatrix.Add(valueFromDb);
                   }

                   // The value is written to either the tracked existing row or the newly added
                   // one.
                   valueFromDb.value = updatedValue.value;
               }
           }
       }

       /// <summary>
       /// Returns null when either the indicator key or the variant key is absent.
       /// </summary>
       private static KpiMatrix GetMatrixValueFromDb(Dictionary<int, Dictionary<int, KpiMatrix>> matrixValuesFromDb, MatrixValue matrixValue)
       {
           KpiMatrix rv = null;

           if (matrixValuesFromDb.ContainsKey(matrixValue.indicatorId))
           {
               matrixValuesFromDb[matrixValue.indicatorId].TryGetValue(matrixValue.variantId, out rv);
           }

           return rv;
       }

       /// <summary>
       /// Формирует ответ для таблицы
       /// </summary>
       /// <param name="indicators">Перечень весов KPI</param>
       /// <param name="kpiMatrix">Значения матрицы по вариантам</param>
       /// <returns></returns>
       private string GetJson(IndicatorsByPeriodRpt[] indicators, KpiMatrix[] kpiMatrix)
       {
           StringBuilder sb = new StringBuilder();

           // Matrix rows are grouped by indicator into (variant, value) pairs for lookup per row.
           var dict = kpiMatrix.GroupBy(el => el.indicator_id).ToDictionary(el => el.Key, gr => gr.Select(el => new Pair<int, decimal>(el.variant_id, el.value)));

           sb.Append("[");
           for (int i = 0; i < indicators.Length; i++)
           {
               var indicatorByPeriodRpt = indicators[i];

               // Each indicator becomes one object; for example, indicator 5 with variants 1 and 2
               // yields {"id": 5, "name": "...", "variant1": 0.3, "variant2": 0.7}.
               sb.AppendFormat("{{\"id\": {0}, \"name\": \"{1}\"", indicatorByPeriodRpt.id, System.Web.HttpUtility.JavaScriptStringEncode(indicatorByPeriodRpt.name));

               if (dict.ContainsKey(indicatorByPeriodRpt.id))
               {
                   foreach (var pair in dict[indicatorByPeriodRpt.id])
                   {
                       // InvariantCulture keeps the decimal point as a dot whatever the server
                       // culture is, so the numbers stay valid JSON.
                       sb.AppendFormat(CultureInfo.InvariantCulture, ", \"variant{0}\": {1}", pair.Key, pair.Value);
                   }
               }

               sb.Append("}");

               // A comma is placed only between objects, so an empty indicator list produces [].
               if(i < indicators.Length - 1)
               {
                   sb.Append(",");
                }
            }
           sb.Append("]");

           return sb.ToString();
       }

       #endregion

       [WebMethod]
       public ActionResult GetVariantsForGridColumns(int position_id)
       {
           try
           {
               Variants[] result = db.KpiVariants.GetVariants(position_id).ToArray();
               // AllowGet is required for the JSON result to be served to a GET request.
               return Json(result, JsonRequestBehavior.AllowGet);
           }
           catch (Exception e)
           {
               logger.WebError(string.Format("При выполнении операции GetVariantsForGridColumns с position_id = {1} ошибка {0} ", e, position_id));
               return View("Error");
           }
       }

       #endregion
   }
}
