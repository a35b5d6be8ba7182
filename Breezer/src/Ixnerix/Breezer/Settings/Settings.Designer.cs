namespace Ixnerix.Breezer.Properties {
    
    
    /// <summary>
    /// The program's user settings (ServiceBase.Settings, Context.Settings). The defaults below are
    /// the ones the program ships with.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AskForTagOperationConfirmation {
            get {
                return ((bool)(this["AskForTagOperationConfirmation"]));
            }
            set {
                this["AskForTagOperationConfirmation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DirectSound")]
        public string AudioDriver {
            get {
                return ((string)(this["AudioDriver"]));
            }
            set {
                this["AudioDriver"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoExpandFolderViewNodeOnSelection {
            get {
                return ((bool)(this["AutoExpandFolderViewNodeOnSelection"]));
            }
            set {
                this["AutoExpandFolderViewNodeOnSelection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoExpandTagOnSelection {
            get {
                return ((bool)(this["AutoExpandTagOnSelection"]));
            }
            set {
                this["AutoExpandTagOnSelection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoUpdateHashes {
            get {
                return ((bool)(this["AutoUpdateHashes"]));
            }
            set {
                this["AutoUpdateHashes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoscrollFolderChilds {
            get {
                return ((bool)(this["AutoscrollFolderChilds"]));
            }
            set {
                this["AutoscrollFolderChilds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoscrollTagChilds {
            get {
                return ((bool)(this["AutoscrollTagChilds"]));
            }
            set {
                this["AutoscrollTagChilds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfDatabaseEntry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <DatabaseEntry>\r\n    <Name>Default</Name>\r\n    <Filename>HashBackup.sqlite</Filename>\r\n    <Active>true</Active>\r\n    <IsSystemDatabase>true</IsSystemDatabase>\r\n  </DatabaseEntry>\r\n</ArrayOfDatabaseEntry>")]
        [global::System.Configuration.SettingsSerializeAsAttribute(global::System.Configuration.SettingsSerializeAs.Xml)]
        public global::Ixnerix.Breezer.DatabaseEntryCollection AvailableDatabases {
            get {
                return ((global::Ixnerix.Breezer.DatabaseEntryCollection)(this["AvailableDatabases"]));
            }
            set {
                this["AvailableDatabases"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection BannedPaths {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["BannedPaths"]));
            }
            set {
                this["BannedPaths"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForDeadLinks {
            get {
                return ((bool)(this["CheckForDeadLinks"]));
            }
            set {
                this["CheckForDeadLinks"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HashBackup.sqlite")]
        public string DefaultDatabaseName {
            get {
                return ((string)(this["DefaultDatabaseName"]));
            }
            set {
                this["DefaultDatabaseName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableSingleClickReplay {
            get {
                return ((bool)(this["EnableSingleClickReplay"]));
            }
            set {
                this["EnableSingleClickReplay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableUIFx {
            get {
                return ((bool)(this["EnableUIFx"]));
            }
            set {
                this["EnableUIFx"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableWaspiExclusiveMode {
            get {
                return ((bool)(this["EnableWaspiExclusiveMode"]));
            }
            set {
                this["EnableWaspiExclusiveMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstRun {
            get {
                return ((bool)(this["FirstRun"]));
            }
            set {
                this["FirstRun"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeFilesInSearchResults {
            get {
                return ((bool)(this["IncludeFilesInSearchResults"]));
            }
            set {
                this["IncludeFilesInSearchResults"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeFolderChildsInTagSearch {
            get {
                return ((bool)(this["IncludeFolderChildsInTagSearch"]));
            }
            set {
                this["IncludeFolderChildsInTagSearch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IncludeFoldersInSearchResults {
            get {
                return ((bool)(this["IncludeFoldersInSearchResults"]));
            }
            set {
                this["IncludeFoldersInSearchResults"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsHashingBackupTableActive {
            get {
                return ((bool)(this["IsHashingBackupTableActive"]));
            }
            set {
                this["IsHashingBackupTableActive"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsLayeredPlayerSpectrumAnalyzerLinear {
            get {
                return ((bool)(this["IsLayeredPlayerSpectrumAnalyzerLinear"]));
            }
            set {
                this["IsLayeredPlayerSpectrumAnalyzerLinear"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsNoteDisplayVisible {
            get {
                return ((bool)(this["IsNoteDisplayVisible"]));
            }
            set {
                this["IsNoteDisplayVisible"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsSpectrumAnalyzerVisible {
            get {
                return ((bool)(this["IsSpectrumAnalyzerVisible"]));
            }
            set {
                this["IsSpectrumAnalyzerVisible"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsWidgetMenuOpen {
            get {
                return ((bool)(this["IsWidgetMenuOpen"]));
            }
            set {
                this["IsWidgetMenuOpen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastAsioDriverUsed {
            get {
                return ((string)(this["LastAsioDriverUsed"]));
            }
            set {
                this["LastAsioDriverUsed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime LastDatabaseBackup {
            get {
                return ((global::System.DateTime)(this["LastDatabaseBackup"]));
            }
            set {
                this["LastDatabaseBackup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastFolderPath {
            get {
                return ((string)(this["LastFolderPath"]));
            }
            set {
                this["LastFolderPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public double LeftPanelWidth {
            get {
                return ((double)(this["LeftPanelWidth"]));
            }
            set {
                this["LeftPanelWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicensedUserName {
            get {
                return ((string)(this["LicensedUserName"]));
            }
            set {
                this["LicensedUserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LimitTagSearchToFolder {
            get {
                return ((bool)(this["LimitTagSearchToFolder"]));
            }
            set {
                this["LimitTagSearchToFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float MasterVolume {
            get {
                return ((float)(this["MasterVolume"]));
            }
            set {
                this["MasterVolume"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int MaximumFilesPerTagSearch {
            get {
                return ((int)(this["MaximumFilesPerTagSearch"]));
            }
            set {
                this["MaximumFilesPerTagSearch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MuteOnMinimize {
            get {
                return ((bool)(this["MuteOnMinimize"]));
            }
            set {
                this["MuteOnMinimize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NeverShowTagFilteringNotification {
            get {
                return ((bool)(this["NeverShowTagFilteringNotification"]));
            }
            set {
                this["NeverShowTagFilteringNotification"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OpenItemInWindowsOnDoubleClick {
            get {
                return ((bool)(this["OpenItemInWindowsOnDoubleClick"]));
            }
            set {
                this["OpenItemInWindowsOnDoubleClick"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("..")]
        public string ParentFolderLabelText {
            get {
                return ((string)(this["ParentFolderLabelText"]));
            }
            set {
                this["ParentFolderLabelText"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PerformOrSearchOnTagSearch {
            get {
                return ((bool)(this["PerformOrSearchOnTagSearch"]));
            }
            set {
                this["PerformOrSearchOnTagSearch"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int PerformanceMonitorUpdateInterval {
            get {
                return ((int)(this["PerformanceMonitorUpdateInterval"]));
            }
            set {
                this["PerformanceMonitorUpdateInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection PinnedFolders {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PinnedFolders"]));
            }
            set {
                this["PinnedFolders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float PlaybackVolume {
            get {
                return ((float)(this["PlaybackVolume"]));
            }
            set {
                this["PlaybackVolume"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PreviewOnFileSelection {
            get {
                return ((bool)(this["PreviewOnFileSelection"]));
            }
            set {
                this["PreviewOnFileSelection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection RecentSearches {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentSearches"]));
            }
            set {
                this["RecentSearches"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int RequestedLatency {
            get {
                return ((int)(this["RequestedLatency"]));
            }
            set {
                this["RequestedLatency"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RestartOnPlayButtonClick {
            get {
                return ((bool)(this["RestartOnPlayButtonClick"]));
            }
            set {
                this["RestartOnPlayButtonClick"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RetrieveShadowsByHash {
            get {
                return ((bool)(this["RetrieveShadowsByHash"]));
            }
            set {
                this["RetrieveShadowsByHash"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ReuseSoundDevice {
            get {
                return ((bool)(this["ReuseSoundDevice"]));
            }
            set {
                this["ReuseSoundDevice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int ScrubberMoveToPrevinousCueTolerance {
            get {
                return ((int)(this["ScrubberMoveToPrevinousCueTolerance"]));
            }
            set {
                this["ScrubberMoveToPrevinousCueTolerance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowAlsoTaggedChilds {
            get {
                return ((bool)(this["ShowAlsoTaggedChilds"]));
            }
            set {
                this["ShowAlsoTaggedChilds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowFullPathOnFileView {
            get {
                return ((bool)(this["ShowFullPathOnFileView"]));
            }
            set {
                this["ShowFullPathOnFileView"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowHoursInLabels {
            get {
                return ((bool)(this["ShowHoursInLabels"]));
            }
            set {
                this["ShowHoursInLabels"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowScrubberCueTicks {
            get {
                return ((bool)(this["ShowScrubberCueTicks"]));
            }
            set {
                this["ShowScrubberCueTicks"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowSystemAndHiddenFolders {
            get {
                return ((bool)(this["ShowSystemAndHiddenFolders"]));
            }
            set {
                this["ShowSystemAndHiddenFolders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTagHotTracking {
            get {
                return ((bool)(this["ShowTagHotTracking"]));
            }
            set {
                this["ShowTagHotTracking"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowTagResultsInGroups {
            get {
                return ((bool)(this["ShowTagResultsInGroups"]));
            }
            set {
                this["ShowTagResultsInGroups"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection ShownTips {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ShownTips"]));
            }
            set {
                this["ShownTips"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SnapScrubberToCuePoints {
            get {
                return ((bool)(this["SnapScrubberToCuePoints"]));
            }
            set {
                this["SnapScrubberToCuePoints"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool StopPlayerOnDragStart {
            get {
                return ((bool)(this["StopPlayerOnDragStart"]));
            }
            set {
                this["StopPlayerOnDragStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>.wav</string>\r\n  <string>.mp3</string>\r\n  <string>.wma</string>\r\n  <string>.aif</string>\r\n  <string>.aiff</string>\r\n  <string>.flac</string>\r\n  <string>.rex</string>\r\n  <string>.rx2</string>\r\n  <string>.rx1</string>\r\n  <string>.rcy</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection SupportedExtensions {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["SupportedExtensions"]));
            }
            set {
                this["SupportedExtensions"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TagLibraryOptionPanelOpen {
            get {
                return ((bool)(this["TagLibraryOptionPanelOpen"]));
            }
            set {
                this["TagLibraryOptionPanelOpen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TagLibraryOptionsPanelOpen {
            get {
                return ((bool)(this["TagLibraryOptionsPanelOpen"]));
            }
            set {
                this["TagLibraryOptionsPanelOpen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TapPadDelay {
            get {
                return ((int)(this["TapPadDelay"]));
            }
            set {
                this["TapPadDelay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AnyWordMatch")]
        public string TextSearchMode {
            get {
                return ((string)(this["TextSearchMode"]));
            }
            set {
                this["TextSearchMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TryToKeepRepeatRangeOnFileLoad {
            get {
                return ((bool)(this["TryToKeepRepeatRangeOnFileLoad"]));
            }
            set {
                this["TryToKeepRepeatRangeOnFileLoad"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double UIScale {
            get {
                return ((double)(this["UIScale"]));
            }
            set {
                this["UIScale"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UIWatchDogIsEnabled {
            get {
                return ((bool)(this["UIWatchDogIsEnabled"]));
            }
            set {
                this["UIWatchDogIsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseWaspiEventSync {
            get {
                return ((bool)(this["UseWaspiEventSync"]));
            }
            set {
                this["UseWaspiEventSync"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultView")]
        public string ViewMode {
            get {
                return ((string)(this["ViewMode"]));
            }
            set {
                this["ViewMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Decibel")]
        public global::WPFSoundVisualizationLib.BarHeightScalingStyles WaveScrubberSpecrumAnalyzerScaling {
            get {
                return ((global::WPFSoundVisualizationLib.BarHeightScalingStyles)(this["WaveScrubberSpecrumAnalyzerScaling"]));
            }
            set {
                this["WaveScrubberSpecrumAnalyzerScaling"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WindowBackgroundImage {
            get {
                return ((string)(this["WindowBackgroundImage"]));
            }
            set {
                this["WindowBackgroundImage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double WorkspaceBrightness {
            get {
                return ((double)(this["WorkspaceBrightness"]));
            }
            set {
                this["WorkspaceBrightness"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double WorkspaceContrast {
            get {
                return ((double)(this["WorkspaceContrast"]));
            }
            set {
                this["WorkspaceContrast"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double WorkspaceSaturation {
            get {
                return ((double)(this["WorkspaceSaturation"]));
            }
            set {
                this["WorkspaceSaturation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30,15,1200,800")]
        public global::System.Windows.Rect WorkspaceWindowBounds {
            get {
                return ((global::System.Windows.Rect)(this["WorkspaceWindowBounds"]));
            }
            set {
                this["WorkspaceWindowBounds"] = value;
            }
        }
    }
}
