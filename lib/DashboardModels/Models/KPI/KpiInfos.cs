using System;

namespace DashboardModels.Models.KPI
{
    /// <summary>
    /// Значение показателя за период отчёта план-факт.
    /// </summary>
    public class PlanFactDataInfo
    {
        /// <summary>
        /// Id показателя или сотрудника.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Начало периода.
        /// </summary>
        public DateTime date { get; set; }

        /// <summary>
        /// Номер периода (колонки).
        /// </summary>
        public string dateIndex { get; set; }

        /// <summary>
        /// Значение.
        /// </summary>
        public decimal value { get; set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Факт показателя.
    /// </summary>
    public class SalesFactInfo
    {
        /// <summary>
        /// Id показателя.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Факт; null - нет данных.
        /// </summary>
        public decimal? fact { get; set; }
    }

    /// <summary>
    /// План показателя сотрудника с весом в варианте, фактом и суммой планов подчинённых.
    /// </summary>
    public class SalesPlansInfo
    {
        /// <summary>
        /// Id показателя.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Название показателя.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Вес показателя в варианте KPI.
        /// </summary>
        public decimal part { get; set; }

        /// <summary>
        /// План.
        /// </summary>
        public decimal plan { get; set; }

        /// <summary>
        /// Факт; null - нет данных.
        /// </summary>
        public decimal? fact { get; set; }

        /// <summary>
        /// Сумма планов подчинённых.
        /// </summary>
        public decimal childPlan { get; set; }
    }

    /// <summary>
    /// Сумма планов подчинённых по показателю.
    /// </summary>
    public class ChildPlansInfo
    {
        /// <summary>
        /// Id показателя.
        /// </summary>
        public int indicator_id { get; set; }

        /// <summary>
        /// Сумма планов.
        /// </summary>
        public decimal childPlan { get; set; }
    }

    /// <summary>
    /// Вес показателя в варианте KPI, присланный страницей матрицы.
    /// </summary>
    public class MatrixValue
    {
        /// <summary>
        /// Id показателя.
        /// </summary>
        public int indicatorId { get; set; }

        /// <summary>
        /// Id варианта.
        /// </summary>
        public int variantId { get; set; }

        /// <summary>
        /// Вес.
        /// </summary>
        public decimal value { get; set; }
    }

    /// <summary>
    /// Вариант KPI должности (колонка матрицы).
    /// </summary>
    public class Variants
    {
        /// <summary>
        /// Id варианта.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Описание.
        /// </summary>
        public string description { get; set; }
    }

    /// <summary>
    /// Запись истории согласования с автором: "дата автор: комментарий".
    /// </summary>
    public class CommentData
    {
        /// <summary>
        /// Дата записи.
        /// </summary>
        public DateTime date { get; set; }

        /// <summary>
        /// Фамилия автора.
        /// </summary>
        public string surname { get; set; }

        /// <summary>
        /// Имя автора.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Комментарий.
        /// </summary>
        public string comment { get; set; }

        public override string ToString()
        {
            return string.Format("{0:dd.MM.yyyy HH:mm} {1} {2}: {3}", date, surname, name, comment);
        }
    }
}
