/*
 * Declares the factory that MdxToSectionKSPlans resolves to obtain an MDX builder for each query.
 */
using OLAP.Mdx;
using SystemExt;
using OLAP.Mdx.MdxElements;
using OLAP.Mdx.Common;
using NLog;
using ServicesExt;

namespace Dashboard.OLAP.DAL
{
    public interface IMdxBuilderFactory
    {
        IMdxBuilder Create();
    }
}
