namespace SystemExt.Collections
{
    /// <summary>
    /// Пара ключ-значение.
    /// </summary>
    public class Pair<TKey, TValue>
    {
        /// <summary>
        /// Пара из ключа и значения.
        /// </summary>
        public Pair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Ключ.
        /// </summary>
        public TKey Key { get; set; }

        /// <summary>
        /// Значение.
        /// </summary>
        public TValue Value { get; set; }
    }
}
