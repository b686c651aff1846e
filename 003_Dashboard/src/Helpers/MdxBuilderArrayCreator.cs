/*
 * Turns an MDX builder into a lazy sequence of queries. Each query is built from the current rows
 * before the builder's last row is removed.
 */
using System.Collections.Generic;
using Dashboard.DB.Models.ModelExt;
using NLog;

namespace Dashboard.Helpers
{
    public class MdxBuilderArrayCreator
    {

            public static IEnumerable<string> GetMdxQueriesArray(string currentUserName, global::OLAP.Mdx.IMdxBuilder builder)
            {
    
                return ToMdxQueriesForExcel(builder);
            }

         static public IEnumerable<string> ToMdxQueriesForExcel(global::OLAP.Mdx.IMdxBuilder builder) 
        {
            // IsEmpty is read before Build, so two rows yield three queries: both rows, the first
            // row, then none. Nothing runs until enumeration, and enumeration mutates the builder.
            bool isEmpty = false;
            while (!isEmpty)
            {
                isEmpty = builder.RowsGet.IsEmpty();

                string mdx = builder.Build();
                builder.RemoveLastRow();

                yield return mdx;
            }
        }
    }
}
