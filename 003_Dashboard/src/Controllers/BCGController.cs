/*
 * Serves the screens and JSON endpoints for BCG reports. A report is an InitialDatas header row
 * plus one InitialDataDetailses row per classification item. For a new report, indicator values
 * for the chosen range and for a derived previous range come from an OLAP cube through one MDX
 * query. Market figures the user typed into another report can be overlaid on that data. A saved
 * report is read back from the database instead. Every action shares the db context and logger of
 * Reports.BaseController, and each action catches its own exceptions and answers through
 * ReturnErrorJson.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Services;
using Dashboard.BusinessLogic.Models;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.BCG;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using Dashboard.OLAP.Mdx.Dates;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AspNet.Identity;
using Newtonsoft.Json;
using NLog;
using SystemExt;
using SystemExt.Collections;
using OLAP.Mdx.Common;

namespace Dashboard.Controllers
{
    [Authorize]
    public partial class BCGController : Reports.BaseController
    {
        /// <summary>
        /// The keys are the only values GetPrevRange accepts for difPeriodType, and the Russian
        /// values are the dropdown captions. Adding a key here without a matching case there makes
        /// every request that uses it throw.
        /// </summary>
        private static readonly Dictionary<string, string> PreviousPeriodTypes = new Dictionary<string, string>
        {
            {"period", "к предыдущему периоду"},
            {"year", "к предыдущему году"}
        };

        // GET: BCG
        // Форма начальных данных БКГ.
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// Lists every saved report, ordered by id. Each row is flattened to plain fields, with the
        /// indicator's bkgName as its display name.
        /// </summary>
        [WebMethod]
        public ActionResult GetAllBCGReports()
        {
            try
            {
                var initialDatas = db.InitialDatas.Include(bcg => bcg.Indicator).OrderBy(el => el.id).Select(
                    el => new
                    {
                        id = el.id,
                        beginDate = el.BeginPeriodDate,
                        endDate = el.EndPeriodDate,
                        hst_datetime = el.hst_datetime,
                        userName = el.UserName,
                        name = el.Indicator.bkgName
                    }
                    ).ToArray();
                // AllowGet is required because MVC refuses to return JSON to a GET request by
                // default.
                return Json(initialDatas, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                // ReturnErrorJson gets the exception together with a Russian message prefix, so
                // the client receives JSON rather than an error page.
                return ReturnErrorJson(e, "Ошибка при загрузке формы исходных данных для БКГ. ");
            }
        }


        // Форма просмотра начальных данных БКГ.
        public ActionResult BCGInitialDataView(int? reportId, int? fromReportId, int? editOnOpen)
        {
            try
            {
                // These ids tell the view which mode it opens in: reportId shows a saved report,
                // fromReportId copies market figures from another report, and editOnOpen is passed
                // through untouched.
                ViewBag.reportId = reportId;
                ViewBag.fromReportId = fromReportId;
                ViewBag.editOnOpen = editOnOpen;
                if (reportId != null)
                {
                    // If no report has this id, FirstOrDefault returns null and reading
                    // classification_id throws, which the catch below turns into error JSON.
                    ViewBag.classificationId = db.InitialDatas.FirstOrDefault(d => d.id == reportId).classification_id;
                }
                // The default range is derived from the month before today, with BeginOfMonth and
                // EndOfMonth bounding it. For example, a request made mid-March starts the range
                // from a February date.
                DateTime beginDate = DateTime.Today.AddMonths(-1).BeginOfMonth();
                ViewBag.beginDate = beginDate;
                ViewBag.endDate = beginDate.EndOfMonth();
                ViewBag.periodTypes = GetPeriodTypes();
                // Only indicators visible to the current user are offered, growth indicators are
                // dropped, and so is any indicator without a bkgName, since that name labels the
                // report.
                ViewBag.indicators = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt)
                                                   .WithoutGrowthIndicators()
                                                   .Where(el => el.bkgName !=null)
                                                   .OrderBy(i => i.name);
                ViewBag.classifications = Classification.GetAllClassification();
                ViewBag.previousPeriods = GetPreviousPeriods();
                // The view name is given explicitly because it differs from the action name and
                // must match the view file.
                return View("BCGInitailDataView");
            }
            catch (Exception e)
            {
                return ReturnErrorJson(e, "Ошибка при загрузке формы исходных данных для БКГ. ");
            }
        }


        /// <summary>
        /// Has three modes. If reportId is set, stored details are returned and the dates, period
        /// types and indicator are ignored. Otherwise OLAP data is queried for the range, and if
        /// fromReportId is also set, that report's market figures are copied onto the result.
        /// </summary>
        [WebMethod]
        public ActionResult GetBrandsWithIndicatorValue(string beginDate, string endDate, string difPeriodType,
            PeriodType periodType, int indicatorId, int? reportId, int? fromReportId, int classification)
        {
            try
            {
                if (reportId != null)
                {
                    //загружаем данные из существующего отчета
                    var brands = GetBcgInitialDataDetailsByReportId(reportId, classification);
                    return Json(brands, JsonRequestBehavior.AllowGet);
                }
                // The dates arrive as strings from client script and are parsed with ParseJS
                // before building the range.
                var parsedBeginDate = beginDate.ParseJS();
                var parsedEndDate = endDate.ParseJS();
                var curRange = new Range<DateTime>(parsedBeginDate, parsedEndDate);
                var olapBrands = GetDataFromOlap(curRange, difPeriodType, periodType, indicatorId, classification);
                if (fromReportId != null)
                {
                    AddConfigValuesFromReport(fromReportId, olapBrands);
                }
                return Json(olapBrands, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ReturnErrorJson(e, "Ошибка при первоначальной инициализации исходных данных для БКГ. ");
            }
        }

        /// <summary>
        /// Returns a saved report's header fields so the form can be refilled. The dates are
        /// formatted with ToShortDateString, so their format follows the server culture.
        /// </summary>
        [WebMethod]
        public ActionResult GetReportData(int? reportId)
        {
            try
            {
                var report = db.InitialDatas.FirstOrDefault(el => el.id == reportId);
                // A null or unknown reportId stops here, and the catch turns the exception into
                // error JSON.
                if (report == null) throw new Exception(string.Format("Не найден отчет с id = {0}", reportId));
                var res = new {
                    beginDate = report.BeginPeriodDate.ToShortDateString(),
                    endDate = report.EndPeriodDate.ToShortDateString(),
                    difficultChildrenComment = report.DifficultChildrenComment,
                    starsComment = report.StarsComment,
                    dogsComment = report.DogsComment,
                    cowsComment = report.CowsComment,
                    indicator_id = report.indicator_id,
                    classification_id = report.classification_id
                };
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ReturnErrorJson(e, "Ошибка при первоначальной инициализации исходных данных для БКГ. ");
            }
        }

        // Первоначальный запрос к базе для получения мдх запроса и сущностей марок.
        // Результат запроса не в коем случае не изменяется в зависимости от данных пользователя.
        // Те разделяя на предыдущий и текущий год не должно быть накладок между данными.
        // Если метод для двух пользователей возвращает одинаковый результат, то обработки на клиенте
        // будут также одинаковыми.
        private List<InitialDatasWeb> GetDataFromOlap(Range<DateTime> curRange, string difPeriodType, PeriodType periodType,
            int indicatorId, int classification)
        {
            // The indicator row supplies the cube measure name that the MDX query is built on.
            var indicator = db.IndicatorsByPeriodRpt.FirstOrDefault(el => el.id == indicatorId);
            if (indicator == null) throw new ArgumentNullException(string.Format("Не найден показатель с id = {0}", indicatorId));
            var measureName = indicator.measureName;

            // The previous range is the comparison base for the growth figures that
            // MdxToBCGInitialData returns alongside the current values.
            var prevRange = GetPrevRange(difPeriodType, periodType, curRange);
            // The same instance both builds the query and maps the cell set back, because it was
            // created with both ranges and the classification.
            var calcClass = new MdxToBCGInitialData(curRange, prevRange, classification);
            var mdxStr = calcClass.BuildQuery(measureName);
            logger.Info(mdxStr);
            // The cube connection string is read from the configuration entry named "olap".
            var path = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
            var cellSet = MdxExecutor.RunMdx(mdxStr, path);
            return calcClass.ToBCGInitialData(cellSet);
        }

        /// <summary>
        /// Отображение запроса по типу периода и текущему диапазону дат
        /// </summary>
        /// <param name="difPeriodType">В чем разница с предыдущим периодом</param>
        /// <param name="periodType">Тип периода</param>
        /// <param name="range">Исходный диапазон дат</param>
        /// <returns>Искомый диапазон дат</returns>
        private static Range<DateTime> GetPrevRange(string difPeriodType, PeriodType periodType, Range<DateTime> range)
        {
            DateRange prev;
            // With "year", both ends move back one year, so a one-month range maps to the same
            // month a year earlier. With "period", the shift depends on periodType and comes from
            // PeriodsManager.PreviousDatesFunc.
            switch (difPeriodType)
            {
                case "period":
                    prev = PeriodsManager.PreviousDatesFunc[periodType](range.StartValue, range.EndValue);
                    break;
                case "year":
                    prev = new DateRange
                    {
                        BeginDate = range.StartValue.AddYears(-1),
                        EndDate = range.EndValue.AddYears(-1)
                    };
                    break;
                default:
                    // Any other value, including null, which C# sends to the default branch of a
                    // string switch, aborts the request.
                    throw new Exception(string.Format("Непредвиденный тип периода:{0}", difPeriodType));
            }
            return prev.ToRange();
        }

        //если пришли данные из формы, то добавляем(сделал по быстрому)
        private void AddConfigValuesFromReport(int? fromReportId, List<InitialDatasWeb> brands)
        {
            // Only the three user-entered market fields are copied. IndicatorValue and GrowthTempo
            // stay as OLAP returned them, and Checked is not copied. Source rows whose
            // classificationType is absent from the OLAP result are skipped, and if several OLAP
            // rows share a type, only the first is updated.
            foreach (var brandConfig in db.InitialDataDetailses.Where(el => el.initialData_id == fromReportId))
            {
                // ReSharper disable once AccessToForEachVariableInClosure
                var brandResult = brands.FirstOrDefault(el => el.classificationType == brandConfig.classificationType);
                if (brandResult == null)
                {
                    continue;
                }
                brandResult.MainConcurentMarketPart = brandConfig.MainConcurentMarketPart;
                brandResult.MarketVolume = brandConfig.MarketVolume;
                brandResult.PartInSegment = brandConfig.PartInSegment;
            }
        }

        /// <summary>
        /// Получение марок и их данных по reportId
        /// </summary>
        private InitialDatasWeb[] GetBcgInitialDataDetailsByReportId(int? reportId, int classification)
        {
            // The classification argument comes from the request, not from the report's stored
            // classification_id, so it picks which name table the details are joined to.
            var brands = db.InitialDataDetailses.Where(el => el.initialData_id == reportId);
            var namesOfBrands = getBrandByValue(classification);

            // Both sides are queries on the same context, so the join runs in the database. It is
            // an inner join, so any detail whose classificationType has no id in the chosen table
            // is left out.
            return brands.Join(namesOfBrands, i => i.classificationType, b => b.id, (i, b) => new InitialDatasWeb
                             {
                                 classificationType = i.classificationType,
                                 Brand = b.name,
                                 IndicatorValue = i.IndicatorValue,
                                 GrowthTempo = i.GrowthTempo,
                                 MainConcurentMarketPart = i.MainConcurentMarketPart,
                                 MarketVolume = i.MarketVolume,
                                 PartInSegment = i.PartInSegment,
                                 Checked = i.Checked
                             }).ToArray();
        }

        /// <summary>
        /// Maps a ClassificationType code to an id/name projection of the matching table. For
        /// goods, the id comes from id_good. Any other code throws.
        /// </summary>
        public IQueryable<classificationName> getBrandByValue(int value)
        {
            switch (value)
            {
                case (int)ClassificationType.Brand:
                    return db.Brands.Select(b=> new classificationName{ id = b.id, name = b.name});
                case (int)ClassificationType.Region:
                    return db.Regions.Select(r => new classificationName { id = r.id, name = r.name });
                case (int)ClassificationType.GoodsCategory:
                    return db.GoodsType.Select(gt => new classificationName { id = gt.id, name = gt.name });
                case (int)ClassificationType.KindPacking:
                    return db.KindPackings.Select(gt => new classificationName { id = gt.id, name = gt.name });
                case (int)ClassificationType.GoodName:
                    return db.Goods.Select(g => new classificationName { id = g.id_good, name = g.name });
                default:
                    throw new Exception("Не найдена классификация");
            }
        }

        /// <summary>
        /// Метод создания нового отчета
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult Create(BCGReportInfo bcgReport)
        {
            try
            {
                // One transaction, so a report whose details fail is not left without them.
                using (var transaction = db.Database.BeginTransaction())
                {
                    // The header is saved first because its generated id is the foreign key that
                    // every detail row needs.
                    var initalData_id = CreateInitialData(bcgReport);
                    CreateInitialDataDetails(bcgReport.initialDataDetails, initalData_id);
                    // If anything above throws, the transaction is disposed without Commit, so the
                    // header insert is rolled back together with the details.
                    transaction.Commit();
                }
                return Json(new OperationResultModel<bool>(true));
            }
            catch (Exception e)
            {
                return ReturnErrorJson(e, "Ошибка при сохренении исходных данных для БКГ. ");
            }
        }

        /// <summary>
        /// Метод обновления отчета
        /// </summary>
        [HttpPost]
        [WebMethod]
        public ActionResult Update(BCGReportInfo bcgReport)
        {

            try
            {
                // If no report matches, the comment changes are skipped but the detail loop still
                // runs. No rows were loaded for that id, so it changes nothing. Dates, thresholds
                // and the indicator cannot be changed here.
                var initialData = db.InitialDatas.FirstOrDefault(el => el.id == bcgReport.reportId);
                if (initialData != null)
                {
                    initialData.DifficultChildrenComment = bcgReport.difficultChildrenComment;
                    initialData.StarsComment = bcgReport.starsComment;
                    initialData.CowsComment = bcgReport.cowsComment;
                    initialData.DogsComment = bcgReport.dogsComment;
                }
                // The details arrive as one JSON string rather than as bound model objects, so
                // they are deserialized by hand.
                var deserializedDetails =
                    new JavaScriptSerializer().Deserialize<IEnumerable<InitialDatasWeb>>(bcgReport.initialDataDetails);
                // The result is turned into an array so it is enumerated only once.
                var initialDataDetails = deserializedDetails as InitialDatasWeb[] ?? deserializedDetails.ToArray();
                // All stored details of the report are loaded in one query, then matched in memory
                // for each incoming entry.
                var details =
                    db.InitialDataDetailses.Where(el => el.initialData_id == bcgReport.reportId).ToArray();
                //массовое обновление данных по брендам
                foreach (var detail in initialDataDetails)
                {
                    var detailTemp = detail;
                    // Entries are matched on classificationType. An incoming entry with no stored
                    // row is ignored, so Update never adds or removes rows. The OLAP-derived
                    // IndicatorValue and GrowthTempo are never overwritten.
                    var detailFromDb = details.FirstOrDefault(el => el.classificationType == detailTemp.classificationType);
                    if (detailFromDb != null)
                    {
                        detailFromDb.MainConcurentMarketPart = detail.MainConcurentMarketPart;
                        detailFromDb.MarketVolume = detail.MarketVolume;
                        detailFromDb.PartInSegment = detail.PartInSegment;
                        detailFromDb.Checked = detail.Checked;
                    }
                }

                // A single SaveChanges writes the header comments and all detail changes together.
                db.SaveChanges();
                return Json(new OperationResultModel<bool>(true));
            }
            catch (Exception e)
            {
                return ReturnErrorJson(e, "Ошибка при сохренении исходных данных для БКГ. ");
            }
        }

        private void CreateInitialDataDetails(string initialDataDetails, int initialData_id)
        {
            // The Select is lazy, so deserialization and mapping actually happen when AddRange
            // enumerates it. Every row gets the id of the header just inserted.
            var bcgInitialDataDetailses = new JavaScriptSerializer().Deserialize<IEnumerable<InitialDatasWeb>>(initialDataDetails).Select(
                el => new bcg_InitialDataDetails
                {
                    initialData_id = initialData_id,
                    classificationType = el.classificationType,
                    IndicatorValue = el.IndicatorValue,
                    GrowthTempo = el.GrowthTempo,
                    MainConcurentMarketPart = el.MainConcurentMarketPart,
                    MarketVolume = el.MarketVolume,
                    PartInSegment = el.PartInSegment,
                    Checked = el.Checked
                }
            );
            db.InitialDataDetailses.AddRange(bcgInitialDataDetailses);
            // This save runs inside the transaction opened by Create, so it is only permanent
            // after Commit.
            db.SaveChanges();
        }

        private int CreateInitialData(BCGReportInfo bcgReport)
        {
            // The thresholds fall back to 0 when ToNullableDecimal yields null. A non-numeric
            // indicatorId makes int.Parse throw FormatException, which rolls back the whole
            // Create.
            var beginDate = bcgReport.beginDate.ParseJS();
            var endDate = bcgReport.endDate.ParseJS();
            // hst_datetime is set from the server's local clock, and UserName is taken from the
            // authenticated identity rather than from the request body.
            var bcgInitialData = new bcg_InitialData
            {
                hst_datetime = DateTime.Now,
                BeginPeriodDate = beginDate,
                EndPeriodDate = endDate,
                GrowthForMatrixThreshold = bcgReport.growthForMatrixThreshold.ToNullableDecimal() ?? 0,
                PartForMatrixThreshold = bcgReport.partForMatrixThreshold.ToNullableDecimal() ?? 0,
                indicator_id = int.Parse(bcgReport.indicatorId),
                UserName = User.Identity.Name,
                DifficultChildrenComment = bcgReport.difficultChildrenComment,
                StarsComment = bcgReport.starsComment,
                DogsComment = bcgReport.dogsComment,
                CowsComment = bcgReport.cowsComment,
                classification_id = bcgReport.classificationId
            };
            db.InitialDatas.Add(bcgInitialData);
            db.SaveChanges();
            // Entity Framework fills in the database-generated id during SaveChanges, which is why
            // the id is read only after saving.
            return bcgInitialData.id;
        }

        //Получение типов периодов для привязки данных на клиенте
        private static SelectList GetPreviousPeriods()
        {
            // Builds the dropdown from PreviousPeriodTypes, with the dictionary key as the
            // submitted value and the Russian caption as the visible text.
            return new SelectList(PreviousPeriodTypes.Select(
                el => new
                {
                    Value = el.Key,
                    Text = el.Value
                }
            ), "Value", "Text", 0);
        }

        /// <summary>
        /// Lists every indicator with a bkgName as value/text pairs. Unlike the list in
        /// BCGInitialDataView, it applies no current-user or growth-indicator filtering.
        /// </summary>
        private SelectList GetIndicators()
        {
            return new SelectList(db.IndicatorsByPeriodRpt.Where(el => el.bkgName != null).Select(
                el => new
                {
                    Text = el.bkgName,
                    Value = el.id
                }
                ).ToArray(), "Value", "Text");
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                // An unknown id is not an error: nothing is removed and success is still returned.
                var model = db.InitialDatas.FirstOrDefault(el => el.id == id);
                if (model != null)
                {
                    db.InitialDatas.Remove(model);
                    db.SaveChanges();
                }
                return Json(new OperationResultModel<bool>(true));
            }
            catch (Exception e)
            {
                // Failures are reported with the same Russian message prefix that Create and
                // Update use.
                return ReturnErrorJson(e, "Ошибка при сохренении исходных данных для БКГ. ");
            }
        }
    }
}
