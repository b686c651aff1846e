/*
 * Builds a report's Excel workbook on a separate thread and notifies the user when it is ready or
 * has failed. ExportExcelAsync resolves the value-column captions on the caller's thread, packs
 * them with its arguments into an ExportExcelData and starts ThreadProc. ThreadProc holds a named
 * mutex so that exports sharing it run one at a time. It turns the MDX builder into a SQL
 * statement whose value-column count matches those captions and streams the rows from MySQL into a
 * copy of the template workbook. It then saves a history row and pushes a notification. The
 * DashboardDB passed in is used from the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;
using System.IO;
using System.Linq;
using System.Threading;
using Dashboard.Controllers.Reports;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Hub;
using Dashboard.OLAP.Mdx;
using Dashboard.OLAP.Mdx.Dates;
using Exports.Excel;
using Exports.Excel.Data;
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using OLAP.Mdx;

namespace Dashboard.Helpers
{
    /// <summary>
    /// Содержит методы для формирования Excel-файла отчета в фоновом Thread-е.
    /// </summary>
    public class ExcelExportHelper
    {
        /// <summary>
        /// Class logger, used by AllCaptions for missing group captions. The thread body logs
        /// through the logger it is given instead.
        /// </summary>
        private static Logger logger = LogManager.GetLogger(typeof(ExcelExportHelper).Name);
        private static string connectionStr = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
        /// <summary>
        /// A named mutex keyed on the olap connection string, shared by every export that uses it,
        /// even across processes. It is created unowned, so the first WaitOne acquires it.
        /// </summary>
        private static Mutex mut = new Mutex(false, connectionStr);
        /// <summary>
        /// запуск треда
        /// </summary>
        /// <param name="db"></param>
        /// <param name="builder"></param>
        /// <param name="data"></param>
        /// <param name="reportTitle"></param>
        /// <param name="userName"></param>
        /// <param name="ReportName"></param>
        public static void ExportExcelAsync(Logger loger, DashboardDB db, global::OLAP.Mdx.IMdxBuilder builder, SubGroupParameter data, string serverMapPath, string reportTitle, string userName, string ReportName)
        {

            // Captions are resolved before the thread starts, so ThreadProc only reads them. Their
            // count also sets the column count of the generated SQL.
            List<string> dateCaptions = DateCaptions(db, data);
            ExportExcelData exportData = new ExportExcelData()
            {
                logger = loger,
                db = db,
                builder = builder,
                data = data,
                serverMapPath = serverMapPath,
                reportTitle = reportTitle,
                userName = userName,
                ReportName = ReportName,
                dateCaptions = dateCaptions,
            };

            var thread = new Thread(ThreadProc);
            // A foreground thread keeps the process alive until the export finishes instead of
            // being cut off at shutdown.
            thread.IsBackground = false;
            thread.Start(exportData);
        }

        /// <summary>
        /// Carries the arguments through the thread's single object parameter. Fields are set once
        /// before Start and only read afterwards.
        /// </summary>
        private class ExportExcelData
        {
            public Logger logger;
            public DashboardDB db;
            public global::OLAP.Mdx.IMdxBuilder builder;
            public SubGroupParameter data;
            public string serverMapPath;
            public string reportTitle;
            public string userName;
            public string ReportName;
            public List<string> dateCaptions;
        }

        private static void ThreadProc(object obj)
        {
            ExportExcelData exportData = obj as ExportExcelData;
            if (obj == null)
            {
                return;
            }

            try
            {
                // Blocks until no other export holds the mutex. The ReleaseMutex in finally runs
                // on this same thread, as a Mutex requires.
                mut.WaitOne();
                exportData.logger.Info("ExportExcel: Поток стартовал (" + Thread.CurrentThread.ManagedThreadId + ")");

                DashboardDB db = exportData.db;
                List<string> dateCaptions = exportData.dateCaptions;
                // Value columns: with ColumnsByMeasures there is one per measure caption,
                // otherwise one per date caption plus one total column, the "Сумма"/"Среднее"
                // caption added in AllCaptions. For example, 12 month captions and not by measures
                // gives 13.
                string sqlCommand = MdxToSqlBuilder.GetSqlCommand(
                    GetAdomdDatabaseName(),
                    exportData.builder,
                    exportData.data.groups,
                    exportData.data.ColumnsByMeasures ? dateCaptions.Count : dateCaptions.Count + 1);

                exportData.logger.Info("Скрипт по выгрузке в Excel : " + sqlCommand);
                List<string> allCaptions = AllCaptions(db, exportData.data, dateCaptions);

                // The Guid keeps names unique when several exports run on the same day. Only this
                // bare name goes into history and the download link; the full path joins it to
                // serverMapPath.
                string validFileName =
                    string.Format("ReportExcel_{0}_{1}.xlsx", DateTime.Now.ToShortDateString(), Guid.NewGuid());
                string fileFullPath = Path.Combine(exportData.serverMapPath, validFileName);

                string reportTitleInFile = GenerateReportTitle(db, exportData.data, exportData.reportTitle);

                ExcelWorkBookFromSQL(exportData.data, reportTitleInFile, sqlCommand, allCaptions, fileFullPath);

                // History and the success notice come only after the workbook is written. An
                // exception on the way skips both and lands in the catch.
                SaveExcelGenerateHistory(db, exportData.data, exportData.userName, exportData.ReportName, validFileName);

                SendSignalRNotification(SignalRNotificationType.info, exportData.userName,
                    $"Формирование файла Excel \"{exportData.reportTitle}\" закончено.", 
                    new List<NotifyLinc> { new NotifyLinc { addPath = $"Temp/Excel/Reports/{validFileName}", title = "Загрузить Excel-файл" },
                                           new NotifyLinc { addPath = "ExcelDocuments/Index", title = "Перейти к списку сохраненных отчетов" } });

                exportData.logger.Info(string.Format("ExportExcel: Сформирован документ с именем \"{0}\"", validFileName));
                exportData.logger.Info("ExportExcel: Поток завершился (" + Thread.CurrentThread.ManagedThreadId + ")");
            }
            catch (Exception ex)
            {
                // The error is logged and reported to the user but not rethrown, so the thread
                // still ends normally.
                exportData.logger.Error(string.Format("ExportExcel: {0}", ex));
                SendSignalRNotification(SignalRNotificationType.error, exportData.userName, "Задание на выгрузку в Excel не выполнено. Попробуйте еще раз.", null);
            }
            finally
            {
                mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Отправляем уведомления
        /// </summary>
        /// <param name="type">Тип</param>
        /// <param name="userName">пользователь</param>
        /// <param name="message">сообщение</param>
        private static void SendSignalRNotification(SignalRNotificationType type, string userName, string message, List<NotifyLinc> lincs = null)
        {
            // Each call builds a new sender and an options set holding this single notification
            // for userName. A null link list becomes an empty one, so the payload always carries a
            // list.
            SignalRCustomSender sender = new SignalRCustomSender();
            CustomSignalRNotificationOptions options = new CustomSignalRNotificationOptions(userName);
            CustomSignalRNotification notification = new CustomSignalRNotification()
            {
                typeNotif = type,
                title = "Выгрузка в Excel",
                text = message,
                lincs = lincs ?? new List<NotifyLinc>()
            };
            options.AddNotification(notification);
            sender.Send(options);
        }

        /// <summary>
        /// Builds a multi-line header: the name with a timestamp, the date interval, then, only
        /// when filters exist, one line per filter. For example, a filter whose key has the caption
        /// "Регион" and values A and B gives "Регион : A; B;".
        /// </summary>
        private static string GenerateReportTitle(DashboardDB db, SubGroupParameter data, string reportName)
        {
            DateTime now = DateTime.Now;
            System.Text.StringBuilder reportTitle = new System.Text.StringBuilder(1024);
            reportTitle.AppendLine($"{reportName} от {now.ToString("dd.MM.yyyy HH:mm")}");
            reportTitle.AppendLine($"Интервал дат : {data.BeginDate().ToShortDateString()} - {data.EndDate().ToShortDateString()}");

            var filters = data.GetFilters();
            if (filters.Any())
            {
                var groupCaptions = GetGroups(db, filters.Keys);

                reportTitle.AppendLine($"Фильтры :");
                foreach (var filter in filters)
                {
                    // A filter key with no caption in Dimensions is shown as the raw key.
                    reportTitle.Append($"{ (groupCaptions.ContainsKey(filter.Key) ? groupCaptions[filter.Key] : filter.Key)} :");

                    foreach (var value in filter.Value)
                    {
                        reportTitle.Append($" {value};");
                    }
                    reportTitle.AppendLine();
                }
            }

            return reportTitle.ToString();
        }


        private static void SaveExcelGenerateHistory(DashboardDB db, SubGroupParameter data, string userName, string ReportName, string fileName)
        {
            // Stores the bare file name, the user, the report name, the current time and the
            // request's JSON filters. SaveChanges commits them immediately.
            db.ExcelSaveHistories.Add(
                        new ExcelSaveHistory()
                        {
                            user_Name = userName,
                            ReportName = ReportName,
                            fileName = fileName,
                            hst_datetime = DateTime.Now,
                            filters = data.jsonFilters,
                        });
            db.SaveChanges();
        }

        private static void ExcelWorkBookFromSQL(SubGroupParameter data, string reportTitle, string sqlCommand, List<string> allCaptions, string fileFullPath)
        {
            // The reader is consumed inside this using block, so AddSheet1ToArchive pulls rows
            // while the connection is still open.
            using (MySqlConnection conn = new MySqlConnection(
                ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                MySqlCommand command = new MySqlCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = sqlCommand;
                // MySqlCommand.CommandTimeout is counted in seconds.
                command.CommandTimeout = 1200000;
                command.Connection = conn;
                conn.Open();
                MySqlDataReader dataReader = command.ExecuteReader();

                // The template workbook is copied to the target path first, and the sheet is then
                // written into that copy.
                var file = ResourceManager.CopyResourceToFile(
                      "Exports.Excel.BaseExcelWorkbook.xlsx", fileFullPath);

                var captions = allCaptions.ToArray();
                var excelDataRowInfos = new SqlProviderExcelDataRowInfos(dataReader, captions, data.groups.Length);
                ExcelWorkbookCreator.AddSheet1ToArchive(file, excelDataRowInfos, reportTitle);
            }
        }

        /// <summary>
        /// Header order is one caption per group (its Dimensions name, or the raw key with a log
        /// line), then an aggregate caption when not by measures, then the value captions. For
        /// example, 2 groups, 12 months and a sum give 2 + 1 + 12 = 15 captions.
        /// </summary>
        private static List<string> AllCaptions(DashboardDB db, SubGroupParameter data, List<string> dateCaptions)
        {
            Dictionary<string, string> groupCaptions = GetGroups(db, data.groups);
            List<string> resultCaptions = new List<string>();

            for (int i = 0; i < data.groups.Length; i++)
            {
                if(!groupCaptions.ContainsKey(data.groups[i]))
                {
                    logger.Info($"ExcelExportHelper.AllCaptions => В словаре отсутствует ключ {data.groups[i]}");
                }
                resultCaptions.Add(groupCaptions.ContainsKey(data.groups[i]) ? groupCaptions[data.groups[i]] : data.groups[i]);
            }

            if (!data.ColumnsByMeasures)
            {
                resultCaptions.Add(data.isAverage ? "Среднее" : "Сумма");
            }

            resultCaptions.AddRange(dateCaptions);

            return resultCaptions;
        }

        /// <summary>
        /// Two modes. Either date-column captions come from the period's range expanded into MDX
        /// captions, or there is one caption per requested measure.
        /// </summary>
        private static List<string> DateCaptions(DashboardDB db, SubGroupParameter data)
        {
            List<string> dateCaptions;

            if (!data.ColumnsByMeasures)
            {
                MdxToSqlBuilder builderCreator = new MdxToSqlBuilder();
                DateRange dateRange = PeriodsManager.InitDateRangeByPeriod(data.period, data.BeginDate(), data.EndDate());
                var mdxRangeElement = RallerioMdxHelper.GetMdxDateRange(dateRange.BeginDate, dateRange.EndDate, data.period);
                dateCaptions = builderCreator.GetMdxColumnCaptions(mdxRangeElement);
            }
            else
            {
                dateCaptions = new List<string>(data.measures.Length);

                // For each requested measure, takes the name of the first matching row. Grouping
                // first keeps duplicate rows for one measure from making ToDictionary throw.
                Dictionary<string, string> measureCaptions = db.IndicatorsByPeriodRpt
                    .Where(p => data.measures.Contains(p.measureName)).GroupBy(p => p.measureName)
                    .Select(p => new { name = p.Key, mask = p.Select(meas => meas.name).FirstOrDefault() })
                    .ToDictionary(p => p.name, p => p.mask);

                // Iterates data.measures rather than the dictionary, so captions keep the
                // requested order and count. A measure with no row keeps its raw name.
                foreach (var m in data.measures)
                {
                    dateCaptions.Add(measureCaptions.ContainsKey(m) ? measureCaptions[m] : m);
                }
            }

            return dateCaptions;
        }

        #region перенесено из queries
        /// <summary>
        /// Maps dimension values to captions. "Delivery_name" always gets its own caption, over the
        /// Dimensions one where that has it too.
        /// </summary>
        public static Dictionary<string, string> GetGroups(DashboardDB db, ICollection<string> groups)
        {
            // ToDictionary throws if two Dimensions rows share a requested value.
            var groupCaptions = db.Dimensions
                .Where(mH =>  groups.Contains(mH.value))
                .ToDictionary(m => m.value, m => m.name);

            // "Delivery_name" is set even when Dimensions has no row for it, and it replaces any
            // caption found there.
            if (groups.Contains("Delivery_name"))
            {
                groupCaptions["Delivery_name"] = "Отгрузка";
            }

            return groupCaptions;
        }

        #endregion

        /// <summary>
        /// Строка соединения с базой кубов, прочитанная из app.config
        /// </summary>
        /// <returns>Быстрый метод для получения имени кубов, для которых будет формироватья Excel</returns>
        public static string GetAdomdDatabaseName()
        {
            // Only the database name is read, upper-cased; the connection is never opened.
            AdomdConnection connection = new AdomdConnection(
                    ConfigurationManager.ConnectionStrings["olap"].ConnectionString);

            return connection.Database.ToUpper();
        }
    }
}
