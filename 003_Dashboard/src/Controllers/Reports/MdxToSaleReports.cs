/*
 * Builds the MDX query for sales reports from a SubGroupParameter. The columns hold one element
 * with every requested measure. Rows exist only when WithRows is set; they are the non-empty
 * children of the provider's dimensions, or of the hierarchy mapped from the selected group. The
 * slicer holds the date range on the period-type hierarchy plus one member per group filter. Build
 * lets the base class assemble these parts and then adds the parameter's filters to the builder,
 * while the grouping members report whether the selected group is the elementary Delivery_name
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.Helpers;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.Mdx;
using Dashboard.OLAP.DAL;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using SystemExt;
using ServicesExt;

namespace Dashboard.Controllers.Reports
{
    public class MdxToSaleReports : MdxQueryBuilder
    {
        /// <summary>
        /// The elementary grouping; FieldId returns a value only when this field is selected.
        /// </summary>
        public const string fieldId = "Delivery_name";
        private SubGroupParameter _parameters;
        private readonly PeriodType _periodType;

        private readonly IDimensionProvider _dimensionProvider;

        public MdxToSaleReports(SubGroupParameter parameter, PeriodType periodType, IDimensionProvider dimensionProvider)
        {
            _parameters = parameter;
            _periodType = periodType;
            _dimensionProvider = dimensionProvider;
        }

        public bool WithRows { get; set; }

        public override IMdxBuilder Build(IMdxBuilder builder)
        {
            // The base class builds first; the filters are then added to the same builder, which
            // is returned.
            base.Build(builder);
            builder.AddFilters(_parameters.GetFilters());
            return builder;
        }

        protected override IEnumerable<IMdxElement> WithMembers
        {
            // No WITH members are defined for this query.
            get { return null; }
        }

        protected override IEnumerable<IMdxElement> Columns
        {
            // If measures is null, Select throws when the columns are enumerated; an empty array
            // gives an element with no measures.
            get { yield return new TypedMdxElement(_parameters.measures.Select(el => new MdxMeasureElement(el)).ToArray()); }
        }

        protected override IEnumerable<IMdxElement> Rows
        {
            get
            {
                // With WithRows false nothing is yielded, so the query has no row set and returns
                // only the measures over the slicer.
                if (WithRows)
                {
                    // A dimension provider takes precedence: each of its dimension names becomes
                    // its hierarchy's children inside a single NonEmpty, and yield break keeps the
                    // mapped SelectGroup rows from being added as well.
                    if (_dimensionProvider != null)
                    {
                        var dimensions = _dimensionProvider.GetDimension().Select(el => new TypedMdxElement(new MdxHierarchy(el).Children()))
                            .ToArray();
                        var nonEmpty = new MdxNonEmpty(dimensions);

                        yield return nonEmpty;
                        yield break;
                    }
                    
                    var dimensionName = GetDimensionName(SelectGroup);

                    var hierarhy = new TypedMdxElement(new MdxHierarchy(dimensionName).Children());
                    var nonEmptyChildren = new MdxNonEmpty(hierarhy);

                    yield return nonEmptyChildren;

                }
            }
        }

        protected override IEnumerable<IMdxElement> Where
        {
            get
            {
                // The date range uses the hierarchy named for the period type and runs from
                // BeginDate to EndDate, both as UTC strings.
                var elements = new List<IMdxElement>
                {
                    new MdxHierarchy(RallerioMeasures.PeriodTypeMesuareName(_periodType)).Range(
                        _parameters.BeginDate().ToUtcString(),
                        _parameters.EndDate().ToUtcString())
                };

                var filtersByGroups = FiltersByGroups();
                elements.AddRange(filtersByGroups.ToArray());
                return elements;
            }
        }

        /// <summary>
        /// Any failure to resolve or apply the map is rethrown as a new Exception that names the
        /// key; the original exception is not kept.
        /// </summary>
        private string GetDimensionName(string dimension)
        {
            try
            {
                var mapManager = InjectionHelper.Resolve<IHierarchiesMap>();
                return mapManager.Map(dimension);
            }
            catch (Exception)
            {
                throw new Exception(string.Format("При получении измерения по ключу {0} произошла ошибка", dimension));
            }
        }
      
        /// <summary>
        /// Enumerated when Where calls ToArray. A null groupIds yields nothing. Each filter yields
        /// a member of its mapped hierarchy with single quotes turned into double quotes, so a'b
        /// becomes a"b; a null value is logged as a warning and sent as an empty string.
        /// </summary>
        private IEnumerable<IMdxElement> FiltersByGroups()
        {
            if (_parameters.groupIds != null)
            {
                var hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();
                foreach (var groupId in _parameters.groupIds)
                {
                    _logger.Info("Filter by"+ groupId.field +" = "+ groupId);
                    if (groupId.value == null)
                    {
                        _logger.Warn("Фильтр "+groupId.field+" = null");
                    }
                    yield return new MdxHierarchy(hierarhyMap.Map(groupId.field)).Value(groupId.value!=null?groupId.value.Replace("'", "\""):"");
                }
            }
        }

        protected override IDictionary<string, IEnumerable<string>> Filters
        {
            get { return _parameters.GetFilters(); }
        }

        #region Группировки.

        private static Logger _logger = LogManager.GetLogger(typeof(MdxToSaleReports).Name);

        public bool IsSelectElementaryGroup
        {
            get
            {
                return SelectGroup == fieldId;
            }
        }

        public string SelectGroup
        {
            // Throws NullReferenceException when selectGroup was not bound.
            get { return _parameters.selectGroup.field; }
        }

        /// <summary>
        /// Throws for any group other than Delivery_name, so callers check IsSelectElementaryGroup
        /// first.
        /// </summary>
        public string FieldId
        {
            get
            {
                if (SelectGroup == fieldId)
                    return SelectGroup;
                throw new Exception("Не предусмотренный элементарная группа " + SelectGroup);
            }
        }
        #endregion
    }
}
