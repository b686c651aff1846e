using Dashboard.DB;
using System;
using Dashboard.BusinessLogic.Managers;

namespace Dashboard.BusinessLogic.Interfaces
{
    /// <summary>
    /// Системные настройки
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// Период для расчета мотивации
        /// </summary>
        Int32 MotivationCalcPeriod { get; }


    }
}
