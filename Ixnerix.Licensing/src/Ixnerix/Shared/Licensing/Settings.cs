using System;
using System.Configuration;
using System.ServiceModel;

namespace Ixnerix.Shared.Licensing
{
    /// <summary>
    /// Licensing settings: the values FileManager keeps under a key, and the address of the
    /// vendor's web gateway.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The gateway's address when the running program's .config names none.
        /// </summary>
        public const string DefaultGatewayAddress = "https://www.ixnerix-intl.com/support/gateway/gateway.asmx";

        private static string _gatewayAddress;

        /// <summary>
        /// Address of the web gateway (updates, error reports, license checks) that every gateway
        /// client uses: the appSettings key "GatewayAddress" of the running program's .config,
        /// else <see cref="DefaultGatewayAddress"/>.
        /// </summary>
        public static string GatewayAddress
        {
            get
            {
                if (string.IsNullOrEmpty(_gatewayAddress))
                    _gatewayAddress = ConfigurationManager.AppSettings["GatewayAddress"] ?? DefaultGatewayAddress;
                return _gatewayAddress;
            }
            set { _gatewayAddress = value; }
        }

        /// <summary>
        /// Transport security for an https gateway address, none for http.
        /// </summary>
        public static BasicHttpSecurityMode GatewaySecurityMode
        {
            get { return GatewayAddress.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None; }
        }

        /// <summary>
        /// Removes the value kept under <paramref name="key"/>, with its mirrored copy.
        /// </summary>
        public static void ClearValue(string key)
        {
            FileManager.DeleteLicenseFile(key);
        }
    }
}
