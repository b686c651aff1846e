/*
 * Creates and caches one source provider per source name. The first lookup for a name builds the
 * matching ISource implementation and stores it in the shared static dictionary. Every later
 * lookup with the same name returns that same instance, so the values it has already loaded for
 * each date are reused.
 */
using System.Collections.Generic;
using Dashboard.ValidateCalculation.Sources;

namespace Dashboard.ValidateCalculation
{
    public class SourceFabric
    {
        /// <summary>
        /// Shared by all callers. Keys use the default case-sensitive ordinal string comparison, so
        /// a name must match a SourceStrings constant exactly.
        /// </summary>
        public static Dictionary<string, ISource> Sources = new Dictionary<string, ISource>();
        public static ISource GetSourceProvider(string source)
        {
            ISource sourceProvider;
            // A cached provider is returned before the switch, so the switch runs at most once per
            // name.
            if (Sources.TryGetValue(source, out sourceProvider))
            {
                return sourceProvider;
            }
            switch (source)
            {
                case SourceStrings.Report1C:
                    sourceProvider = new Source1C();
                    break;
                case SourceStrings.Srez:
                    sourceProvider = new SourceSrez();
                    break;
                case SourceStrings.ReportSalesByPeriods:
                    sourceProvider = new SourceReportByPeriods();
                    break;
                case SourceStrings.OLAP:
                    sourceProvider = new SourceReportOLAP();
                    break;
                case SourceStrings.ReportSalesIndicators:
                    sourceProvider = new SourceSalesIndicatorReport();
                    break;
                case SourceStrings.ReportDebitore:
                    sourceProvider = new SourceDebitoreReport();
                    break;
                default:
                    // An unknown name throws before anything is added, so it leaves no entry in
                    // the cache.
                    throw new System.ArgumentException(string.Format("Неожиданный тип источника: \"{0}\"", source), nameof(source));
            }
            Sources.Add(source, sourceProvider);
            return sourceProvider;
        }
    }
}
