/*
 * Serves filter data to dashboard pages as JSON. It returns the dimension names with their flags,
 * the group values for a date period from a stored procedure, and a cached search over one group's
 * items. FiltersGetter turns the filter selections the client sends into a map from each dimension
 * to its chosen values. It uses item names for dimensions flagged to transfer names to the server
 * and item ids for the rest.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Core.Web;
using Core.Web.Helpers;
using Dashboard.BusinessLogic.Managers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Models;
using LinqExtIn;
using Newtonsoft.Json;
using SystemExt;

namespace Dashboard.Controllers
{
    public class FiltersController : Reports.BaseController
    {
        [HttpGet]
        public JsonResult GetGroupNames()
        {
            try
            {
                // ToDictionary throws on duplicate dimension names. That error lands in the catch
                // below, whose JSON reply is allowed for GET too.
                var res =
                    db.Dimensions.ToDictionary(
                        e => e.name,
                        e => new { e.value, e.isLarge, e.isTransferNameToServer });
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                logger.Error(String.Format("При получении названия группы ошибка {0}", e));
                return Json(new {success = false}, JsonRequestBehavior.AllowGet);
            }
           
        }

        [HttpGet]
        public String GetGroupValues(String beginDate, String endDate)
        {
            try
            {
                // ParseJS reads both dates. A parse failure lands in the catch, and the action
                // replies with null.
                DateTime begin = beginDate.ParseJS();
                DateTime end = endDate.ParseJS();
                return GetGroupValuesFromDb(begin, end);
            }
            catch (Exception ex)
            {
                NLogExt.WebError(logger, "При получении значений групп произошла ошибка ", ex);
                return null;
            }
        }

        [HttpGet]
        public String GetSectionGroupValues(String beginDate)
        {
            try
            {
                DateTime begin = beginDate.ParseJS();
                // The period runs from the date three months earlier, passed through BeginOfMonth,
                // up to the given date itself.
                DateTime beginPeriod = begin.AddMonths(-3).BeginOfMonth();
                return GetGroupValuesFromDb(beginPeriod, begin);
            }
            catch (Exception ex)
            {
                NLogExt.WebError(logger, "При получении значений групп произошла ошибка ", ex);
                return null;
            }
        }

        /// <summary>
        /// The response is not output-cached, so every search reaches CacheHelper.
        /// </summary>
        [HttpPost, OutputCache(NoStore = true, Duration = 0, VaryByParam = "None")]
        public String Search(string query, string group)
        {
            // The delegate does not run the stored procedure itself; CacheHelper calls it when it
            // needs to load the group's items. Ids are turned into strings with the invariant
            // culture, so the text does not depend on the server's culture.
            Func<IEnumerable<Pair>> load = () =>
                {
                    String groupLocal = group;
                    return db.Database.SqlQuery<GroupElement>("CALL dsh_GetGroupItems(@Group)",
                                                              new MySqlParameter("Group", groupLocal)).Select(
                                                                  e =>
                                                                  new Pair(
                                                                      e.id.ToString(
                                                                          CultureInfo.InvariantCulture), e.name));
                };

            var models =
                CacheHelper.SearchWithCache(System.Web.HttpContext.Current, query, group, load, 5, 10)
                           .Select(e => new SearchModel {id = e.id, name = e.name});

            return JsonConvert.SerializeObject(models);
        }

        private String GetGroupValuesFromDb(DateTime begin, DateTime end)
        {
            // SqlQuery is deferred, so the procedure runs while JsonConvert enumerates the result.
            // Each row is read as one string.
            return JsonConvert.SerializeObject(db.Database.SqlQuery<String>("CALL dsh_GetGroupsByPeriod(@strDate, @end)",
                                                                            db.GetSqlDateParametr("@strDate",
                                                                                                  begin),
                                                                            db.GetSqlDateParametr("@end", end)));
        }

        private class SearchModel
        {
            public string id { get; set; }
            public string name { get; set; }
        }
    }

    public class Filter
    {
        public String name { get; set; }
        public String id { get; set; }
    }

    public class FiltersGetter
    {

        public static Dictionary<String, IEnumerable<String>> GetFilters(DashboardDB db, Dictionary<String, IEnumerable<Filter>> filters)
        {

            // Holds the dimension values whose isTransferNameToServer flag is set; filter keys are
            // matched against these values.
            var transferToServerMap = new HashSet<String>(
                db.Dimensions.Where(d => d.isTransferNameToServer).Select(d => d.value));

            Dictionary<String, IEnumerable<String>> res = new Dictionary<string, IEnumerable<string>>();
            if (filters != null)
            {
                // Null entries are skipped, and a key is left out of the result when none of its
                // values remain. Each stored sequence is lazy, so it is evaluated again over the
                // caller's lists on every enumeration.
                foreach (string key in filters.Keys)
                {
                    if (transferToServerMap.Contains(key))
                    {
                        IEnumerable<string> values = filters[key].Where(f => f != null).Select(f => f.name);
                        if (values.Any()) 
                        {
                            res.Add(key, values);
                        }
                        
                    } 
                    else
                    {
                        IEnumerable<string> values = filters[key].Where(f => f != null).Select(f => f.id);
                        if (values.Any()) { 
                            res.Add(key, values);
                        }
                    }

                }
            }

            return res;
        }

    }
    
}
