/*
 * Looks up roles in the identity database: the role id or role name of the current request's user
 * or of a named user, and a map from user name to role name. Each lookup opens its own
 * ApplicationDbContext, and only one role per user is taken.
 */
using Dashboard.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Dashboard.Controllers
{
public class RoleManager : IRoleManager
{
public string GetRoleName()
{
var roleId = GetRoleId();
return RoleName(roleId);
}

public string GetRoleName(string userName)
{
var roleId = GetRoleId(userName);
return RoleName(roleId);
}

/// <summary>
/// Returns null when roleId is null or matches no role, so GetRoleName yields null for a user
/// without a role.
/// </summary>
private static string RoleName(string roleId)
{
var role = ApplicationDbContext.Create().Roles.FirstOrDefault(el => el.Id == roleId);
if (role != null)
{
return role.Name;
}
return null;
}

public string GetRoleId()
{
var context = ApplicationDbContext.Create();
// The user is read from HttpContext.Current, so this overload works only inside a web request.
var identity = HttpContext.Current.User.Identity;
var currentUserName = identity.Name;
var currentUserId = identity.GetUserId();
var user = context.Users.FirstOrDefault(u => u.UserName == currentUserName);
if (user != null)
{
var currentUserRole = user.Roles.FirstOrDefault(r => r.UserId == currentUserId);
if (currentUserRole != null)
{
return currentUserRole.RoleId;
}
}
return null;
}

public string GetRoleId(string userName)
{
var context = ApplicationDbContext.Create();
var user = context.Users.FirstOrDefault(u => u.UserName == userName);
if (user != null)
{
// The filter uses the user's own id, so it matches every role entry of that user and just picks
// the first one.
var currentUserRole = user.Roles.FirstOrDefault(r => r.UserId == user.Id);
if (currentUserRole != null)
{
return currentUserRole.RoleId;
}
}
return null;
}

public Dictionary<string, string> GetUserRolesMap(string[] userNames)
{
var userRolesMap = new Dictionary<string, string>();
using (var context = ApplicationDbContext.Create())
{
// Only each user's first role is taken. A user with no role gets a null RoleId and drops out of
// the join, so that user is missing from the map.
var usersRoles = context
.Users
.Select(
el => new
{
UserName = el.UserName,
RoleId = el.Roles.FirstOrDefault().RoleId
});

var rolesNames = context
.Roles
.Select(
r => new
{
RoleId = r.Id,
Role = r.Name
});
var userRoleMap = usersRoles
.Join(
rolesNames,
u => u.RoleId,
r => r.RoleId,
(u, r) =>
new
{
UserName = u.UserName,
Role = r.Role
})
.ToDictionary(
el => el.UserName,
el => el.Role);
return userRoleMap;
}
}
}
}
