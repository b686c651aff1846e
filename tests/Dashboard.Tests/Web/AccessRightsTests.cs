/*
 * Drives AccessRightsController as an administrator against MariaDB and the identity store. It
 * checks saving per-module right bits for a role, the effect of a role's Read bit on the
 * authorization filter and the menu, and adding, listing and deleting a user's data filters. It
 * also checks how those filters slice the user's MDX. Act runs a controller call as a given
 * principal, and Answer gives the result as a JSON object that the tests index or convert. Roles,
 * users, regions and hierarchies are named with the test's mark.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Menu;
using Dashboard.Models;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.DAL.Security;
using DynamicPermissions;
using Microsoft.AspNet.Identity.EntityFramework;
using ServicesExt;
using SystemExt;
using Xunit;
using static Dashboard.Tests.Web.WebActions;
using TypedMdxElement = OLAP.Mdx.MdxElements.TypedMdxElement;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Права ролей на модули и фильтры данных пользователей (AccessRights) через контроллер с MariaDB.
    /// </summary>
    [Collection("System.Web")]
    public class AccessRightsTests
    {
        /// <summary>
        /// Unique per test instance; appended to role, user and other names so that data from
        /// different tests stays apart.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Principal that runs every administrative call.
        /// </summary>
        private readonly IPrincipal admin = User("admin", "Administrator");

        /// <summary>
        /// Reads the rights of all modules for the role from the rigths field and returns the entry
        /// for one module. Single fails if the module is missing or repeated.
        /// </summary>
        private AccessRigthsModel ModuleRights(string role, string module)
        {
            var rights = Answer(Act(new AccessRightsController(), admin, c => c.GetModulesRigths(role)))["rigths"];
            return rights.ToObject<AccessRigthsModel[]>().Single(el => el.Name == module);
        }

        /// <summary>
        /// Saves one module's rights for the role and fails the test unless the answer reports
        /// success.
        /// </summary>
        private void UpdateRigths(string role, AccessRigthsModel rights)
        {
            Assert.True((bool)Answer(Act(new AccessRightsController(), admin, c => c.UpdateRigths(role, rights)))["success"]);
        }

        [Fact]
        public void RolesRights_UpdateRigthsSavesTheBitsOfOneModule()
        {
            var role = "r" + mark;
            // The role exists here only as a name, and a fresh one starts without Read on Bubble.
            var bubble = ModuleRights(role, "Bubble");
            Assert.False(bubble.Read);
            bubble.Read = bubble.Delete = true;
            UpdateRigths(role, bubble);

            bubble = ModuleRights(role, "Bubble");
            // The order is Create, Edit, Read, Delete: exactly the two bits that were set were
            // saved.
            Assert.Equal(new[] { false, false, true, true }, new[] { bubble.Create, bubble.Edit, bubble.Read, bubble.Delete });
            // Rights of another module of the same role stay unset.
            Assert.False(ModuleRights(role, "BCG").Read);
        }

        // Пользователь роли без права чтения модуля: страница - AccessDenyPage, пункт меню недоступен.
        [Fact]
        public void ReadTakenFromTheRole_RefusesThePageAndDisablesTheMenuItemOfItsUsers()
        {
            var role = new IdentityRole { Id = Guid.NewGuid().ToString(), Name = "r" + mark };
            // The role and a user in it are stored in the identity database, so that user is
            // checked against the role's rights.
            using (var context = ApplicationDbContext.Create())
            {
                context.Roles.Add(role);
                var user = new ApplicationUser { UserName = "u" + mark };
                user.Roles.Add(new IdentityUserRole { UserId = user.Id, RoleId = role.Id });
                context.Users.Add(user);
                context.SaveChanges();
            }
            var rights = ModuleRights(role.Name, "AccessRights");
            var menuEnabled = false;
            // Acts as the new user and runs DynamicPermission authorization for Index. It also
            // records whether the data filters menu item is enabled. A null result means the
            // action may run.
            Func<ActionResult> page = () => Act(new AccessRightsController(), User("u" + mark), c =>
            {
                var action = new ReflectedControllerDescriptor(c.GetType()).FindAction(c.ControllerContext, "Index");
                var authorization = new AuthorizationContext(c.ControllerContext, action);
                new DynamicPermissionAttribute().OnAuthorization(authorization);
                menuEnabled = new ISecurityMenuItem[] { new SecurityActionMenuItem("Фильтры данных", "Index", "AccessRights") }
                    .SetAccessFromConfig(c.User).Single().Enabled;
                return authorization.Result;
            });

            rights.Read = true;
            UpdateRigths(role.Name, rights);
            // With Read granted, authorization sets no result and the menu item is enabled.
            Assert.Null(page());
            Assert.True(menuEnabled);

            rights.Read = false;
            UpdateRigths(role.Name, rights);
            // With Read taken away, the result is a redirect to AccessDenyPage and the menu item
            // is disabled.
            Assert.Equal("AccessDenyPage", ((RedirectToRouteResult)page()).RouteValues["action"]);
            Assert.False(menuEnabled);
        }

        private int[] Regions(params string[] names)
        {
            using (var db = DashboardDB.Create())
            {
                // Regions get unique names from the mark; their ids are read only after
                // SaveChanges has stored them.
                var regions = names.Select(name => db.Regions.Add(new Region { guid = Guid.NewGuid(), name = name + " " + mark, hst_datetime = DateTime.Now })).ToArray();
                db.SaveChanges();
                return regions.Select(el => el.id).ToArray();
            }
        }

        private ActionResult AddAccessRight(string userName, int hierarchyValueId, int hierarchyId)
        {
            return Act(new AccessRightsController(), admin, c => c.AddAccessRight(userName, hierarchyValueId, hierarchyId));
        }

        [Fact]
        public void AddAccessRight_GetAllAccessRights_DeleteAccessRights_KeepTheFiltersOfTheUser()
        {
            var user = "u" + mark;
            var regions = Regions("Север", "Юг");

            // Hierarchy 10 lists region values: the regions just added appear by id, and every
            // item carries hierarchyId 10.
            var items = (MdxHierarchyValueView[])((PartialViewResult)Act(new AccessRightsController(), admin, c => c.GetItems(10))).Model;
            Assert.Equal(regions, items.Where(el => el.name.EndsWith(mark)).Select(el => el.id).OrderBy(el => el));
            Assert.All(items, el => Assert.Equal(10, el.hierarchyId));

            foreach (var region in regions)
            {
                Assert.True((bool)Answer(AddAccessRight(user, region, 10))["success"]);
            }
            Func<AccessRightsInfo[]> filters = () => Answer(Act(new AccessRightsController(), admin, c => c.GetAllAccessRights(user))).ToObject<AccessRightsInfo[]>();
            // Each filter reads as hierarchy caption and value, here Регион followed by the region
            // names.
            Assert.Equal(new[] { "Регион: Север " + mark, "Регион: Юг " + mark }, filters().Select(el => el.mdxHierarchy + ": " + el.mdxHierarchyValue).OrderBy(el => el));

            var south = filters().Single(el => el.mdxHierarchyValue.StartsWith("Юг")).id;
            // Deletes one filter by its id; the other filter stays.
            Act(new AccessRightsController(), admin, c => c.DeleteAccessRights(south));
            Assert.Equal(new[] { "Север " + mark }, filters().Select(el => el.mdxHierarchyValue));
        }

        // Повтор фильтра и второй фильтр группы, где иерархия уникальна в группе, не назначаются.
        [Fact]
        public void AddAccessRight_RefusesADuplicateAndASecondFilterOfAUniqueGroup()
        {
            var user = "u" + mark;
            // A random group id makes the two new hierarchies the only members of their group.
            var group = new Random().Next(1000, int.MaxValue);
            int first, second;
            using (var db = DashboardDB.Create())
            {
                // Both hierarchies are in one group and marked unique within it.
                var hierarchies = new[] { "Первая", "Вторая" }.Select(name => db.MdxHierarchy.Add(new MdxHierarchy { name = name + mark, group_id = group, isUniqueInGroup = true })).ToArray();
                db.SaveChanges();
                first = hierarchies[0].id;
                second = hierarchies[1].id;
            }

            // The first filter is accepted. Repeating it is refused, and a value of the second
            // hierarchy is refused because the group already holds a filter for this user.
            Assert.True((bool)Answer(AddAccessRight(user, 1, first))["success"]);
            Assert.Equal("Такой фильтр пользователю уже назначен", Answer(AddAccessRight(user, 1, first))["message"]);
            Assert.Equal("Фильтр данной группы пользователю уже назначен", Answer(AddAccessRight(user, 2, second))["message"]);
            // Another user can still take a filter from that group.
            Assert.True((bool)Answer(AddAccessRight("other" + mark, 2, second))["success"]);
        }

        // MDX пользователя с фильтрами срезан по их значениям; у пользователя без фильтров и без освобождённой роли - отказ.
        [Fact]
        public void MdxOfTheUser_IsSlicedByItsFilters_AndRefusedWithoutThem()
        {
            var user = "u" + mark;
            foreach (var region in Regions("Север", "Юг"))
            {
                AddAccessRight(user, region, 10);
            }
            // Торговый представитель с именем, как у региона: фильтр его иерархии остаётся.
            using (var db = DashboardDB.Create())
            {
                // Added under hierarchy 9, so its value must stay in the slicer alongside the
                // region of the same name.
                var tp = db.Ent_Employees.Add(new Ent_Employee { name = "Север " + mark });
                db.SaveChanges();
                AddAccessRight(user, tp.id, 9);
            }
            Func<string, string> mdx = name =>
            {
                string text = null;
                Act(new AccessRightsController(), User(name), c =>
                {
                    // Built inside Act, so the query is made while the given user is the acting
                    // principal.
                    text = InjectionHelper.Resolve<IMdxBuilderFactory>().Create().Cube("Dashboard").Columns(new TypedMdxElement("SumPrice")).Build();
                    return null;
                });
                return text;
            };

            var sliced = mdx(user);
            Assert.Contains("WHERE ({[Ent Contacts].[Ent Regions - Name].&[", sliced);
            Assert.Contains("[Ent Contacts].[Ent Regions - Name].&[Север " + mark + "]", sliced);
            Assert.Contains("[Ent Contacts].[Ent Regions - Name].&[Юг " + mark + "]", sliced);
            // The employee value stands as its own set, apart from the region values.
            Assert.Contains("{[Ent Contacts].[Ent Employe - Name].&[Север " + mark + "]}", sliced);

            // A user with no filters is refused with EnableUserViewException.
            Assert.Throws<EnableUserViewException>(() => mdx("none" + mark));
        }
    }
}
