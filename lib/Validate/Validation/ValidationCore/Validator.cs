using System;
using System.Collections.Generic;

namespace Validate.Validation.ValidationCore
{
    /// <summary>
    /// Условие ошибки и её текст: ошибка есть, когда условие истинно.
    /// </summary>
    public class ValidationPair
    {
        /// <summary>
        /// Условие ошибки и её текст.
        /// </summary>
        public ValidationPair(Func<bool> isInvalid, string message)
        {
            IsInvalid = isInvalid;
            Message = message;
        }

        /// <summary>
        /// Условие ошибки.
        /// </summary>
        public Func<bool> IsInvalid { get; private set; }

        /// <summary>
        /// Текст ошибки.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Проверки одного поля.
    /// </summary>
    public class Validator<T>
    {
        /// <summary>
        /// Проверки поля.
        /// </summary>
        public Validator(T field, params ValidationPair[] pairs)
        {
            Field = field;
            Pairs = pairs;
        }

        /// <summary>
        /// Поле.
        /// </summary>
        public T Field { get; private set; }

        /// <summary>
        /// Проверки.
        /// </summary>
        public ValidationPair[] Pairs { get; private set; }
    }

    /// <summary>
    /// Набор проверок модели.
    /// </summary>
    public interface IValidatorGetter<T>
    {
        /// <summary>
        /// Проверки полей.
        /// </summary>
        IEnumerable<Validator<T>> Validators();
    }
}
