namespace Ixnerix.Breezer.Settings {
    
    
    /// <summary>
    /// Network shaping of folder scans (Context.NetworkShapingOptions): when enabled, a scan
    /// pauses Delay seconds after a file larger than BigFileLimit megabytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class NetworkShaping : global::System.Configuration.ApplicationSettingsBase {
        
        private static NetworkShaping defaultInstance = ((NetworkShaping)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new NetworkShaping())));
        
        public static NetworkShaping Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Enabled {
            get {
                return ((bool)(this["Enabled"]));
            }
            set {
                this["Enabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double BigFileLimit {
            get {
                return ((double)(this["BigFileLimit"]));
            }
            set {
                this["BigFileLimit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double Delay {
            get {
                return ((double)(this["Delay"]));
            }
            set {
                this["Delay"] = value;
            }
        }
    }
}
