using NLog;

namespace Logging
{
    /// <summary>
    /// Журнал проверок и загрузок; пишет через NLog под именем "Logging".
    /// </summary>
    public class Log
    {
        private readonly Logger _logger = LogManager.GetLogger("Logging");

        /// <summary>
        /// Пишет ошибку.
        /// </summary>
        public void Error(string message)
        {
            _logger.Error(message);
        }
    }
}
