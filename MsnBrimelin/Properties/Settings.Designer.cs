using System.Configuration;

namespace MsnBrimelin.Properties
{
    // A host's .exe.config may set the quote service's addresses in its applicationSettings.
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UserName
        {
            get { return (string)this["UserName"]; }
            set { this["UserName"] = value; }
        }

        // In seconds.
        [UserScopedSetting, DefaultSettingValue("60")]
        public int RefreshInterval
        {
            get { return (int)this["RefreshInterval"]; }
            set { this["RefreshInterval"] = value; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("http://www.brimelin.com/quotes/random.js")]
        public string RandomQuoteUrl
        {
            get { return (string)this["RandomQuoteUrl"]; }
        }

        // The user name is appended to this address.
        [ApplicationScopedSetting, DefaultSettingValue("http://www.brimelin.com/quotes/user.js?name=")]
        public string MyBrimelinQuoteUrl
        {
            get { return (string)this["MyBrimelinQuoteUrl"]; }
        }
    }
}
