/*
 * Plugs into the generic user-setting controller: it supplies an empty default-setting provider
 * and an ADO.NET repository for stored settings.
 */
using System.Data.SqlClient;
using Dashboard.BusinessLogic;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using SystemExt;
using UserSettings.Interfaces;
using UserSettings.Web;

namespace Dashboard.Controllers
{
    public class UserSettingController
        : BaseUserSettingController<UserSettingsEnum, UserSettingGroup>
    {
        protected override IDefaultUserSettingProvider<UserSettingsEnum, UserSettingGroup>
            GetDefaultUserSettingProvider()
        {
            return new EmptyUserSettingProvider<UserSettingsEnum, UserSettingGroup>();
        }

        protected override IUserSettingsReporsitory GetUserSettingsRepository()
        {
            return new DashboardAdoNetUserSettingRepository();
        }
    }
}
