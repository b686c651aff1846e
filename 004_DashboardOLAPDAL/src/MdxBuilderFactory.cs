/*
 * Creates a new MdxBuilder on every Create call; Create is virtual and can be overridden.
 */
using OLAP.Mdx;

namespace Dashboard.OLAP.DAL
{
    public class MdxBuilderFactory : IMdxBuilderFactory
    {
        public virtual IMdxBuilder Create()
        {
            return new MdxBuilder();
        }
    }
}
