namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Регион
    /// </summary>
    public class RegionGridRow
    {
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// сумма
        /// </summary>
        public decimal? sum { get; set; }

        /// <summary>
        /// вес
        /// </summary>
        public decimal? weight { get; set; }

        /// <summary>
        /// профит
        /// </summary>
        public decimal? profit { get; set; }

        /// <summary>
        /// маржа
        /// </summary>
        public decimal? margin { get; set; }
    }
}
