namespace Ixnerix.Breezer.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Branding : global::System.Configuration.ApplicationSettingsBase {
        
        private static Branding defaultInstance = ((Branding)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Branding())));
        
        public static Branding Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableFirstRunWindowBrandBanner {
            get {
                return ((bool)(this["EnableFirstRunWindowBrandBanner"]));
            }
            set {
                this["EnableFirstRunWindowBrandBanner"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FirstRunWindowBrandImageUri {
            get {
                return ((string)(this["FirstRunWindowBrandImageUri"]));
            }
            set {
                this["FirstRunWindowBrandImageUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WorkspaceTitleBarBrandSlogan {
            get {
                return ((string)(this["WorkspaceTitleBarBrandSlogan"]));
            }
            set {
                this["WorkspaceTitleBarBrandSlogan"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowBrandedLinkInAboutBox {
            get {
                return ((bool)(this["ShowBrandedLinkInAboutBox"]));
            }
            set {
                this["ShowBrandedLinkInAboutBox"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AboutBoxBrandLinkText {
            get {
                return ((string)(this["AboutBoxBrandLinkText"]));
            }
            set {
                this["AboutBoxBrandLinkText"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AboutBoxBrandLinkUri {
            get {
                return ((string)(this["AboutBoxBrandLinkUri"]));
            }
            set {
                this["AboutBoxBrandLinkUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0} - Ixnerix Breezer")]
        public string MainWindowTitleString {
            get {
                return ((string)(this["MainWindowTitleString"]));
            }
            set {
                this["MainWindowTitleString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ixnerix Breezer 2013")]
        public string ProductName {
            get {
                return ((string)(this["ProductName"]));
            }
            set {
                this["ProductName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/thank-you-for-trying")]
        public string InstallationUri {
            get {
                return ((string)(this["InstallationUri"]));
            }
            set {
                this["InstallationUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/support")]
        public string ProductSupportUrl {
            get {
                return ((string)(this["ProductSupportUrl"]));
            }
            set {
                this["ProductSupportUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/purchase")]
        public string BuyNowUrl {
            get {
                return ((string)(this["BuyNowUrl"]));
            }
            set {
                this["BuyNowUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/get-breezer")]
        public string BetaExpirationUri {
            get {
                return ((string)(this["BetaExpirationUri"]));
            }
            set {
                this["BetaExpirationUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/purchase")]
        public string UpgradeVersionToProfessionalUrl {
            get {
                return ((string)(this["UpgradeVersionToProfessionalUrl"]));
            }
            set {
                this["UpgradeVersionToProfessionalUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/get-breezer")]
        public string UpdateDownloadUri {
            get {
                return ((string)(this["UpdateDownloadUri"]));
            }
            set {
                this["UpdateDownloadUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.player-vendor.example/purchase")]
        public string LicenseRenewalUri {
            get {
                return ((string)(this["LicenseRenewalUri"]));
            }
            set {
                this["LicenseRenewalUri"] = value;
            }
        }
    }
}
