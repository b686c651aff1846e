using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.Menu;
using Dashboard.Models;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.DAL.Security;
using DynamicPermissions;
using Microsoft.AspNet.Identity.EntityFramework;
using TypedMdxElement = OLAP.Mdx.MdxElements.TypedMdxElement;
using ServicesExt;
using SystemExt;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Права ролей на модули и фильтры данных пользователей (AccessRights) с MariaDB, со связями старта приложения.
    /// </summary>
    [Collection("System.Web")]
    public class AccessRightsTests
    {
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        // System.Web вне веб-сервера настраивается, как в SignInTests.
        static AccessRightsTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SignInTests).TypeHandle);
        }

        public AccessRightsTests()
        {
            MvcApplication.RegisterTypes();
        }

        // Вызов в запросе пользователя userName: права и построитель MDX берут его из HttpContext.Current.
        private static T InRequest<T>(string userName, Func<HttpContextBase, T> call)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()))
            {
                User = new GenericPrincipal(new GenericIdentity(userName), new string[0])
            };
            try
            {
                return call(new HttpContextWrapper(HttpContext.Current));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static object Field(ActionResult result, string name)
        {
            var data = ((JsonResult)result).Data;
            return data.GetType().GetProperty(name).GetValue(data);
        }

        private static AccessRigthsModel ModuleRights(string role, string module)
        {
            var rights = (IEnumerable<AccessRigthsModel>)Field(new AccessRightsController().GetModulesRigths(role), "rigths");
            return rights.Single(el => el.Name == module);
        }

        [Fact]
        public void RolesRights_OffersAllRoles_UpdateRigthsSavesTheBitsOfOneModule()
        {
            var role = "r" + mark;
            var roles = (SelectList)((ViewResult)new AccessRightsController().RolesRights()).ViewData["Roles"];
            Assert.Equal(DashboardRoles.AllRoles, roles.Select(el => el.Text));

            var bubble = ModuleRights(role, "Bubble");
            Assert.False(bubble.Read);
            bubble.Read = bubble.Delete = true;
            Assert.Equal(true, Field(new AccessRightsController().UpdateRigths(role, bubble), "success"));

            bubble = ModuleRights(role, "Bubble");
            Assert.Equal(new[] { false, false, true, true }, new[] { bubble.Create, bubble.Edit, bubble.Read, bubble.Delete });
            Assert.False(ModuleRights(role, "BCG").Read);
        }

        // Пользователь роли без права чтения модуля: страница - AccessDenyPage, пункт меню недоступен.
        [Fact]
        public void ReadTakenFromTheRole_RefusesThePageAndDisablesTheMenuItemOfItsUsers()
        {
            var role = new IdentityRole { Id = Guid.NewGuid().ToString(), Name = "r" + mark };
            using (var context = ApplicationDbContext.Create())
            {
                context.Roles.Add(role);
                var user = new ApplicationUser { UserName = "u" + mark };
                user.Roles.Add(new IdentityUserRole { UserId = user.Id, RoleId = role.Id });
                context.Users.Add(user);
                context.SaveChanges();
            }
            var rights = ModuleRights(role.Name, "AccessRights");

            Func<Tuple<ActionResult, bool>> page = () => InRequest("u" + mark, http =>
            {
                var controllerContext = new ControllerContext(http, new RouteData(), new AccessRightsController());
                var action = new ReflectedControllerDescriptor(typeof(AccessRightsController)).FindAction(controllerContext, "Index");
                var authorization = new AuthorizationContext(controllerContext, action);
                new DynamicPermissionAttribute().OnAuthorization(authorization);
                var menu = new ISecurityMenuItem[] { new SecurityActionMenuItem("Фильтры данных", "Index", "AccessRights") }.SetAccessFromConfig(http.User);
                return Tuple.Create(authorization.Result, menu.Single().Enabled);
            });

            rights.Read = true;
            new AccessRightsController().UpdateRigths(role.Name, rights);
            Assert.Equal(Tuple.Create((ActionResult)null, true), page());

            rights.Read = false;
            new AccessRightsController().UpdateRigths(role.Name, rights);
            var refused = page();
            Assert.Equal("AccessDenyPage", ((RedirectToRouteResult)refused.Item1).RouteValues["action"]);
            Assert.False(refused.Item2);
        }

        private int[] Regions(params string[] names)
        {
            using (var db = DashboardDB.Create())
            {
                var regions = names.Select(name => db.Regions.Add(new Region { guid = Guid.NewGuid(), name = name + " " + mark, hst_datetime = DateTime.Now })).ToArray();
                db.SaveChanges();
                return regions.Select(el => el.id).ToArray();
            }
        }

        [Fact]
        public void AddAccessRight_GetAllAccessRights_DeleteAccessRights_KeepTheFiltersOfTheUser()
        {
            var user = "u" + mark;
            var regions = Regions("Север", "Юг");
            var controller = new AccessRightsController();

            var items = (MdxHierarchyValueView[])((PartialViewResult)controller.GetItems(10)).Model;
            Assert.Equal(regions, items.Where(el => el.name.EndsWith(mark)).Select(el => el.id).OrderBy(el => el));
            Assert.All(items, el => Assert.Equal(10, el.hierarchyId));

            foreach (var region in regions)
            {
                Assert.Equal(true, Field(controller.AddAccessRight(user, region, 10), "success"));
            }
            Func<AccessRightsInfo[]> filters = () => ((IEnumerable<AccessRightsInfo>)((JsonResult)new AccessRightsController().GetAllAccessRights(user)).Data).ToArray();
            Assert.Equal(new[] { "Регион: Север " + mark, "Регион: Юг " + mark }, filters().Select(el => el.mdxHierarchy + ": " + el.mdxHierarchyValue).OrderBy(el => el));

            controller.DeleteAccessRights(filters().Single(el => el.mdxHierarchyValue.StartsWith("Юг")).id);
            Assert.Equal(new[] { "Север " + mark }, filters().Select(el => el.mdxHierarchyValue));
        }

        // Повтор фильтра и второй фильтр группы, где иерархия уникальна в группе, не назначаются.
        [Fact]
        public void AddAccessRight_RefusesADuplicateAndASecondFilterOfAUniqueGroup()
        {
            var user = "u" + mark;
            var group = new Random().Next(1000, int.MaxValue);
            int first, second;
            using (var db = DashboardDB.Create())
            {
                var hierarchies = new[] { "Первая", "Вторая" }.Select(name => db.MdxHierarchy.Add(new MdxHierarchy { name = name + mark, group_id = group, isUniqueInGroup = true })).ToArray();
                db.SaveChanges();
                first = hierarchies[0].id;
                second = hierarchies[1].id;
            }
            var controller = new AccessRightsController();

            Assert.Equal(true, Field(controller.AddAccessRight(user, 1, first), "success"));
            Assert.Equal("Такой фильтр пользователю уже назначен", Field(controller.AddAccessRight(user, 1, first), "message"));
            Assert.Equal("Фильтр данной группы пользователю уже назначен", Field(controller.AddAccessRight(user, 2, second), "message"));
            Assert.Equal(true, Field(controller.AddAccessRight("other" + mark, 2, second), "success"));
        }

        // MDX пользователя с фильтрами срезан по их значениям; у пользователя без фильтров и без освобождённой роли - отказ.
        [Fact]
        public void MdxOfTheUser_IsSlicedByItsFilters_AndRefusedWithoutThem()
        {
            var user = "u" + mark;
            var controller = new AccessRightsController();
            foreach (var region in Regions("Север", "Юг"))
            {
                controller.AddAccessRight(user, region, 10);
            }
            Func<string, string> mdx = name => InRequest(name, http =>
                InjectionHelper.Resolve<IMdxBuilderFactory>().Create().Cube("Dashboard").Columns(new TypedMdxElement("SumPrice")).Build());

            var sliced = mdx(user);
            Assert.Contains("WHERE ({[Ent Contacts].[Ent Regions - Name].&[", sliced);
            Assert.Contains("[Ent Contacts].[Ent Regions - Name].&[Север " + mark + "]", sliced);
            Assert.Contains("[Ent Contacts].[Ent Regions - Name].&[Юг " + mark + "]", sliced);

            Assert.Throws<EnableUserViewException>(() => mdx("none" + mark));
        }
    }
}
