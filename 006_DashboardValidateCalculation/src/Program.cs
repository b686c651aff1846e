using Dashboard.OLAP.DAL;
using Dashboard.ValidateCalculation.DataStructure;
using NLog;
using ServicesExt;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;

namespace Dashboard.ValidateCalculation
{
    /// <summary>
    /// Проверка и расчет данных для различных источников данных.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Named after the type, so NLog rules must target "Program", not the namespace-qualified
        /// name.
        /// </summary>
        public static readonly Logger Logger = LogManager.GetLogger(typeof(Program).Name);

        //индикаторы и список источников данных для проверки
        public static ValidateConfig[] ValidateConfig =
            new ValidateConfig[]
            {
                new ValidateConfig
                {
                    // Built in the static initializer, before Main runs; the same arrays are
                    // checked against the database in Initialize.
                    Indicators = GetUsedIndicators(),
                    Sources = GetUsedSources()
                }
            };

        private static string[] GetUsedIndicators()
        {
            return new string[] {
                IndicatorStrings.DelRub, //Отгрузка факт, руб
                IndicatorStrings.DelKg, //Отгрузка факт, кг
                IndicatorStrings.DelPlanRub, //Себестоимость руб
                IndicatorStrings.PrimeCostPlanRub, //Себестоимость (плановая), руб
                IndicatorStrings.DelCount, //Количество отгрузок, шт
                IndicatorStrings.ContactCount, //Количество сработавших точек, шт
                IndicatorStrings.DebitDolgEnd, //Задолженность, руб
                IndicatorStrings.ReturnsCount, //Количество возвратов
                IndicatorStrings.ReturnsSumRub //Возвраты, руб
            };
        }

        /// <summary>
        /// Получить список используемых источников
        /// </summary>
        private static string[] GetUsedSources()
        {
            // "Отчет 1С" is the reference source: DifferentValues reads it by this exact key, so
            // it must stay in the list.
            return new string[] { 
                "Отчет 1С",
                "OLAP"
            };
        }

        // обработка аргументов и запись вывода в consol
        static void Main(string[] args)
        {
            //регистрация для внедрения зависимостей
            InjectionHelper.RegisterType<IMdxBuilderFactory, MdxBuilderFactory>();

            // With no arguments, start and end are both today, so exactly one day is checked.
            DateTime startDate = DateTime.Now.Date;
            DateTime endDate = DateTime.Today;

            Logger.Info("Начало работы проверки");

            DBProcessing db;
            IndicatorsValuesCalculator indicatorsValuesCalculator;

            // Initialize loads indicators and sources from the database before the arguments are
            // parsed, so a bad date still needs a working database.
            if (!Initialize(args, ref startDate, ref endDate, out db, out indicatorsValuesCalculator))
            {
                return;
            }
            
            //бежим по всем датам
            for (; startDate <= endDate; startDate = startDate.AddDays(1))
            {
                // Copied so the calls below get a date that the loop step does not change.
                var rDate = startDate;
                Logger.Info("Дата проверки: {0}", rDate.ToString("dd-MM-yy"));

                //удаление посчитанных данных в таблицах tst_CalculateData и tst_CalculateDataByContacts
                RemoveCalculateDataForDate(db, rDate);
                //расчет значений по показателям из разных источников в tst_CalculateData
                CalculateDataForDate(db, rDate, ValidateConfig, indicatorsValuesCalculator);

                //проверяем значения показателей для разных источников и сравниваем их между собой,
                //затем для показателей, где есть различия, рассчитываем данные по контрагентам и пишем их в таблицу tst_CalculateDataByContacts
                var notMatchedIndicators = FindNotMatchedIndicators(db, rDate, indicatorsValuesCalculator);

                // если есть различия, нужно отправить почту
                Notify(notMatchedIndicators, rDate);
            }
            Logger.Info(@"Проверка завершена. Результаты записаны в таблицу ""tst_CalculateData""");
        }

