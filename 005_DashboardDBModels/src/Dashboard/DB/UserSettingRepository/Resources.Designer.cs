namespace Dashboard.DB.UserSettingRepository
{
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncallableCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dashboard.DB.UserSettingRepository.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string UserByUserName {
            get {
                return ResourceManager.GetString("UserByUserName", resourceCulture);
            }
        }

        internal static string InsertUser {
            get {
                return ResourceManager.GetString("InsertUser", resourceCulture);
            }
        }

        internal static string InsertUserSettingValue {
            get {
                return ResourceManager.GetString("InsertUserSettingValue", resourceCulture);
            }
        }

        internal static string UserSettingsByUserId {
            get {
                return ResourceManager.GetString("UserSettingsByUserId", resourceCulture);
            }
        }

        internal static string UserSettingsByGuid {
            get {
                return ResourceManager.GetString("UserSettingsByGuid", resourceCulture);
            }
        }

        internal static string GetUserSettings {
            get {
                return ResourceManager.GetString("GetUserSettings", resourceCulture);
            }
        }

        internal static string GetUserSettingsGroup {
            get {
                return ResourceManager.GetString("GetUserSettingsGroup", resourceCulture);
            }
        }

        internal static string GetUserSettingsCount {
            get {
                return ResourceManager.GetString("GetUserSettingsCount", resourceCulture);
            }
        }

        internal static string InsertNewUserSettingsGroup {
            get {
                return ResourceManager.GetString("InsertNewUserSettingsGroup", resourceCulture);
            }
        }

        internal static string UpdateUserSettingValue {
            get {
                return ResourceManager.GetString("UpdateUserSettingValue", resourceCulture);
            }
        }

        internal static string InsertUserSetting {
            get {
                return ResourceManager.GetString("InsertUserSetting", resourceCulture);
            }
        }

        internal static string UpdateUserSettingLinkValue {
            get {
                return ResourceManager.GetString("UpdateUserSettingLinkValue", resourceCulture);
            }
        }
    }
}
