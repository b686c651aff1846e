/*
 * Property bag with no behavior: an id, a brand string, a classification type, five nullable
 * decimal figures and a Checked flag.
 */
namespace Dashboard.DB.Models.ModelExt
{
    public class InitialDatasWeb
    {
        public int id { get; set; }
        public string Brand { get; set; }
        public int classificationType { get; set; }
        public decimal? IndicatorValue { get; set; }
        public decimal? GrowthTempo { get; set; }
        public decimal? MarketVolume { get; set; }
        public decimal? PartInSegment { get; set; }
        public decimal? MainConcurentMarketPart { get; set; }

        public bool Checked { get; set; }
    }

}
