namespace SystemExt
{
    /// <summary>
    /// Диапазон значений: начало и конец включительно.
    /// </summary>
    public class Range<T>
    {
        /// <summary>
        /// Пустой диапазон (значения по умолчанию).
        /// </summary>
        public Range()
        {
        }

        /// <summary>
        /// Диапазон от startValue до endValue.
        /// </summary>
        public Range(T startValue, T endValue)
        {
            StartValue = startValue;
            EndValue = endValue;
        }

        /// <summary>
        /// Начало диапазона.
        /// </summary>
        public T StartValue { get; set; }

        /// <summary>
        /// Конец диапазона.
        /// </summary>
        public T EndValue { get; set; }
    }
}
