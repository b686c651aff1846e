/*
 * Serves a test report that compares, for one period, each indicator's value from several data
 * sources with the 1C report source and adds a deviation column per source. Index only prepares
 * user settings and renders the page, while the POST actions return JSON. GetColumnNames lists the
 * source columns, GetTestData returns values per indicator, and GetDetailReport breaks one
 * indicator down by contact. Both data actions keep only the highest id per period, indicator and
 * source (and contact). Both key values by source name with spaces removed, so the 1C constant and
 * the deviation keys line up.
 */
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.Reports;
using Dashboard.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.Mvc;
using System.Web.Services;
using SystemExt;
using WebGrease.Css.Extensions;

namespace Dashboard.Controllers.Reports
{
  public class TestDataReportController : BaseReportController
  {
    /// <summary>
    /// Key of the 1C source in space-stripped value dictionaries; it equals "Отчет 1С" with the
    /// space removed. Deviations are always this value minus another source's value.
    /// </summary>
    private const string Source1CName = "Отчет1С";

    public ActionResult Index(string period)
    {
      try
      {
        // Marks the new reports page in the user settings. A supplied period replaces the stored
        // reporting period as a short date string, and an empty one leaves it unchanged.
        UserSettingsJsonBuilder.Add(UserSettingsEnum.NewReportsPage);
        if (!string.IsNullOrEmpty(period))
        {
          var currentPeriod = period.ParseJS();
          UserSettingsJsonBuilder.Override(UserSettingsEnum.ReportingPeriod, currentPeriod.ToShortDateString());
        }

        //При первом запросе инициализируем настройки пользователя
        SaveUserSettingsBuilderToViewBag();

        return View();
      }
      catch (Exception)
      {
        // Logs the raw period text and rethrows, so the exception still reaches the caller.
        logger.Error(string.Format("Входящие параметры periodType = {0}", period));
        throw;
      }
    }

    /// <summary>
    /// Builds a map from indicator id to a map from source name without spaces to value. The inner
    /// ToDictionary throws if one indicator has two rows with the same stripped source name, so
    /// callers pass one row per indicator and source.
    /// </summary>
    private Dictionary<int, Dictionary<string, decimal>> ToValuesDict(IQueryable<CalculateData> calculateData)
    {
      return calculateData
        .Join(db.Source, data => data.source_id, source => source.id, (data, source) => new { Data = data, Source = source })
        .GroupBy(el => el.Data.indicator_id)
        .OrderBy(el => el.Key)
        .ToDictionary(el => el.Key, gr => gr.ToDictionary(el => el.Source.Name.Replace(" ", ""), el => el.Data.value));
    }

    [HttpPost]
    [WebMethod]
    public ActionResult GetTestData(DateTime period)
    {
      try
      {
        var calculateData = db.CalculateData.Where(el => el.period == period);
        // Picks the latest row per indicator and source, meaning the highest id in each (period,
        // indicator, source) group.
        var maxId = calculateData.GroupBy(periodGroup => new { periodGroup.period, periodGroup.indicator_id, periodGroup.source_id }, el => el.id)
                                 .Select(periodGroup => periodGroup.Max(el => el));
        var valuesDict = ToValuesDict(db.CalculateData.Where(el => el.period == period && maxId.Contains(el.id)));
        // Every indicator flagged for the test report is returned, and one without data keeps its
        // values unset.
        var indicators = db.IndicatorsByPeriodRpt
                          .Where(el => el.isTestReport)
                          .Join(db.Kategory, el => el.kategory_id, o => o.id, (indikator, kategory) => new { Indikator = indikator, Kategory = kategory })
                          .Select(el => new IndicatorInfo { id = el.Indikator.id, Indikator = el.Indikator.name, Kategory = el.Kategory.Name })
                          .ToArray();

        //Обработка отклонений
        var indicatorsIterator = indicators.Where(el => valuesDict.ContainsKey(el.id));
        foreach (var indicator in indicatorsIterator)
        {
          var valuesByIndicator = valuesDict[indicator.id];
          // Без строки источника 1С его значение - 0, как в отчете по контрагентам
          decimal srcValue;
          // TryGetValue leaves srcValue at 0 when there is no 1C entry.
          valuesByIndicator.TryGetValue(Source1CName, out srcValue);
          // ToArray snapshots the entries, because adding deviation keys while enumerating the
          // same dictionary would throw. Example: 1C = 100 and Срез = 90 give ОтклонениеСрез = 10.
          foreach (var item in valuesByIndicator.Where(el => el.Key != Source1CName).ToArray())
          {
            valuesByIndicator.Add(string.Format("Отклонение{0}", item.Key), srcValue - item.Value);
          }
          indicator.values = valuesByIndicator;
        }

        return Json(indicators, JsonRequestBehavior.AllowGet);
      }
      catch (Exception ex)
      {
        logger.Error("При получении данных произошла ошибка: " + ex);
        logger.Error(string.Format("Входящие параметры periodType = {0}", period));
        throw;
      }
    }

