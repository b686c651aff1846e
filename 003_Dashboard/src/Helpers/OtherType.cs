/*
 * Indexes KS data rows by name and matches them to MDX filters by comparing each row's id with a
 * filter's hierarchyValueId. The constructor keeps one row per non-empty name. Lookups and joins
 * use only that reduced set, so an id that belonged only to a dropped duplicate matches no filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dashboard.DB.Models;
using Dashboard.Models;

namespace Dashboard.Helpers
{
    public class OtherType : TypeData
    {
        private Dictionary<string, DataFromKS> _dictionaryNameKeyDatas = new Dictionary<string, DataFromKS>();

        public OtherType(IEnumerable<MdxFilter> mdxFilters, IEnumerable<DataFromKS> datas) : base(mdxFilters, datas)
        {
            // Empty names are dropped, and each repeated name keeps the id and userName of its
            // first row; two "A" rows with ids 3 and 7 keep 3.
            _dictionaryNameKeyDatas = datas.Where(d => d.name != "")
                .GroupBy(d => d.name).Select(d => new DataFromKS
                {
                    name = d.Key,
                    id = d.FirstOrDefault().id,
                    userName = d.FirstOrDefault().userName
                })
                .ToDictionary(d => d.name);
        }

        public override IEnumerable<MdxFilter> GetMdxFilters(IEnumerable<MdxFilter> mdxFilters)
        {
            IEnumerable<int> ids = _dictionaryNameKeyDatas.Select(el => el.Value.id);
            // Filtering works on the _mdxFilters field, not on the argument, keeping filters whose
            // hierarchyValueId equals a stored id.
            mdxFilters = _mdxFilters.Where(el => ids.Contains(el.hierarchyValueId));
            return mdxFilters;
        }

        public override DataFromKS GetDatasByName(string name)
        {
            // An unknown name throws KeyNotFoundException.
            return _dictionaryNameKeyDatas[name];
        }

        public override IEnumerable<NameFilter> GetDataJoinMdxFilters()
        {
            // Inner join: a name with several matching filters yields several items, and a name
            // with none yields nothing.
            return _dictionaryNameKeyDatas.Join(_mdxFilters, el => el.Value.id,
                el => el.hierarchyValueId,
                (data, filter) => new NameFilter
                {
                    name = data.Key,
                    hierarchyValueId = filter.hierarchyValueId,
                    hierarchyId = filter.hierarchyId
                }
            );
        }
    }
}
