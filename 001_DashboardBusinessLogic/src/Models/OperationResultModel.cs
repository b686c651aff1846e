namespace Dashboard.BusinessLogic.Models
{
    /// <summary>
    /// Ответ успешно выполненной операции для клиента: { success: true, result }.
    /// </summary>
    public class OperationResultModel<T>
    {
        /// <summary>
        /// Успешный ответ с результатом result.
        /// </summary>
        public OperationResultModel(T result)
        {
            success = true;
            this.result = result;
        }

        /// <summary>
        /// Операция выполнена.
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// Результат операции.
        /// </summary>
        public T result { get; set; }
    }
}
