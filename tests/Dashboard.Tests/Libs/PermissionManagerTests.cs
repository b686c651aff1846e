/*
 * Tests how PermissionManager turns allow and deny right masks per module into access decisions,
 * both for a controller action and for a named right.
 */
using DynamicPermissions.DynamicPermissions;
using DynamicPermissions.DynamicPermissions.Entity;
using Xunit;

namespace Dashboard.Tests.Libs
{
    public class PermissionManagerTests
    {
        /// <summary>
        /// Builds a manager whose only rule allows the given rights bitmask on one module, with no
        /// deny rules.
        /// </summary>
        private static PermissionManager Allow(string module, Rights rights)
        {
            return new PermissionManager(new Permissions { AllowRights = new[] { new ConcretePermission { Module = module, maskRights = (int)rights } } });
        }

        // Действие требует права, которое значит начало его имени (иначе чтения); именованное право - чтения.
        [Fact]
        public void ActionNeedsTheRightItsNameStandsFor()
        {
            var manager = Allow("SalesPlansKpi", Rights.Read);

            Assert.True(manager.HasAccess("SalesPlansKpi", "GetSalesPlans"));
            // Module names match regardless of case, and Index counts as a read action.
            Assert.True(manager.HasAccess("salesplanskpi", "Index"));
            // With Read alone, an Update-prefixed action and Delete are refused; adding Edit to
            // the mask grants the update.
            Assert.False(manager.HasAccess("SalesPlansKpi", "UpdateSalesPlans"));
            Assert.False(manager.HasAccess("SalesPlansKpi", "Delete"));
            Assert.False(manager.HasAccess("Section", "Index"));
            Assert.True(Allow("SalesPlansKpi", Rights.Read | Rights.Edit).HasAccess("SalesPlansKpi", "UpdateSalesPlans"));
            // The one-argument overload checks a named right, which needs Read; Edit alone is not
            // enough.
            Assert.True(Allow("РасчетМотивации", Rights.Read).HasAccess("РасчетМотивации"));
            Assert.False(Allow("РасчетМотивации", Rights.Edit).HasAccess("РасчетМотивации"));
        }

        [Fact]
        public void DenyOfOneRoleBeatsAllowOfAnotherAndNoPermissionsRefuse()
        {
            var permissions = new Permissions
            {
                AllowRights = new[] { new ConcretePermission { Module = "Plan", maskRights = (int)(RightTypes.Read | RightTypes.Edit) } },
                DenyRights = new[] { new ConcretePermission { Module = "Plan", maskRights = (int)RightTypes.Edit } }
            };
            // Allow grants Read and Edit on Plan while deny removes Edit, so reading passes and
            // SavePlan, an edit action, is refused.
            var manager = new PermissionManager(permissions);

            Assert.True(manager.HasAccess("Plan", "Index"));
            Assert.False(manager.HasAccess("Plan", "SavePlan"));
            // A manager built over null permissions refuses access.
            Assert.False(new PermissionManager(null).HasAccess("Plan", "Index"));
        }
    }
}
