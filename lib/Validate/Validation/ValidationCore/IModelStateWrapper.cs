using System.Collections.Generic;

namespace Validate.Validation.ValidationCore
{
    /// <summary>
    /// Состояние модели, в которое проверки пишут ошибки полей.
    /// </summary>
    public interface IModelStateWrapper
    {
        /// <summary>
        /// Ошибок нет.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Добавляет ошибку поля.
        /// </summary>
        void AddModelError(string fieldName, string message);

        /// <summary>
        /// Ошибки по полям.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> ToDictionary();
    }
}
