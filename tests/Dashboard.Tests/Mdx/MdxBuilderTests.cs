/*
 * Checks the exact MDX text produced by the query builder chain. This covers date-range rows for
 * the KS plan section, filter crossjoins in WHERE, the security decorator that adds a user's
 * allowed values as slicers, and removal of row levels. Builders are taken from the injection
 * container, so each test registers the factory or the security provider it needs before building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB;
using MdxFilter = Dashboard.DB.Models.MdxFilter;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.DAL.FaceInRoleData;
using Dashboard.OLAP.DAL.Security;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using Xunit;

namespace Dashboard.Tests.Mdx
{
    public class MdxBuilderTests
    {
        /// <summary>
        /// Member of the region name hierarchy; its text form is [Ent Contacts].[Ent Regions -
        /// Name].&amp;[name].
        /// </summary>
        private static MdxValueElement Region(string name)
        {
            return new MdxHierarchy("[Ent Contacts].[Ent Regions - Name]").Value(name);
        }

        [Fact]
        public void SectionKSPlansQuery_IsTheMdxTextOfTheChain()
        {
            // MdxToSectionKSPlans gets its builder from the container, so the factory is
            // registered first.
            InjectionHelper.RegisterType<IMdxBuilderFactory, MdxBuilderFactory>();
            var filters = new[]
            {
                new TypedMdxElement(Region("Север"), Region("Юг")),
                new TypedMdxElement(new MdxHierarchy("[Ent Goods].[Ent Brends - Name]").Value("Бренд ]1["))
            };

            var mdx = new MdxToSectionKSPlans().GetMdxQuery(new DateTime(2024, 2, 15), new DateTime(2024, 6, 30), filters);

            // Months February to June 2024 become a month range plus the same range one year
            // earlier. The two filters are joined with *, and the closing bracket inside "Бренд
            // ]1[" is doubled to ]] in the member key.
            Assert.Equal(string.Join(Environment.NewLine,
                "SELECT {[Measures].[Ks Day Plan Sum Price], [Measures].[Ks Day Plan Weight]} ON COLUMNS, NON EMPTY "
                + "{[Dates].[Cal Month].&[2024]&[2]:[Dates].[Cal Month].&[2024]&[6], "
                + "[Dates].[Cal Month].&[2023]&[2]:[Dates].[Cal Month].&[2023]&[6]} ON ROWS",
                "FROM [Dashboard]",
                "WHERE ({[Ent Contacts].[Ent Regions - Name].&[Север], [Ent Contacts].[Ent Regions - Name].&[Юг]} "
                + "* {[Ent Goods].[Ent Brends - Name].&[Бренд ]]1[]})"), mdx);
        }

        [Fact]
        public void SecurityDecorator_SlicesByAllowedValuesPerHierarchy_ExceptHierarchiesOnRows()
        {
            // The provider below allows one full name and two regions for any user.
            InjectionHelper.RegisterType<IMdxSecurityProvider, TwoHierarchiesSecurity>();
            var rows = new MdxNonEmpty(new TypedMdxElement(new MdxHierarchy("[Ent Contacts].[Full Name]").Value("Иванов")));
            var builder = new MdxSecurityDecorator("user", new MdxBuilderFactory().Create())
                .Cube("Dashboard")
                .With(new MdxMember("delKg", new MdxDivide("SumPrice", "DeliveryCount", 0.0)))
                .Columns(new TypedMdxElement("delKg"))
                .Rows(rows);

            // Full Name is already on rows, so only the two region values remain in WHERE. The
            // divide default 0.0 prints as 0.
            Assert.Equal(string.Join(Environment.NewLine,
                "WITH",
                " MEMBER [Measures].[delKg] AS Divide([Measures].[SumPrice], [Measures].[DeliveryCount], 0)",
                "SELECT {[Measures].[delKg]} ON COLUMNS, NON EMPTY {[Ent Contacts].[Full Name].&[Иванов]} ON ROWS",
                "FROM [Dashboard]",
                "WHERE ({[Ent Contacts].[Ent Regions - Name].&[Север], [Ent Contacts].[Ent Regions - Name].&[Юг]})"),
                builder.Build());
        }

        // Строки списком учитываются так же, как массивом; убранный уровень строк снова под фильтром доступа.
        [Fact]
        public void SecurityDecorator_ListRowsAreExcluded_RemovedRowsAreFilteredAgain()
        {
            InjectionHelper.RegisterType<IMdxSecurityProvider, TwoHierarchiesSecurity>();
            // Rows passed as a List are handled like an array: the region on rows drops out of
            // WHERE and only the full name stays.
            var listRows = new MdxSecurityDecorator("user", new MdxBuilderFactory().Create()).Cube("Dashboard")
                .Rows(new List<IMdxElement> { new MdxNonEmpty(new TypedMdxElement(Region("Север"))) });
            Assert.EndsWith("WHERE ({[Ent Contacts].[Full Name].&[Иванов]})", listRows.Build());

            var removed = new MdxSecurityDecorator("user", new MdxBuilderFactory().Create()).Cube("Dashboard")
                .Rows(new MdxNonEmpty(new TypedMdxElement(Region("Север")), new TypedMdxElement(new MdxHierarchy("[Ent Contacts].[Full Name]").Value("Иванов"))));
            // Removing the last row level, the full name, puts it back under the slicer, while the
            // region still on rows stays out of WHERE.
            removed.RemoveLastRow();
            Assert.EndsWith("WHERE ({[Ent Contacts].[Full Name].&[Иванов]})", removed.Build());
        }

        [Fact]
        public void TotalsQuery_WithoutRowLevelsHasOneAxis()
        {
            // Built without the security decorator, so no WHERE is added; row levels are
            // crossjoined with *.
            var builder = new MdxBuilderFactory().Create().Cube("Dashboard")
                .Columns(new TypedMdxElement("SumPrice"))
                .Rows(new MdxNonEmpty(new TypedMdxElement(new MdxHierarchy("[Ent Goods].[Good - Name]").Children()),
                                      new TypedMdxElement(new MdxHierarchy("[Ent Contacts].[Full Name]").Children())));
            Assert.EndsWith("* {[Ent Contacts].[Full Name].Children} ON ROWS" + Environment.NewLine + "FROM [Dashboard]", builder.Build());

            builder.RemoveLastRow();
            Assert.Contains("NON EMPTY {[Ent Goods].[Good - Name].Children} ON ROWS", builder.Build());

            // Removing every level leaves a query with columns only, with neither NON EMPTY nor a
            // ROWS axis.
            while (!builder.RowsGet.IsEmpty())
            {
                builder.RemoveLastRow();
            }
            Assert.Equal("SELECT {[Measures].[SumPrice]} ON COLUMNS" + Environment.NewLine + "FROM [Dashboard]", builder.Build());
        }

        /// <summary>
        /// Права пользователя: ФИО (есть на строках) и два региона.
        /// </summary>
        public class TwoHierarchiesSecurity : IMdxSecurityProvider
        {
            /// <summary>
            /// Returns the same three allowed values whatever the user name.
            /// </summary>
            public IEnumerable<MdxValueElement> GetSecurityFilters(string username)
            {
                return new[] { new MdxHierarchy("[Ent Contacts].[Full Name]").Value("Иванов"), Region("Север"), Region("Юг") };
            }

            /// <summary>
            /// The remaining members throw NotSupportedException, so any path that reaches them
            /// fails the test.
            /// </summary>
            public IEnumerable<MdxValueElement> GetSecurityFilters(IEnumerable<string> usernames)
            {
                throw new NotSupportedException();
            }

            public IEnumerable<MdxHierarchyValueView> GetMdxSecuriryValue(DashboardDB db)
            {
                throw new NotSupportedException();
            }

            public IEnumerable<MdxValueElement> AdditionalWhere(DashboardDB db, IEnumerable<MdxFilter> mdxFilters)
            {
                throw new NotSupportedException();
            }

            public IQueryable<MdxHierarchyValueView> GetMdxSecuriryValueByHierarchyId(DashboardDB db, int hierarchyId)
            {
                throw new NotSupportedException();
            }
        }
    }
}
