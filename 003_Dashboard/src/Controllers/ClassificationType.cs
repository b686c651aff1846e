namespace Dashboard.Controllers
{
    /// <summary>
    /// Тип классификации*
    /// </summary>
    public enum ClassificationType
    {
        /// <summary>
        /// Марка
        /// </summary>
        Brand = 1,


        /// <summary>
        /// Регион*
        /// </summary>
        Region = 2,

        /// <summary>
        /// Категория товара*
        /// </summary>
        GoodsCategory = 3,

        /// <summary>
        /// Вид упаковки*
        /// </summary>
        KindPacking = 4,

        /// <summary>
        /// Наименование товара*
        /// </summary>
        GoodName = 5
    }
}
