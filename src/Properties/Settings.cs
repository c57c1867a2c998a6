using System.Configuration;

namespace Allabex.WindowsServiceManager.Properties
{
    /// <summary>
    /// Настройки приложения (app.config).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Путь к программе инсталляции сервисов.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SERVICE_INSTALLER
        {
            get { return (string)this["SERVICE_INSTALLER"]; }
        }

        /// <summary>
        /// Путь к редактору настроек WCF.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SERVICE_CONFIG_EDITOR
        {
            get { return (string)this["SERVICE_CONFIG_EDITOR"]; }
        }

        /// <summary>
        /// Папка сервисов.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SERVICES_DIR
        {
            get { return (string)this["SERVICES_DIR"]; }
        }
    }
}
