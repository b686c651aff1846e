/*
 * Builds an MDX query in template-method style. Build picks the cube, then passes the Columns,
 * Rows and Where elements and any WITH members to the builder. Subclasses override those virtual
 * members to shape the query. Every default is empty, so the base class on its own passes only
 * empty element lists against the Dashboard cube.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using OLAP.Mdx;

namespace Dashboard.Controllers.Reports
{
    public class MdxQueryBuilder
    {
        /// <summary>
        /// One shared empty array and one shared dictionary serve every instance as defaults; the
        /// dictionary is mutable, so anything that gets it from Filters must not change it.
        /// </summary>
        static private readonly IMdxElement[] EmptyMdxElementsArray = new IMdxElement[0];
        static private readonly IDictionary<string, IEnumerable<string>> EmptyFilters = new Dictionary<string, IEnumerable<string>>();

        public virtual IMdxBuilder Build(IMdxBuilder builder)
        {
            var commandBuilder = Cube(builder);
            commandBuilder
                .Columns(Columns)
                .Rows(Rows)
                .Where(Where);
            if (WithMembers != null)
                commandBuilder.With(WithMembers);

            // Returns the builder passed in, not the value returned by Cube.
            return builder;
        }

        /// <summary>
        /// Выражение для WITH в MDX запросе
        /// </summary>
        protected virtual IEnumerable<IMdxElement> WithMembers
        {
            get { return EmptyMdxElementsArray; }
        }
        /// <summary>
        /// Выражение для измерения COLUMNS в MDX запросе
        /// </summary>
        protected virtual IEnumerable<IMdxElement> Columns
        {
            get
            {
                return EmptyMdxElementsArray;
            }
        }
        /// <summary>
        /// Выражение для измерения ROWS в MDX запросе
        /// </summary>
        protected virtual IEnumerable<IMdxElement> Rows
        {
            get
            {
                return EmptyMdxElementsArray;
            }
        }

        /// <summary>
        /// Выражение для Where в MDX запросы
        /// </summary>
        protected virtual IEnumerable<IMdxElement> Where
        {
            get
            {
                return EmptyMdxElementsArray;
            }
        }
        protected virtual IDictionary<string, IEnumerable<string>> Filters
        {
            get
            {
                return EmptyFilters;
            }
        }
        protected virtual IMdxBuilder Cube(IMdxBuilder builder)
        {
            // Override to target another cube; Build makes its column, row, where and WITH calls
            // on the builder this returns.
            return builder.Cube("Dashboard");
        }
    }
}
