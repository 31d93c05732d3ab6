using System.Configuration;

namespace AcRenameBlockBySELVETIX.Properties
{
    /// <summary>
    /// The tool's settings: where the licence service is, and the licence key it is sent.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8733/CyveLio/")]
        public string LicenseServiceAddress
        {
            get { return (string)this["LicenseServiceAddress"]; }
            set { this["LicenseServiceAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicenseKey
        {
            get { return (string)this["LicenseKey"]; }
            set { this["LicenseKey"] = value; }
        }
    }
}