        /// <summary>
        /// Обаботка полученных значений показателей по источникам
        /// </summary>
        /// <param name="args">Входящие аргументы</param>
        /// <param name="startDate">Дата начала проверки</param>
        /// <param name="endDate">Дата окончания проверки</param>
        /// <param name="db">Класс взаимодействия с БД</param>
        /// <param name="indicatorsValuesCalculator">Класс получения значений по показателям и источникам</param>
        private static bool Initialize(string[] args, ref DateTime startDate, ref DateTime endDate, out DBProcessing db, out IndicatorsValuesCalculator indicatorsValuesCalculator)
        {
            //получаем нужны для приложения данные из БД
            db = new DBProcessing();
            //объект позволящий считать значения индикаторов из различных источников
            indicatorsValuesCalculator = new IndicatorsValuesCalculator(db.GetIndicatorsFromDb(), db.GetSourcesFromDb());

            //если есть аргументы считываем дату начала просчетов
            if (!SetDatesFromArgs(args, ref startDate, ref endDate))
            {
                // Only an unparseable date gets here; a "month" argument or no argument always
                // passes.
                return false;
            }

            //проверка необходимых показателей и источников данных в БД
            //делаем проверку списка используемых индикаторов в БД
            if (!CheckIndicatorsInDb(GetUsedIndicators(), indicatorsValuesCalculator) ||
                !CheckSourcesInDb(GetUsedSources(), indicatorsValuesCalculator))
            {
                Logger.Error("Добавьте недостающие данные в БД и повторите попытку");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Добавить строки со значениями показателей в таблицу для отправки по почте
        /// </summary>
        private static void AppendIndicatorValuesToMessage(ref StringBuilder indicatorTable, Dictionary<string, decimal> differenceValues, string indicator)
        {
            // если строк нет, добавляем строку с названиями колочек. это названия источников + "отклонения"
            if (indicatorTable.Length == 0) 
            {
                // string.Format with no placeholders; the header is written only once, for the
                // first row, so its columns come from the first indicator's dictionary.
                indicatorTable.Append(string.Format(
                    "<table border='1' style='border-collapse: collapse'>" +
                    "<tr><th style='padding: 4px'>Показатель</th>"));
                foreach (var col in differenceValues)
                {
                    indicatorTable.AppendFormat("<th style='padding: 4px; word-wrap: break-word;'>{0}</th>", col.Key);
                }
                indicatorTable.Append("</tr>");
            }

            //добавляем строку в таблицу  со значениями по индикатору  
            indicatorTable.Append(string.Format("<tr><td style='padding: 4px'>{0}</td>", indicator));
            // Cells follow the dictionary's order; this matches the header as long as every
            // indicator's dictionary has the same keys in the same order.
            foreach (var value in differenceValues)
            {
                // Decimals are formatted with the current culture and no HTML escaping.
                indicatorTable.AppendFormat("<td align='right' style='padding: 4px'>{0}</td>", value.Value);
            }
            indicatorTable.Append("</tr>");
        }

        /// <summary>
        /// Проверка списка источников
        /// </summary>
        /// <param name="allUsedSources">Список источников переданных в методе GetUsedSources</param>
        /// <param name="calclator">Класс получения значений по показателям и источникам</param>
        private static bool CheckSourcesInDb(string[] allUsedSources, IndicatorsValuesCalculator calclator)
        {
            bool res = true;
            var names = calclator.SourceNames.ToList();
            foreach (string cur in allUsedSources)
            {
                if (!names.Contains(cur))
                {
                    Logger.Error(string.Format("В базе данных не найден источник данных: {0}. Таблица tst_Source", cur));
                    res = false;
                    // Stops at the first missing source, so only one is logged per run.
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Проверка списка показателей
        /// </summary>
        /// <param name="allUsedIndicators">Список показателей, переданных в методе GetUsedIndicators</param>
        /// <param name="calclator">Класс получения значений по показателям и источникам</param>
        private static bool CheckIndicatorsInDb(string[] allUsedIndicators, IndicatorsValuesCalculator calclator)
        {
            bool res = true;
            var names = calclator.IndicatorNames.ToList();
            foreach (string cur in allUsedIndicators)
            {
                if (!names.Contains(cur))
                {
                    Logger.Error(string.Format("В базе данных не найден индикатор: {0}. Таблица rpt_ByPeriods_Indicators", cur));
                    res = false;
                    // Stops at the first missing indicator; any others that are also missing are
                    // reported only on later runs.
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Метод получения и сравнения значений показателя из разных источников
        /// </summary>
        private static Dictionary<string, decimal> DifferentValues(string[] sources, string indicator, DateTime reportDate)
        {
            //получаем список необходимых значений
            var values = sources
                .Select(src => new {
                    source = src,
                    value = SourceFabric.Sources[src].GetValue(indicator, reportDate)
                }).ToDictionary(el => el.source, el => el.value);
            // Each source value is fetched again here, separately from CalculateDataForDate, so
            // the mail and tst_CalculateData can differ if a source changes in between.
            var diffValues = new Dictionary<string, decimal>();

            //В массив записываютсяKey: источник значения, Value: values - extValue
            var extValue = values["Отчет 1С"];
            foreach (var value in values.Where(el => el.Key != "Отчет 1С"))
            {
                // Reference minus other: for example 1000 in 1С and 950 in OLAP gives "Отклонение
                // OLAP" = 50.
                var diff = extValue - value.Value;
                diffValues.Add(string.Format("Отклонение {0}",  value.Key), diff);
            }

            //выбирает значения, которые содержатся либо в значениях источников, либо в расчитанных отклонениях.
            return values.Union(diffValues).ToDictionary(el => el.Key, el => el.Value);
        }

        /// <summary>
        /// Удалить расчитанные данные из базы для заданной даты
        /// </summary>
        /// <param name="dateReport">Дата для которой удаляем данные</param>
        /// <param name="db">Класс взаимодействия с БД</param>
        private static void RemoveCalculateDataForDate(DBProcessing db, DateTime dateReport)
        {
            // Deletes both tables before recalculating, so running again for the same date
            // replaces rows instead of duplicating them.
            db.DeleteCalculateDataByDate(dateReport);
            db.DeleteCalculateDataByContactsByDate(dateReport);
        }

        /// <summary>
        /// Метод расчета и записи данных в таблицу tst_CalculateData
        /// </summary>
        /// <param name="db">Класс взаимодействия с БД</param>
        /// <param name="reportDate">Дата по которой считаем данные</param>
        /// <param name="validateConfigs">Перечень наборов показателей с указанием источников данных</param>
        /// <param name="indicatorsValuesCalculator">Класс получения значений по показателям и источникам</param>
        private static void CalculateDataForDate(
            DBProcessing db,
            DateTime reportDate,
            IEnumerable<ValidateConfig> validateConfigs,
            IndicatorsValuesCalculator indicatorsValuesCalculator
        )
        {
            //по каждому набору c перечнем показателей и источников подсчитываем значения и записываем в базу
            foreach (var config in validateConfigs)
            {
                foreach (var source in config.Sources)
                {
                    try
                    {
                        IEnumerable<CalculateData> calculateData = indicatorsValuesCalculator.CalculateSummary(
                            config.Indicators, source, reportDate);
                        // Failures are logged per source and the run goes on; rows inserted before
                        // the failure stay in the table.
                        db.InsertCalculateData(calculateData);
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed: the loop goes on to the next source even after a
                        // partial insert.
                        Logger.Error(string.Format("Произошла непредвиденная ошибка: {0}", ex));                        
                    } 
                }
            }
        }

        /// <summary>
        /// Получить дату начала для проверки
        /// </summary>
        /// <param name="args">Аргументы переданные приложению. По умолчанию проверяется текущая дата. 
        /// При передаче в качестве аргумента слова month проверка результатов расчетов за половину месяца от текущей даты 
        /// или даты в формате yyyy-MM-dd, 
        /// например 2014-09-17, которая будет использована в качестве даты проверочных расчетов. 
        /// Если какой-либо аргумент указан неверно, то в консоль выводится сообщение с ошибкой (например: "Не удалось распарсить дату weqeqwewq")</param>
        /// <param name="startDate">Дата начала проверки</param>
        /// <param name="endDate">Дата окончания проверки</param>
        private static bool SetDatesFromArgs(string[] args, ref DateTime startDate, ref DateTime endDate)
        {
            //На входе приложения можно дать дату начала проверки.
            if (args.Any())
            {
                // "month" keeps the end date as today and moves the start back 15 days, so 16 days
                // are checked, inclusive.
                if (args[0].ToLower() == "month")
                {
                    //при передаче опции "month" выбираем данные за полмесяца
                    startDate = startDate.AddDays(-15);
                }
                else
                {
                    try
                    {
                        // Parsed with the current culture; an explicit date checks that single day
                        // only. Arguments after the first are ignored.
                        startDate = DateTime.Parse(args[0]);
                        endDate = startDate;
                    }
                    catch
                    {
                        Logger.Error(@"Не удалось распарсить дату ""{0}""", args[0]);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Поиск показателей, для которых в источниках есть различия: получение сводных данных по показателям и источникам
        /// и расчет различий, если есть таковые, то расчет и запись в БД данных по контрагентам
        /// </summary>
        /// <param name="db">Класс взаимодействия с БД</param>
        /// <param name="reportDate">Дата проверки</param>
        /// <param name="indicatorsValuesCalculator">Класс получения значений по показателям и источникам</param>
        /// <returns>Строка с таблицами показателей, для которых проверка выявила различия в источниках данных, 
        /// которые далее отправляются по почте</returns>
        private static StringBuilder FindNotMatchedIndicators(DBProcessing db, DateTime reportDate, IndicatorsValuesCalculator indicatorsValuesCalculator)
        {
            //стринг со списком показателей, которые не совпадают
            var notMatchedIndicators = new StringBuilder();

            //дальше считаем и выводим различающиеся значения, если есть.
            foreach (var config in ValidateConfig)
            {
                //формируем таблицу для почты с различиями по источникам.
                //полученные источники и индикаторо передаем в метод подсчета значений
                var indicatorTable = new StringBuilder();
                foreach (var indicator in config.Indicators)
                {
                    var differenceValues = DifferentValues(config.Sources, indicator, reportDate);

                    // DifferentValues returns the source values together with the deviations, so
                    // only a non-zero deviation marks the indicator as differing: it alone gets a
                    // table row and contact rows.
                    if (differenceValues.Any(el => !config.Sources.Contains(el.Key) && el.Value != 0))
                    {
                        AppendIndicatorValuesToMessage(ref indicatorTable, differenceValues, indicator);

                        Logger.Info(
                            @"Рассчитаны различия в данных по показателю ""{0}"" на дату {1}. Для этого периода и показателя будет произведен расчет и запись данных по контрагентам", 
                            indicator,
                            reportDate.ToString(@"yyyy-MM-dd")
                        ); 
                        //высчитываем и вставляем различающиеся значения по контрагентам
                        IEnumerable<CalculateDataByContacts> calculateDataByContacts = indicatorsValuesCalculator.CalculateByContacts(indicator, config.Sources, reportDate);
                        // No try here: an insert failure stops the whole date loop in Main, unlike
                        // the per-source catch in CalculateDataForDate.
                        db.InsertCalculateDataByContacts(calculateDataByContacts);
                    }
                }

                if (indicatorTable.Length > 0)
                {
                    // The closing tag is added only here, so each config produces one complete
                    // table.
                    notMatchedIndicators.AppendFormat("{0}</table>", indicatorTable);
                }
            }
            return notMatchedIndicators;
        }

        /// <summary>
        /// Отправка письма
        /// </summary>
        /// <param name="reportDate">Дата проверки</param>
        /// <param name="notMatchedIndicators">Строка со списком показателей, для которых найдены различия для источников данных</param>
        private static void Notify(StringBuilder notMatchedIndicators, DateTime reportDate)
        {
            // если множество индикаторов с различиями в источниках данных непусто, отправляем почту
            if (notMatchedIndicators.Length > 0)
            {
                var mailToProgrammer = ConfigurationManager.AppSettings["mailToProgrammer"];
                
                //формируем письмо для отправки
                var mailForSend = new NotifyProgrammers(mailToProgrammer)
                {
                    Caption = string.Format("Рассчитаны различия в приложении тестирования данных на дату {0}", reportDate),
                    Message = string.Format("Различаются данные <br/>{0}", notMatchedIndicators)
                };

                // Up to 3 attempts, with 60 s between them; after the third failure the error is
                // logged and the run continues with the next date.
                int countRepeat = 3;
                int timeSleepMs = 60 * 1000;
                for (var i = 0; i < countRepeat; ++i)
                {
                    try
                    {
                        mailForSend.Send();

                        Logger.Info(string.Format("Отпавлено письмо на адрес {0}", mailToProgrammer));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(string.Format("Не удалось отправить почту по дате {0} на адрес {1}. Ошибка {2}", 
                            reportDate, 
                            mailToProgrammer, 
                            ex.Message
                        ));
                        // Also sleeps after the last failed attempt, adding one more minute before
                        // the method returns.
                        Thread.Sleep(timeSleepMs);
                        continue;
                    }
                    // Reached only after a successful send, which ends the retries.
                    break;
                }
            }
        }
    }
}