    /// <summary>
    /// Adds one source value for a contact and records its deviation from the 1C value. The 1C
    /// branch adds a new entry and throws if the contact is already present, so 1C must be
    /// processed first. A contact first seen from another source gets 1C = 0, so its deviation is
    /// minus the value.
    /// </summary>
    private void AddSourceValueToContact(Dictionary<int, Dictionary<string, decimal>> reportDict, int contact_id, string source, decimal value, List<int> contactsWithDifference)
    {
      if (source == Source1CName.Replace(" ", ""))
      {
        var newValueDict = new Dictionary<string, decimal> { { source, value } };
        reportDict.Add(contact_id, newValueDict);
        return;
      }

      Dictionary<string, decimal> valueDict;
      if (reportDict.TryGetValue(contact_id, out valueDict))
      {
        valueDict.Add(source, value);
      }
      else
      {
        valueDict = new Dictionary<string, decimal> { { Source1CName.Replace(" ", ""), 0 }, {source, value} };
        reportDict.Add(contact_id, valueDict);
      }

      var difference = reportDict[contact_id][Source1CName.Replace(" ", "")] - value;
      valueDict.Add(string.Format("Отклонение{0}", source), difference);

      // Only a nonzero deviation marks the contact, and the Contains check keeps each id once.
      if (difference == 0)
      {
        return;
      }

      if (!contactsWithDifference.Contains(contact_id))
      {
        contactsWithDifference.Add(contact_id);
      }

    }
    [HttpPost]
    [WebMethod]
    public ActionResult GetDetailReport(DateTime period, string indicator, bool onlyDifference)
    {

      try
      {
        var reportDict = new Dictionary<int, Dictionary<string, decimal>>();
        // Order matters: "Отчет 1С" must come first so every later source compares against an
        // already loaded 1C value.
        var sources = new List<string>() { "Отчет 1С", "Срез", "OLAP", "Отчет показатели продаж", "Отчет по периодам", "Отчет по ДЗ" };
        var rawData = db.CalculateDataByContacts.Where(el => el.period == period && el.Indicators.name == indicator);
        
        // Highest id per period, indicator, source and contact.
        var maxId = rawData.GroupBy(periodGroup => new { periodGroup.period, periodGroup.indicator_id, periodGroup.source_id, periodGroup.contact_id }, el => el.id)
                           .Select(periodGroup => periodGroup.Max(el => el));
        
        var contactsWithDifference = new List<int>();
        foreach (var source in sources)
        {
          // ToDictionary on contact_id throws if one contact still has two rows here, for example
          // from two source records with the same name.
          db.CalculateDataByContacts.Where(el => el.period == period && el.Indicators.name == indicator && el.Source.Name == source && maxId.Contains(el.id))
                 .ToDictionary(el => el.contact_id, el => el.value)
                 .ForEach(valueFromSource => AddSourceValueToContact(reportDict, valueFromSource.Key, source.Replace(" ", ""), valueFromSource.Value, contactsWithDifference));
        }

        // With onlyDifference, contacts whose deviations are all zero are dropped. The join with
        // Contacts drops ids without a contact either way, and rows are sorted by contact name.
        var result = (onlyDifference ? reportDict.Join(contactsWithDifference, d => d.Key, c => c, (d, c) => d) : reportDict)
                      .Join(db.Contacts, d => d.Key, c => c.id, (d, c) => new { contact = c.name, value = d.Value })
                      .Select(el => new DetailIndicatorInfo {contact = el.contact, values = el.value})
                      .OrderBy(el => el.contact);

        return Json(result, JsonRequestBehavior.AllowGet);
      }
      catch (Exception ex)
      {
        logger.Error("При получении данных в TestDataReportController - GetDetailReport произошла ошибка: " + ex);
        throw ex;
      }
    }

    [HttpPost]
    [WebMethod]
    public ActionResult GetColumnNames(DateTime period)
    {
      try
      {
        var names = new List<string>();
        // Distinct source names that have data in the period, in alphabetical order. The query
        // runs again for the second AddRange.
        var sourceNames = db.CalculateData
                      .Where(el => el.period == period)
                      .Join(db.Source, data => data.source_id, source => source.id, (data, source) => new { Data = data, Source = source })
                      .Select(el => el.Source.Name)
                      .Distinct()
                      .OrderBy(el => el);
        names.AddRange(sourceNames);
        // Deviation headers are added for each source except 1C. Spaces are stripped only for the
        // comparison, so headers keep their spaces.
        names.AddRange(sourceNames.Where(el => el.Replace(" ", "") != Source1CName).Select(el => "Отклонение " + el));

        return Json(names, JsonRequestBehavior.AllowGet);
      }
      catch (Exception ex)
      {
        // Unlike the other actions, errors here are logged and answered with the Error view
        // instead of being rethrown.
        logger.Error(string.Format("При входном параметре periodType = {0}, ошибка {1} ", period, ex));
        return View("Error");
      }
    }

    protected override UserSettingGroup UserSettingGroup
    {
      get { return UserSettingGroup.SRKReports; }
    }

    /// <summary>
    /// The default for NewReportsPage is today's date, and settingsGuid is not used.
    /// </summary>
    protected override UserSettings.Interfaces.IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup> GetDefaultProvider(Guid? settingsGuid)
    {
      return new DashboardDefaultUserSettingProvider(new Dictionary<UserSettingsEnum, string>
      {
        //Принятый отчетный период
        {UserSettingsEnum.NewReportsPage, DateTime.Today.ToShortDateString()}
      });
    }
  }
}
