using System.Configuration;

namespace IxreZa.Properties
{
    /// <summary>
    /// User settings kept on close: the last login, the font size and the database server.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Login
        {
            get { return (string)this["Login"]; }
            set { this["Login"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8")]
        public int FontSize
        {
            get { return (int)this["FontSize"]; }
            set { this["FontSize"] = value; }
        }

        /// <summary>
        /// The database server as "host,port"; by default the SQL Server stand-in on this machine.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("localhost,14330")]
        public string Server
        {
            get { return (string)this["Server"]; }
        }
    }
}
