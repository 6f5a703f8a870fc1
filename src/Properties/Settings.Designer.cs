namespace VPN_CONNECTOR_APP.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // The VPN type of the next connect: 0 L2TP, 1 PPTP, 2 SSTP.
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int type
        {
            get { return ((int)(this["type"])); }
            set { this["type"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool is_first
        {
            get { return ((bool)(this["is_first"])); }
            set { this["is_first"] = value; }
        }
    }
}
