/*
 * Helpers that apply an MdxBuildConfiguration to a builder and copy a builder without its rows,
 * plus the configuration type that FaceData fills for each query.
 */
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using System;
using System.Linq;

namespace Dashboard.OLAP.DAL
{
    public static class IMdxBuilderExt
    {
        public static void Build(this IMdxBuilder builder, MdxBuildConfiguration queryConfiguration)
        {
            // The callback runs first and the rows second; filters are not applied here.
            queryConfiguration.queryBuild(builder);
            builder.Rows(queryConfiguration.Rows);
        }
        
        public static IMdxBuilder CloneWithoutRows(this IMdxBuilder builder)
        {
            // Creates the copy with a new MdxBuilderFactory, not an injected one. ORDER BY is
            // copied only when both its member and its direction are non-blank.
            var cloneBuilder = new MdxBuilderFactory().Create();
            cloneBuilder.Cube(builder.CubeName);

            if (builder.ColumnsGet != null)
                cloneBuilder.Columns(builder.ColumnsGet);

            if (builder.WhereGet != null)
                cloneBuilder.Where(builder.WhereGet);

            if (builder.WithGet != null)
                cloneBuilder.With(builder.WithGet);

            var orderByMeasureOrDimension = builder.OrderBy_MeasureOrDimension;
            var orderByDir = builder.OrderBy_Dir;

            if (!String.IsNullOrWhiteSpace(orderByMeasureOrDimension) && !String.IsNullOrWhiteSpace(orderByDir))
                cloneBuilder.OrderBy(orderByMeasureOrDimension, orderByDir);

            return cloneBuilder;
        }

    }

    public class MdxBuildConfiguration
    {
        public string name { get; set; }
        public Action<IMdxBuilder> queryBuild { get; set; }
        public IMdxElement Rows { get; set; }
        /// <summary>
        /// name and week are handed to StandardQuery, while TotalQuery receives only name.
        /// </summary>
        public bool week { get; set; }
    }

}
