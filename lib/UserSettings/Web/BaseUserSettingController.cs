using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using UserSettings.Interfaces;

namespace UserSettings.Web
{
    /// <summary>
    /// Действия, которыми скрипт страницы сохраняет и читает настройки текущего пользователя и
    /// делает ссылку на отчёт с сохранёнными настройками (?guid=...). Настройки передаются
    /// JSON-объектом {"имя настройки": значение}; значения-не строки сохраняются как JSON.
    /// </summary>
    [Authorize]
    public abstract class BaseUserSettingController<TUserSetting, TUserSettingGroup> : Controller
        where TUserSetting : struct, IConvertible
        where TUserSettingGroup : struct, IConvertible
    {
        /// <summary>
        /// Значения по умолчанию.
        /// </summary>
        protected abstract IDefaultUserSettingProvider<TUserSetting, TUserSettingGroup> GetDefaultUserSettingProvider();

        /// <summary>
        /// Хранилище настроек.
        /// </summary>
        protected abstract IUserSettingsReporsitory GetUserSettingsRepository();

        /// <summary>
        /// Сохраняет настройки пользователя в группе: {success: true}.
        /// </summary>
        [HttpPost]
        public ActionResult SaveUserSettings(TUserSettingGroup userSettingGroup, string settings)
        {
            try
            {
                CreateManager(null).SaveUserSettingValues(User.Identity.Name, userSettingGroup, ParseValues(settings), null);
                return Json(new { success = true });
            }
            catch (Exception e)
            {
                return Json(new { success = false, error = e.Message });
            }
        }

        /// <summary>
        /// Значения настроек (имена через запятую) пользователя или ссылки guid:
        /// {success: true, settings: {...}}.
        /// </summary>
        public ActionResult GetUserSettings(TUserSettingGroup userSettingGroup, string settings, Guid? guid)
        {
            try
            {
                var names = (settings ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var values = CreateManager(guid).GetUserSettingValues(User.Identity.Name, userSettingGroup, names.Select(ParseName));
                return Json(new { success = true, settings = values.ToDictionary(el => el.Key.ToString(), el => el.Value) },
                    JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return Json(new { success = false, error = e.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Сохраняет настройки под новым guid для ссылки на отчёт: {success: true, guid}.
        /// </summary>
        [HttpPost]
        public ActionResult CreateUserSettingsLink(TUserSettingGroup userSettingGroup, string settings)
        {
            try
            {
                var guid = Guid.NewGuid();
                CreateManager(null).SaveUserSettingValues(User.Identity.Name, userSettingGroup, ParseValues(settings), guid);
                return Json(new { success = true, guid = guid.ToString() });
            }
            catch (Exception e)
            {
                return Json(new { success = false, error = e.Message });
            }
        }

        private UserSettingsManager<TUserSetting, TUserSettingGroup> CreateManager(Guid? guid)
        {
            return new UserSettingsManager<TUserSetting, TUserSettingGroup>(GetUserSettingsRepository(), GetDefaultUserSettingProvider(), guid);
        }

        private static Dictionary<TUserSetting, string> ParseValues(string settings)
        {
            var serializer = new JavaScriptSerializer();
            var values = serializer.Deserialize<Dictionary<string, object>>(settings ?? "{}") ?? new Dictionary<string, object>();
            return values.ToDictionary(el => ParseName(el.Key), el => el.Value as string ?? serializer.Serialize(el.Value));
        }

        private static TUserSetting ParseName(string name)
        {
            return (TUserSetting)Enum.Parse(typeof(TUserSetting), name.Trim());
        }
    }
}
