/*
 * Email and SMS message services for ASP.NET Identity. Each SendAsync returns an already completed
 * task and does not read the message.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Owin;

namespace Dashboard
{
    public class EmailService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            return Task.FromResult(0);
        }
    }

    public class SmsService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            return Task.FromResult(0);
        }
    }
}
