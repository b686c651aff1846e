using DynamicPermissions.DynamicPermissions;
using DynamicPermissions.DynamicPermissions.Entity;
using Xunit;

namespace Dashboard.Tests.Libs
{
    public class PermissionManagerTests
    {
        // Права роли в базе: маска разрешений и её дополнение до четырёх бит как запреты
        private static Permissions FromDb(string module, Rights rights)
        {
            var mask = (int)rights;
            return new Permissions
            {
                AllowRights = new[] { new DbConcretePermission { Module = module, maskRights = mask } },
                DenyRights = new[] { new DbConcretePermission { Module = module, maskRights = ~mask & 15 } }
            };
        }

        [Fact]
        public void ActionNeedsTheRightItsNameStandsFor()
        {
            var manager = new PermissionManager(FromDb("SalesPlansKpi", Rights.Read));

            Assert.True(manager.HasAccess("SalesPlansKpi", "GetSalesPlans"));
            Assert.True(manager.HasAccess("salesplanskpi", "Index"));
            Assert.False(manager.HasAccess("SalesPlansKpi", "UpdateSalesPlans"));
            Assert.False(manager.HasAccess("SalesPlansKpi", "Delete"));
            Assert.False(manager.HasAccess("Section", "Index"));
            Assert.True(new PermissionManager(FromDb("SalesPlansKpi", Rights.Read | Rights.Edit)).HasAccess("SalesPlansKpi", "UpdateSalesPlans"));
        }

        [Fact]
        public void NamedModuleNeedsRead()
        {
            Assert.True(new PermissionManager(FromDb("РасчетМотивации", Rights.Read)).HasAccess("РасчетМотивации"));
            Assert.False(new PermissionManager(FromDb("РасчетМотивации", Rights.Edit)).HasAccess("РасчетМотивации"));
        }

        [Fact]
        public void DenyOfOneRoleBeatsAllowOfAnotherAndNoPermissionsRefuse()
        {
            var permissions = new Permissions
            {
                AllowRights = new[] { new ConcretePermission { Module = "Plan", maskRights = (int)(RightTypes.Read | RightTypes.Edit) } },
                DenyRights = new[] { new ConcretePermission { Module = "Plan", maskRights = (int)RightTypes.Edit } }
            };
            var manager = new PermissionManager(permissions);

            Assert.True(manager.HasAccess("Plan", "Index"));
            Assert.False(manager.HasAccess("Plan", "SavePlan"));
            Assert.False(new PermissionManager(null).HasAccess("Plan", "Index"));
        }
    }
}
