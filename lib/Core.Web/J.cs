namespace Core.Web
{
    /// <summary>
    /// Обёртка значения для JSON-ответа: {"d": значение}, как отвечали веб-методы ASP.NET.
    /// </summary>
    public class J<T>
    {
        /// <summary>
        /// Обёртка значения.
        /// </summary>
        public J(T value)
        {
            d = value;
        }

        /// <summary>
        /// Значение.
        /// </summary>
        public T d { get; private set; }
    }

    /// <summary>
    /// То же, что J&lt;T&gt;.
    /// </summary>
    public class j<T> : J<T>
    {
        /// <summary>
        /// Обёртка значения.
        /// </summary>
        public j(T value) : base(value)
        {
        }
    }
}
