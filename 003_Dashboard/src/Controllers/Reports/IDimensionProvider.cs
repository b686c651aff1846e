namespace Dashboard.Controllers.Reports
{
     /// <summary>
     /// Source of the dimension values used by the reports.
     /// </summary>
     public interface IDimensionProvider
    {
        /// <summary>
        /// Получить измерение
        /// </summary>
        /// <returns></returns>
        string[] GetDimension();
    }
}
