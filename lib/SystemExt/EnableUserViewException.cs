using System;

namespace SystemExt
{
    /// <summary>
    /// Ошибка, текст которой можно показать пользователю.
    /// </summary>
    public class EnableUserViewException : Exception
    {
        /// <summary>
        /// Ошибка с сообщением для пользователя.
        /// </summary>
        public EnableUserViewException(string message) : base(message)
        {
        }
    }
}
