/*
 * Pairs a set of mdx filters with a set of data rows and matches them by user name. The abstract
 * base stores both sequences as given. The employee variant indexes the rows by userName once, and
 * that index drives the filter selection, the lookup by name and the join.
 */
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Models;
using DashboardModels;
using ServicesExt;

namespace Dashboard.Helpers
{
    public abstract class TypeData
    {
        protected readonly IEnumerable<MdxFilter> _mdxFilters;
        protected readonly IEnumerable<DataFromKS> _datas;

        protected TypeData(IEnumerable<MdxFilter> mdxFilters, IEnumerable<DataFromKS> datas)
        {
            _mdxFilters = mdxFilters;
            _datas = datas;
        }

        public IEnumerable<DataFromKS> GetDatas() => _datas;
        public IEnumerable<MdxFilter> GetMdxFilters() => _mdxFilters;
        public abstract IEnumerable<MdxFilter> GetMdxFilters(IEnumerable<MdxFilter> mdxFilters);
        public abstract DataFromKS GetDatasByName(string name);
        public abstract IEnumerable<NameFilter> GetDataJoinMdxFilters();
    }

    public class TypeEmployee : TypeData
    {
        private Dictionary<string, DataFromKS> _dictionaryUserKeyDatas = new Dictionary<string,DataFromKS>();

        public TypeEmployee(IEnumerable<MdxFilter> mdxFilters, IEnumerable<DataFromKS> datas) : base(mdxFilters, datas)
        {
            // ToDictionary throws on a duplicate or null userName, so each row needs a distinct
            // user name.
            _dictionaryUserKeyDatas = datas.ToDictionary(d => d.userName);
        }

        public override IEnumerable<MdxFilter> GetMdxFilters(IEnumerable<MdxFilter> mdxFilters)
        {
            var usernames = _dictionaryUserKeyDatas.Keys;
            // The result is drawn from the stored filters, keeping those whose user has a row, and
            // is evaluated lazily.
            mdxFilters = _mdxFilters.Where(el => usernames.Contains(el.userName));
            return mdxFilters;
        }

        public override DataFromKS GetDatasByName(string name)
        {
            // Throws KeyNotFoundException when no row has this name.
            return _dictionaryUserKeyDatas[name];
        }

        public override IEnumerable<NameFilter> GetDataJoinMdxFilters()
        {
            // Inner join: one NameFilter per pair of row and filter that share a user name, so a
            // user with three filters yields three items and a user without filters yields none.
            return _dictionaryUserKeyDatas.Join(_mdxFilters, el => el.Key, el => el.userName, (data, filter) => new NameFilter
                                                        {
                                                            name = data.Key,
                                                            hierarchyValueId = filter.hierarchyValueId,
                                                            hierarchyId = filter.hierarchyId
                                                        });
        }
    }
}
