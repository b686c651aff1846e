// Stand-in for Microsoft.AspNet.Identity.Core (not served here): the signed-in user's name and Id, the authentication type of
// the sign-in cookie, and the message-service interface.
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web.Security;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// The user behind an identity.
    /// </summary>
    public static class IdentityExtensions
    {
        /// <summary>
        /// The user's name.
        /// </summary>
        public static string GetUserName(this IIdentity identity)
        {
            return identity.Name;
        }

        /// <summary>
        /// The user's Id: the NameIdentifier claim of a claims identity (CreateIdentityAsync), else the UserData of the
        /// forms-authentication ticket, where the sign-in puts the Id; null when neither holds it.
        /// </summary>
        public static string GetUserId(this IIdentity identity)
        {
            var claims = identity as ClaimsIdentity;
            var claim = claims == null ? null : claims.FindFirst(ClaimTypes.NameIdentifier);
            if (claim != null)
            {
                return claim.Value;
            }
            var forms = identity as FormsIdentity;
            return forms == null || string.IsNullOrEmpty(forms.Ticket.UserData) ? null : forms.Ticket.UserData;
        }
    }

    /// <summary>
    /// Names of authentication types.
    /// </summary>
    public static class DefaultAuthenticationTypes
    {
        /// <summary>
        /// The application's sign-in cookie.
        /// </summary>
        public const string ApplicationCookie = "ApplicationCookie";
    }

    /// <summary>
    /// Sends messages to users (e-mail, SMS).
    /// </summary>
    public interface IIdentityMessageService
    {
        /// <summary>
        /// Sends the message.
        /// </summary>
        Task SendAsync(IdentityMessage message);
    }

    /// <summary>
    /// A message to a user.
    /// </summary>
    public class IdentityMessage
    {
    }
}
