/*
 * Wraps each builder from the base factory in an MdxSecurityDecorator bound to the current HTTP
 * request's user name.
 */
using System.Web;
using Dashboard.OLAP.DAL;
using OLAP.Mdx;

namespace Dashboard.DAL
{
    public class MdxSecurityBuilderFactory : MdxBuilderFactory
    {
        public override IMdxBuilder Create()
        {
            IMdxBuilder builder = base.Create();

            return new MdxSecurityDecorator(HttpContext.Current.User.Identity.Name, builder);
        }
    }
}
