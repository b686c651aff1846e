using OLAP.Mdx.MdxElements;

namespace OLAP.Mdx.Utils
{
    /// <summary>
    /// Готовые вычисляемые меры отгрузок (в тысячах).
    /// </summary>
    public static class Mesuares
    {
        /// <summary>
        /// "summaKRub": сумма отгрузки, тыс. руб.
        /// </summary>
        public static IMdxElement DeliverySumPrice
        {
            get { return new MdxMember("summaKRub", Delivery.SumPriceDiv1000); }
        }

        /// <summary>
        /// "weightT": вес отгрузки, т.
        /// </summary>
        public static IMdxElement DeliveryWeight
        {
            get { return new MdxMember("weightT", new MdxDivideNumber(new MdxMeasureElement("Weight"), 1000)); }
        }

        /// <summary>
        /// "summaGross": валовая прибыль, тыс. руб.
        /// </summary>
        public static IMdxElement GrossProfitSum()
        {
            return new MdxMember("summaGross", new MdxDivideNumber(new MdxMeasureElement("grossProfit"), 1000));
        }

        /// <summary>
        /// Мера "sum".
        /// </summary>
        public static IMdxElement Sum()
        {
            return new MdxMeasureElement("sum");
        }

        /// <summary>
        /// Выражения отгрузок.
        /// </summary>
        public static class Delivery
        {
            /// <summary>
            /// Сумма отгрузки / 1000.
            /// </summary>
            public static IMdxElement SumPriceDiv1000
            {
                get { return new MdxDivideNumber(new MdxMeasureElement("SumPrice"), 1000); }
            }
        }
    }

    /// <summary>
    /// Выражения возвратов.
    /// </summary>
    public static class Returns
    {
        /// <summary>
        /// Мера суммы возвратов.
        /// </summary>
        public static IMdxElement SumPrice()
        {
            return new MdxMeasureElement("returnSum");
        }

        /// <summary>
        /// Сумма возвратов / 1000.
        /// </summary>
        public static IMdxElement SumPriceDiv1000()
        {
            return new MdxDivideNumber(new MdxMeasureElement("returnSum"), 1000);
        }

        /// <summary>
        /// "sum": сумма возвратов по множеству дней period.
        /// </summary>
        public static IMdxElement SumPriceByMonth(IMdxElement period)
        {
            return new MdxMember("sum", new MdxSum(period, SumPrice()));
        }
    }
}
