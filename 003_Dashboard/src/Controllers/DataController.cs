/*
 * Serves dashboard data as JSON, chiefly for the person slice requested through Face. Face turns
 * the optional filter JSON and date into arguments and picks the month accounting for that date.
 * It then hands both to FaceData and wraps its result as { success, data }. A user-view error
 * comes back to the client as success=false with its message. Any other failure is logged and
 * rethrown as a generic exception.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Web.Services; // WebMethod
using Dashboard.BusinessLogic;
using Dashboard.DB;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using Core.Web;


using DynamicPermissions;
using DynamicPermissions.DynamicPermissions;

using SystemExt;
using NLog;

using Newtonsoft.Json;// json преобразования

using Dashboard.DAL;
using System.Collections.Generic;
using OLAP;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

using Dashboard.OLAP.DAL.FaceInRoleData;


namespace Dashboard.Controllers
{
    [Authorize]
    public class DataController : Reports.BaseController
    {
        /// <summary>
        /// The logger is named after the class, so entries from this controller can be told apart
        /// from other controllers' entries.
        /// </summary>
        NLog.Logger logger = LogManager.GetLogger(typeof(DataController).Name);


        /// <summary>
        /// Returns a fixed JSON greeting over GET, so the route can be checked without touching the
        /// cube or the database.
        /// </summary>
        public ActionResult Index()
        {
            return Json(new { success = "Сервис получения данных" }, JsonRequestBehavior.AllowGet);
        }


        #region Данные Лица
        /// <summary>
        /// Получить данные для Лица
        /// </summary>
        [WebMethod]
        public ActionResult Face(string date, string data, int? dataPart)
        {
            // An empty or missing data string means no filters. Otherwise the JSON is read as
            // filter objects per key and resolved against db into value lists. A null date falls
            // back to today's date with the time dropped.
            try
            {
                //Определяем переменную фильтров
                var filterDataDictionary = string.IsNullOrEmpty(data) ? new Dictionary<string, IEnumerable<string>>() : FiltersGetter.GetFilters(db, JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<Filter>>>(data));

                //Приводим полученную дату и время к нужному формату
                //Кубом текущий месяц рассчитывается на сегодняшнюю дату
                var curDate = date == null ? DateTime.Now.Date : date.ParseJS();
                
                // The month accounting depends only on curDate, so the date chosen above decides
                // which period the slice covers.
                MonthAccounting monthAccounting = new MonthAccountingFactoryWeb()
                                                            .GetFaceInRoleData(curDate);

                var facePrepareData = new Dashboard.OLAP.DAL.FaceData(
                        monthAccounting,
                        filterDataDictionary, 
                        dataPart);

                logger.Info("Используется MonthAccounting = " + monthAccounting);
                
                var facedata = facePrepareData.GetFaceData();

                return Json(new { success = true, data = facedata }, JsonRequestBehavior.AllowGet);
            }
            catch (EnableUserViewException ex)
            {
                logger.WebError(String.Format("При запросе данных для среза произошла ошибка. Входные параметры date = {0}, data = {1}",
                    date, data), ex);
                // Only this exception type reaches the client with its own message; the request
                // still completes as JSON with success=false.
                return Json(new { success = false, data = ex.Message}, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.WebError(String.Format("При запросе данных для среза произошла ошибка. Входные параметры date = {0}, data = {1}",
                    date, data), ex);
                // The caller sees only this generic text; the parameters and the original
                // exception are kept only in the log entry written just above.
                throw new Exception("При запросе данных для среза произошла ошибка");
            }
        }
        #endregion
    }
}
