/*
 * Wraps another IMdxBuilder, forwards each builder call to it and returns itself, so chained calls
 * stay on the wrapper. As rows are set, it records the hierarchy names of the value elements found
 * in them. Build then fetches the current user's security filters from the IMdxSecurityProvider
 * resolved through InjectionHelper and drops any filter on a hierarchy already on rows. It groups
 * the remaining filters by hierarchy name and adds them to the inner builder's where clause before
 * building. Rows must therefore be set before Build for the exclusion to apply.
 */
using System.Collections.Generic;
using System.Linq;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using IMdxElement = OLAP.Mdx.IMdxElement;

namespace Dashboard.OLAP.DAL
{
    public class MdxSecurityDecorator : IMdxBuilder
    {
        private readonly string _currentUserName;
        protected IMdxBuilder Builder;
        /// <summary>
        /// Accumulates across Rows calls and is reset only by RemoveLastRow. Duplicates do no harm
        /// because the list is only checked with Contains.
        /// </summary>
        private readonly List<string> _hierarchyNamesInRows = new List<string>();

        public MdxSecurityDecorator(string currentUserName, IMdxBuilder builder)
        {
            _currentUserName = currentUserName;
            Builder = builder;
        }

        public IMdxBuilder Cube(string name)
        {
            Builder.Cube(name);
            return this;
        }

        public IMdxBuilder Columns(params IMdxElement[] columns)
        {
            Builder.Columns(columns);
            return this;
        }

        public IMdxBuilder Columns(IEnumerable<IMdxElement> columns)
        {
            Builder.Columns(columns);
            return this;
        }

        public IMdxBuilder Rows(params IMdxElement[] rows)
        {
            SetHierarchyNamesInRows(rows);
            Builder.Rows(rows);
            return this;
        }

        public IMdxBuilder Rows(IEnumerable<IMdxElement> rows)
        {
            // Routes through the array overload, so hierarchy names are recorded in one place.
            return Rows(rows.ToArray());
        }

        /// <summary>
        /// Searches level by level. If any element at the current level is an MdxValueElement, only
        /// those are returned and their siblings' children are not searched; otherwise it descends
        /// into the children of all elements. A level with no value elements and no children
        /// returns an empty sequence.
        /// </summary>
        private static IEnumerable<MdxValueElement> GetMdxValueRows(IEnumerable<IMdxElement> rows)
        {
            var mdxRows = rows.ToArray();
            var mdxValues = mdxRows.OfType<MdxValueElement>().ToArray();
            if (mdxValues.Any())
            {
                return mdxValues;
            }
            var children = mdxRows.SelectMany(r => r.GetChildren()).ToArray();
            if (!children.Any())
            {
                return Enumerable.Empty<MdxValueElement>();
            }
            return GetMdxValueRows(children);
        }

        private void SetHierarchyNamesInRows(IEnumerable<IMdxElement> rows)
        {
            var mdxValueRows = GetMdxValueRows(rows);
            // Each value element is cast to MdxHierarchy to read its Name, so a value element of
            // any other type makes the cast throw InvalidCastException.
            _hierarchyNamesInRows.AddRange(mdxValueRows.Where(e => e != null).Select(e => ((MdxHierarchy)e).Name));
        }

        public string Build()
        {
            // Runs on each Build call, so the filters reflect the row hierarchies recorded at that
            // moment.
            IEnumerable<TypedMdxElement> additionalWhere = GetAdditionalWhere();
            Builder.Where(additionalWhere);
            return Builder.Build();
        }

        private IEnumerable<TypedMdxElement> GetAdditionalWhere()
        {
            // Example: with filters on hierarchies A and B and A already on rows, only B's filter
            // is kept.
            IEnumerable<MdxValueElement> additionalWhere = InjectionHelper.Resolve<Security.IMdxSecurityProvider>().GetSecurityFilters(_currentUserName)
                                                                            .Where(w => !_hierarchyNamesInRows.Contains(((MdxHierarchy)w).Name));

            return PrepareWhereElement(additionalWhere);
        }

        private static IEnumerable<TypedMdxElement> PrepareWhereElement(IEnumerable<MdxValueElement> additionalWhere)
        {
            // Filters sharing one hierarchy name are combined into a single TypedMdxElement, so
            // two values of hierarchy B give one where element holding both.
            return additionalWhere.GroupBy(el => ((MdxHierarchy)el).Name)
                                   .Select(el => new TypedMdxElement(el));
        }

        /// <summary>
        /// Passes straight through, so caller-supplied where elements are not checked against the
        /// rows.
        /// </summary>
        public IMdxBuilder Where(IEnumerable<IMdxElement> where)
        {
            Builder.Where(where);
            return this;
        }

        public IMdxBuilder With(params IMdxElement[] mdxMembers)
        {
            Builder.With(mdxMembers);
            return this;
        }

        public IMdxBuilder With(IEnumerable<IMdxElement> mdxMembers)
        {
            Builder.With(mdxMembers);
            return this;
        }

        public IMdxBuilder OrderBy(string measureOrDimension, string dir)
        {
            Builder.OrderBy(measureOrDimension, dir);
            return this;
        }

        public string CubeName
        {
            get { return Builder.CubeName; }
        }
        public IMdxElement[] ColumnsGet
        {
            get { return Builder.ColumnsGet; }
        }
        public MdxRowElement RowsGet
        {
            get { return Builder.RowsGet; }
        }
        public IMdxElement[] WhereGet
        {
            get { return Builder.WhereGet; }
        }
        public IMdxElement[] WithGet
        {
            get { return Builder.WithGet; }
        }
        public string OrderBy_MeasureOrDimension
        {
            get { return Builder.OrderBy_MeasureOrDimension; }
        }
        public string OrderBy_Dir
        {
            get { return Builder.OrderBy_Dir; }
        }

        public void RemoveLastRow()
        {
            Builder.RemoveLastRow();
            // The removed level's hierarchies get their security filters back.
            _hierarchyNamesInRows.Clear();
            // Names are recomputed from the children of the inner builder's current row element
            // rather than patched, so the hierarchies that remain on rows keep their filters
            // excluded.
            SetHierarchyNamesInRows(Builder.RowsGet.GetChildren());
        }
    }
}
