/*
 * Turns a dictionary of hierarchy aliases and member values into MDX filter elements and applies
 * them as the WHERE part of a builder. Aliases are resolved to hierarchy names through the
 * injected IHierarchiesMap, giving one TypedMdxElement per alias that has at least one value.
 */
using Dashboard.OLAP.Mdx;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.OLAP.DAL
{
    public static class MdxBuilderExt
    {
        public static IMdxBuilder AddFilters(this IMdxBuilder builder, IDictionary<string, IEnumerable<string>> filters)
        {
            var _filters = CreateMdxFilterBuilders(filters);
            return builder.AddFilters(_filters);
        }

        /// <summary>
        /// Null filters leave the builder as it is; otherwise the builder returned by Where is
        /// returned.
        /// </summary>
        public static IMdxBuilder AddFilters(this IMdxBuilder builder, IEnumerable<TypedMdxElement> filters)
        {
            if (filters != null)
            {
                builder = builder.Where(filters);
            }
            return builder;
        }

        public static IEnumerable<TypedMdxElement> CreateMdxFilterBuilders(this IEnumerable<KeyValuePair<string, IEnumerable<string>>> filters)
        {
            var typedMdxBuilders = filters
                .Select((KeyValuePair<string, IEnumerable<string>> mdxType) =>
                    ToMdxTyped(ToMdxValuesArray(mdxType.Key, mdxType.Value)))
                .Where(typeMdxBuilder => typeMdxBuilder != null)
                .ToArray();
            // Returns null rather than an empty array, so AddFilters skips WHERE when no alias had
            // values. For example, {"X": ["a","b"], "Y": []} yields one element holding two
            // members.
            if (typedMdxBuilders.Length == 0)
            {
                return null;
            }
            return typedMdxBuilders;
        }

        private static TypedMdxElement ToMdxTyped(this IMdxElement[] mdxArray)
        {
            if (!mdxArray.Any())
            {
                return null;
            }

            return new TypedMdxElement(mdxArray);
        }

        private static IMdxElement[] ToMdxValuesArray(string mesuarePseudonim, IEnumerable<string> items)
        {
            var hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();
            // Resolves the map on each call and maps the alias once per value.
            return items.Select(item => new MdxHierarchy(hierarhyMap.Map(mesuarePseudonim)).Value(item)).ToArray();
        }

        /// <summary>
        /// Both ends use the same mapped hierarchy, so the range runs from prevBeginDate to
        /// prevEndDate within it.
        /// </summary>
        public static MdxRangeElement GetMdxDateRangeForBuilder(string dateHierarchie, string prevBeginDate, string prevEndDate)
        {
            var hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();
            return new MdxRangeElement(
                                 new MdxHierarchy(hierarhyMap.Map(dateHierarchie)).Value(prevBeginDate),
                                 new MdxHierarchy(hierarhyMap.Map(dateHierarchie)).Value(prevEndDate));
        }
    }
}
