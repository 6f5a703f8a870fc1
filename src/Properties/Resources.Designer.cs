namespace VPN_CONNECTOR_APP.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("VPN_CONNECTOR_APP.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        // The SSTP gateway's root certificate (DER), which Form1 installs in the LocalMachine Root store.
        internal static byte[] sstp
        {
            get { return ((byte[])(ResourceManager.GetObject("sstp"))); }
        }
    }
}
