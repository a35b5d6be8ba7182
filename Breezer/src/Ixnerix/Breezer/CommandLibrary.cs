/*
 * Declares the application's routed commands as public static fields and builds them once in a
 * static constructor, so menus, buttons and key bindings can all point at one shared instance of
 * each. A command here carries only display text, a name and an owner type. What it does is
 * decided by whichever CommandBinding the routed event reaches as it bubbles up from its target.
 * GoBack is the one command wired here: it gets a class-wide binding on Workspace that forwards to
 * the history service. The constructor also records the Dispatcher of the thread that first
 * touches the class.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Static, so no instance is ever made. The CLR runs the static constructor once, before the
    /// first read of any field, and a field read from XAML through x:Static triggers it the same
    /// way. If that constructor throws, the type is left unusable and every later access raises
    /// TypeInitializationException, so each new command added here must be built with arguments its
    /// constructor accepts.
    /// </summary>
    public static class CommandLibrary
    {
        /// <summary>
        /// These fields are public and not readonly, so any code can replace a command object.
        /// Elements that already captured the old instance, such as a MenuItem whose Command was
        /// set at load, keep routing the old one. They then no longer match bindings written
        /// against the new one, so treat each field as assigned once.
        /// </summary>
        public static RoutedUICommand ShowAdvancedFileInformationPanel;
        public static RoutedUICommand OpenFolderInWindowsExplorer;
        public static RoutedUICommand LocateInFolderBrowser;
        public static RoutedUICommand ShowAboutBox;
        public static RoutedUICommand ShowOptionsDialog;
        public static RoutedUICommand SnapScrubberToCuePoints;
        public static RoutedUICommand GoToPreviousCuePoint;
        public static RoutedUICommand GoToNextCuePoint;
        public static RoutedUICommand CrashApplication;
        public static RoutedUICommand Search;
        public static RoutedUICommand DockLeft;
        public static RoutedUICommand DockRight;
        public static RoutedUICommand Undock;
        public static RoutedUICommand ToggleCueTicks;
        public static RoutedUICommand CloseApplication;
        public static RoutedUICommand ToggleAutoPreview;
        public static RoutedUICommand ShowHelp;
        public static RoutedUICommand ToggleAutoHide;
        /// <summary>
        /// Play, Stop and Pause are distinct objects from TogglePlaybackCommand further down.
        /// Routed commands are matched by instance, so a binding registered for one of them never
        /// handles the others.
        /// </summary>
        public static RoutedUICommand PlayCommand;
        public static RoutedUICommand StopCommand;
        public static RoutedUICommand PauseCommand;
        public static RoutedUICommand OpenWindowsMixer;
        public static RoutedUICommand OpenWindowsCalculator;
        /// <summary>
        /// Next, Previous and Repeat show a letter in brackets in their text, but that is only
        /// text. No input gesture is passed to any constructor here, so pressing the letter does
        /// nothing unless an InputBinding or the command's InputGestures collection maps it.
        /// </summary>
        public static RoutedUICommand NextCommand;
        public static RoutedUICommand PreviousCommand;
        public static RoutedUICommand RepeatCommand;
        public static RoutedUICommand PinFolder;
        public static RoutedUICommand PinCustomFolder;
        public static RoutedUICommand EnableLoopGrippers;
        public static RoutedUICommand ToggleDbLevelsLabel;
        public static RoutedUICommand ToggleMasterVolumeLabel;
        public static RoutedUICommand ToggleVuMeter;
        public static RoutedUICommand StopPlayerOnLostFocus;
        public static RoutedUICommand GoUpOneLevel;
        public static RoutedUICommand CopyPathToClipBoard;
        public static RoutedUICommand ToggleWorkspaceControllersVisibility;
        public static RoutedUICommand SetSpectrumAnalyzerPrecision;
        /// <summary>
        /// ToggleSpectrumAnalyzerVisibility and ToggleSpectrumAnalyzer, declared lower down, are
        /// separate instances; a CommandBinding on one does not react to the other.
        /// </summary>
        public static RoutedUICommand ToggleSpectrumAnalyzerVisibility;
        public static RoutedUICommand ToggleTapPadWindowVisibility;
        public static RoutedUICommand RefreshView;
        public static RoutedUICommand ChangeWaveformVerticalExagerationValue;
        /// <summary>
        /// ClearRepeatRange carries the text "Clear loop region" while ClearLoopRegion carries
        /// "Clear loop". They are still two unrelated commands, so wiring a handler for one leaves
        /// controls bound to the other reporting CanExecute false, which disables them.
        /// </summary>
        public static RoutedUICommand ClearRepeatRange;
        public static RoutedUICommand PlayRange;
        public static RoutedUICommand ChangeTapPadWindowOpacity;
        public static RoutedUICommand ExportFileListToCsv;
        public static RoutedUICommand GoBack;
        public static RoutedUICommand PlayAll;
        public static RoutedUICommand ToggleLayeredPlayerWindowVisibility;
        public static RoutedUICommand ChangeSpectrumAnalyzerScalingMode;
        public static RoutedUICommand ToggleSpectrumAnalyzerLinearity;
        public static RoutedUICommand StopBatchPlayer;
        public static RoutedUICommand HideSpectrumAnalyzerOnLayeredPlayer;
        public static RoutedUICommand AddTagToLibrary;
        public static RoutedUICommand DeleteTagFromLibrary;
        public static RoutedUICommand DeleteFileSystemItem;
        public static RoutedUICommand CopySelectionToClipboard;
        public static RoutedUICommand CutSelectionToClipboard;
        public static RoutedUICommand Paste;
        public static RoutedUICommand ChangeTagColor;
        public static RoutedUICommand RenameTag;
        public static RoutedUICommand ToggleHarmonicsAnalyzerWindowVisibility;
        public static RoutedUICommand ExportLoop;
        public static RoutedUICommand PlayInTheMiddle;
        public static RoutedUICommand BanPath;
        public static RoutedUICommand GoToSection;
        /// <summary>
        /// AddTagToFilter and FilterByTag both display "Filter by category". Two menu entries with
        /// identical text can therefore invoke different commands; which one runs depends on the
        /// field the element references, not on the text.
        /// </summary>
        public static RoutedUICommand AddTagToFilter;
        public static RoutedUICommand RemoveTagFromFilter;
        public static RoutedUICommand RemoveTagFromFileSelection;
        public static RoutedUICommand FilterByTag;
        public static RoutedUICommand ClearTagFilter;
        public static RoutedUICommand GenerateMeasures;
        public static RoutedUICommand GenerateBeats;
        public static RoutedUICommand GenerateHalfBeats;
        public static RoutedUICommand DebugMonitor;
        public static RoutedUICommand ShowTagFullPath;
        public static RoutedUICommand ToggleSpectrumAnalyzer;
        public static RoutedUICommand SendFeedback;
        public static RoutedUICommand ToggleTagsAndFolderView;
        public static RoutedUICommand ShowTagProperties;
        public static RoutedUICommand StartAutoStagging;
        public static RoutedUICommand DeleteTagsFromFileSystemItem;
        public static RoutedUICommand AddAnnotation;
        public static RoutedUICommand ExportAnnotations;
        public static RoutedUICommand ToggleSilenceFinder;
        public static RoutedUICommand OpenDatabaseManagementTools;
        public static RoutedUICommand DeleteAnnotation;
        public static RoutedUICommand SaveAnnotation;
        public static RoutedUICommand MakeTagRoot;
        public static RoutedUICommand ChangeSpectrumAnalyzerBarCount;
        public static RoutedUICommand ChangeSpectrumAnalyzerResolution;
        public static RoutedUICommand SaveTagFilesTo;
        public static RoutedUICommand MoveTagUpOneLevel;
        public static RoutedUICommand BuyMeCommand;
        public static RoutedUICommand RemoveAnyRatingCommand;
        public static RoutedUICommand SetRatingToSelection;
        public static RoutedUICommand BackupDatabaseCommand;
        public static RoutedUICommand DoPreScan;
        public static RoutedUICommand DragLoopCommand;
        public static RoutedUICommand ClearLoopRegion;
        public static RoutedUICommand ChangeSearchModeCommand;
        public static RoutedUICommand OkCommand;
        public static RoutedUICommand CancelCommand;
        public static RoutedUICommand RenameCommand;
        public static RoutedUICommand AlterLoopRegionCommand;
        public static RoutedUICommand RotateViewModeCommand;
        /// <summary>
        /// The nine favourite slots are separate commands rather than one command with a parameter,
        /// so a handler must be bound for each slot that should work. If slots 1 to 4 have bindings
        /// and slot 5 has none, a control bound to slot 5 stays disabled.
        /// </summary>
        public static RoutedUICommand SwitchToFavorite1Command;
        public static RoutedUICommand SwitchToFavorite2Command;
        public static RoutedUICommand SwitchToFavorite3Command;
        public static RoutedUICommand SwitchToFavorite4Command;
        public static RoutedUICommand SwitchToFavorite5Command;
        public static RoutedUICommand SwitchToFavorite6Command;
        public static RoutedUICommand SwitchToFavorite7Command;
        public static RoutedUICommand SwitchToFavorite8Command;
        public static RoutedUICommand SwitchToFavorite9Command;
        public static RoutedUICommand ActivateProgram;
        public static RoutedUICommand SelectAllFiles;
        public static RoutedUICommand HidePanelCommand;
        public static RoutedUICommand ChangeUpdateSpeed;
        public static RoutedUICommand RemoveAnyTagFromFolder;
        public static RoutedUICommand ClearScanQueue;
        public static RoutedUICommand RemoveRecentSearch;
        public static RoutedUICommand StartSearch;
        public static RoutedUICommand GenerateTagReport;
        public static RoutedUICommand AddTagToSelection;
        public static RoutedUICommand TogglePlaybackCommand;
        public static RoutedUICommand AddDatabase;
        public static RoutedUICommand WipeDatabase;
        public static RoutedUICommand RemoveDatabase;
        public static RoutedUICommand CloneDatabase;
        public static RoutedUICommand OpenDatabaseSwitcher;
        /// <summary>
        /// MarkAsActiveDatabase is built with the same text and name strings as
        /// OpenDatabaseManagementTools. Matching is by object, so only its Text and Name properties
        /// coincide; handlers bound to OpenDatabaseManagementTools do not run for it.
        /// </summary>
        public static RoutedUICommand MarkAsActiveDatabase;
        public static RoutedUICommand AddTagToView;
        public static RoutedUICommand AddTagToFiles;
        public static RoutedUICommand AnalyzeFolder;
        public static RoutedUICommand RecenterTagTree;
        public static RoutedUICommand MuteLayeredPlayerTracks;
        public static RoutedUICommand ClearLayeredPlayerTracks;
        public static RoutedUICommand PlayLayerOnly;
        public static RoutedUICommand Export;
        public static RoutedUICommand ToggleNoteDisplayVisibility;
        public static RoutedUICommand MuteOnMinimize;

        /// <summary>
        /// Holds the Dispatcher captured at the end of the static constructor.
        /// Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating one
        /// if that thread has none. The value therefore depends on which thread first touches
        /// CommandLibrary: normally the UI thread, but a background thread reaching the class first
        /// would leave dp tied to that thread.
        /// </summary>
        private static Dispatcher dp;

        /// <summary>
        /// Runs exactly once per AppDomain, on whatever thread first reads a field. The CLR blocks
        /// other threads until it finishes, so no caller observes a half-filled set of commands.
        /// Every field is still null while it runs, which is why statements that use a command must
        /// come after its assignment.
        /// </summary>
        static CommandLibrary()
        {

            // The arguments are, in order, the display text, the command Name and the owner type.
            // The display text is what a bound MenuItem shows when it sets no Header of its own.
            // RoutedCommand throws ArgumentNullException for a null name or owner type, which here
            // would surface as TypeInitializationException on first use of the class.
            ShowAdvancedFileInformationPanel = new RoutedUICommand("Show details", "Show details", typeof (CommandLibrary));
            // This command gets Text "Locate in windows explorer" and Name
            // "LocateInWindowsExplorer", while the field is OpenFolderInWindowsExplorer. Nothing
            // here ties field names to Name values, so look commands up by field, not by Name.
            OpenFolderInWindowsExplorer = new RoutedUICommand("Locate in windows explorer", "LocateInWindowsExplorer",
                                                              typeof (CommandLibrary));
            LocateInFolderBrowser = new RoutedUICommand("Locate in folder browser", "LocateInFolderBrowser",
                                                        typeof (CommandLibrary));
            ShowAboutBox = new RoutedUICommand("ShowAboutBox", "Show about box", typeof (CommandLibrary));
            ShowOptionsDialog = new RoutedUICommand("Show Options Window", "ShowOptionsDialog", typeof (CommandLibrary));
            SnapScrubberToCuePoints = new RoutedUICommand("Snap scrubber to nearest grid mark", "SnapScrubberToCuePoints",
                                                          typeof (CommandLibrary));
            GoToPreviousCuePoint = new RoutedUICommand("Jump to previous grid mark", "GoToPrevinousCuePoint",
                                                        typeof (CommandLibrary));
            GoToNextCuePoint = new RoutedUICommand("Jump to next grid mark", "GoToNextCuePoint", typeof (CommandLibrary));
            CrashApplication = new RoutedUICommand("CrashApplication", "Crash Application", typeof (CommandLibrary));
            Search = new RoutedUICommand("Search", "Search", typeof (CommandLibrary));
            // Here the Name argument is a sentence, "Dock the player to the left", not an
            // identifier. Name is only required to be present, not to follow any format, so code
            // that finds commands by Name must use these exact strings.
            DockLeft = new RoutedUICommand("D&ock left", "Dock the player to the left", typeof (CommandLibrary));
            DockRight = new RoutedUICommand("Do&ck right", "Dock the player to the right", typeof (CommandLibrary));
            Undock = new RoutedUICommand("&Undock", "Undock the player", typeof (CommandLibrary));
            ToggleCueTicks = new RoutedUICommand("Toggle Cue Ticks Visibility", "ToggleCueTicks", typeof (CommandLibrary));
            CloseApplication = new RoutedUICommand("Cl&ose Breezer", "Close the Breezer application", typeof (CommandLibrary));
            ToggleAutoPreview = new RoutedUICommand("Toggle Auto-Preview", "ToggleAutoPreview", typeof (CommandLibrary));
            ToggleAutoHide = new RoutedUICommand("Toggle Auto-Hide", "ToggleAutoHide", typeof (CommandLibrary));
            ShowHelp = new RoutedUICommand("&Help", "Show the help file", typeof (CommandLibrary));
            PlayCommand = new RoutedUICommand("Play", "PlayCommand", typeof (CommandLibrary));
            StopCommand = new RoutedUICommand("S&top", "Stop", typeof (CommandLibrary));
            PauseCommand = new RoutedUICommand("Pause", "Pause", typeof (CommandLibrary));
            OpenWindowsMixer = new RoutedUICommand("Open &Volume Mixer", "OpenWindowsMixer", typeof (CommandLibrary));
            OpenWindowsCalculator = new RoutedUICommand("Open Calculator", "OpenWindowsCalculator", typeof (CommandLibrary));
            NextCommand = new RoutedUICommand("Next (N)", "Next", typeof (CommandLibrary));
            PreviousCommand = new RoutedUICommand("Previous (P)", "Previous", typeof (CommandLibrary));
            RepeatCommand = new RoutedUICommand("Repeat Single (R)", "Toggle Repeat", typeof (CommandLibrary));
            PinFolder = new RoutedUICommand("Pin Folder", "Pin Folder", typeof (CommandLibrary));
            PinCustomFolder = new RoutedUICommand("Pin Custom Folder", "Pin Custom Folder", typeof (CommandLibrary));
            EnableLoopGrippers = new RoutedUICommand("Enable Loop Grippers", "Enable loop grippers", typeof (CommandLibrary));
            ToggleDbLevelsLabel = new RoutedUICommand("Toggle dB Levels", "Toggle the level meter dB labels",
                                                      typeof (CommandLibrary));
            ToggleMasterVolumeLabel = new RoutedUICommand("Toggle Volume label", "Toggle master volume label in main view",
                                                          typeof (CommandLibrary));
            ToggleVuMeter = new RoutedUICommand("Toggle VU Meter", "Toggle VU Meter", typeof (CommandLibrary));
            StopPlayerOnLostFocus = new RoutedUICommand("Stop audio when idle", "Stop audio when idle", typeof (CommandLibrary));
            GoUpOneLevel = new RoutedUICommand("Go up one level", "Go up one level", typeof (CommandLibrary));
            CopyPathToClipBoard = new RoutedUICommand("Copy name of file to clipboard", "Copy name of file to clipboard",
                                                      typeof (CommandLibrary));
            ToggleWorkspaceControllersVisibility = new RoutedUICommand("Toggle buttons visibility",
                                                                       "Toggle buttons visibility", typeof (CommandLibrary));
            SetSpectrumAnalyzerPrecision = new RoutedUICommand("Set spectrum analyzer window length",
                                                               "Set spectrum analyzer window length", typeof (CommandLibrary));
            RefreshView = new RoutedUICommand("Refresh View", "Refresh View", typeof (CommandLibrary));
            ChangeWaveformVerticalExagerationValue = new RoutedUICommand("Change waveform height",
                                                                         "Change waveform height", typeof (CommandLibrary));
            ClearRepeatRange = new RoutedUICommand("Clear loop region", "Clear loop region", typeof (CommandLibrary));
            PlayRange = new RoutedUICommand("Play range", "Play range", typeof (CommandLibrary));
            ChangeTapPadWindowOpacity = new RoutedUICommand("Change tap pad opacity", "Change tap pad opacity",
                                                            typeof (CommandLibrary));
            ToggleTapPadWindowVisibility = new RoutedUICommand("Toggle tap pads window visibility",
                                                               "Toggle tap pads window visibility", typeof (CommandLibrary));
            ExportFileListToCsv = new RoutedUICommand("Export csv", "ExportFileListToCsv", typeof (CommandLibrary));
            // Created before the binding below, because constructing a CommandBinding with a null
            // command throws ArgumentNullException. Swapping these two statements would therefore
            // fail the whole static constructor.
            GoBack = new RoutedUICommand("Go back to last directory", "GoBack", typeof (CommandLibrary));
            // The main window's Back button runs it: the history service returns to the previous
            // search or folder, while it holds one.
            CommandManager.RegisterClassCommandBinding(typeof (Workspace), new CommandBinding(GoBack,
                (sender, e) => ServiceLocator.GetHistoryService().GoBack(),
                (sender, e) => e.CanExecute = ServiceLocator.GetHistoryService().CanGoBack));
            PlayAll = new RoutedUICommand("Play all ", "Play each file in queue", typeof (CommandLibrary));
            ToggleLayeredPlayerWindowVisibility = new RoutedUICommand("Toggle layered player window",
                                                                      "Toggle layered player window", typeof (CommandLibrary));
            ChangeSpectrumAnalyzerScalingMode = new RoutedUICommand("Change spectrum analyzer scale",
                                                                    "Change spectrum analyzer scale", typeof (CommandLibrary));
            ToggleSpectrumAnalyzerLinearity = new RoutedUICommand("Use logarithmic spectrum analyzer scaling",
                                                                  "Use logarithmic spectrum analyzer scaling",
                                                                  typeof (CommandLibrary));
            StopBatchPlayer = new RoutedUICommand("Stop audio playback", "Stop audio playback", typeof (CommandLibrary));
            ToggleSpectrumAnalyzerVisibility = new RoutedUICommand("Toggle spectrum analyzer window",
                                                                   "Toggle spectrum analyzer window", typeof (CommandLibrary));
            HideSpectrumAnalyzerOnLayeredPlayer = new RoutedUICommand("Hide spectrum analyzer",
                                                                      "Hide spectrum analyzer window in Workspace",
                                                                      typeof (CommandLibrary));
            AddTagToLibrary = new RoutedUICommand("Add category to library", "AddTagToLibrary", typeof (CommandLibrary));
            DeleteTagFromLibrary = new RoutedUICommand("Delete category", "DeleteTagFromLibrary", typeof (CommandLibrary));
            DeleteFileSystemItem = new RoutedUICommand("Delete", "DeleteFileSystemItem", typeof (CommandLibrary));
            CopySelectionToClipboard = new RoutedUICommand("Copy selection to clipboard", "Copy selection to clipboard",
                                                           typeof (CommandLibrary));
            CutSelectionToClipboard = new RoutedUICommand("Cut selection to clipboard", "Cut selection to clipboard",
                                                          typeof (CommandLibrary));
            Paste = new RoutedUICommand("Paste clipboard", "Paste clipboard", typeof (CommandLibrary));
            ChangeTagColor = new RoutedUICommand("Change category color", "ChangeTagColor", typeof (CommandLibrary));
            RenameTag = new RoutedUICommand("Rename category", "RenameTag", typeof (CommandLibrary));
            ToggleHarmonicsAnalyzerWindowVisibility = new RoutedUICommand("Switch spectrum mode",
                                                                          "Switch between spectrum analyzer and harmonics analyzer",
                                                                          typeof (CommandLibrary));
            ExportLoop = new RoutedUICommand("Export region", "Trim and save loop region", typeof (CommandLibrary));
            PlayInTheMiddle = new RoutedUICommand("Play in the middle", "Play the file from the middle in addition",
                                                  typeof (CommandLibrary));
            BanPath = new RoutedUICommand("Ban folder", "Ban a directory so it will not be indexed", typeof (CommandLibrary));
            GoToSection = new RoutedUICommand("Go to", "GoToSection", typeof (CommandLibrary));
            AddTagToFilter = new RoutedUICommand("Filter by category", "AddTagToFilter", typeof (CommandLibrary));
            RemoveTagFromFilter = new RoutedUICommand("Hide by category", "RemoveTagFromFilter", typeof (CommandLibrary));
            RemoveTagFromFileSelection = new RoutedUICommand("Remove category from selection", "RemoveTagFromFileSelection",
                                                             typeof (CommandLibrary));
            FilterByTag = new RoutedUICommand("Filter by category", "Filter by category", typeof (CommandLibrary));
            ClearTagFilter = new RoutedUICommand("Clear category filter", "Clear category filter", typeof (CommandLibrary));
            GenerateMeasures = new RoutedUICommand("Generate measures", "Generate measures", typeof (CommandLibrary));
            GenerateBeats = new RoutedUICommand("Generate beats", "Generate beats", typeof (CommandLibrary));
            GenerateHalfBeats = new RoutedUICommand("Generate half beats", "Generate half beats", typeof (CommandLibrary));
            DebugMonitor = new RoutedUICommand("Debug monitor", "Show debug monitor", typeof (CommandLibrary));
            ShowTagFullPath = new RoutedUICommand("Show full path", "Show full path of selection", typeof (CommandLibrary));
            // These three commands use the parameterless constructor, so they are built without
            // display text, name or owner type. A MenuItem bound to one of them gets no header
            // from the command and must set its own.
            ToggleSpectrumAnalyzer = new RoutedUICommand();
            SendFeedback = new RoutedUICommand();
            ToggleTagsAndFolderView = new RoutedUICommand();
            ShowTagProperties = new RoutedUICommand("Change category colors", "Show tag properties menu",
                                                    typeof (CommandLibrary));
            StartAutoStagging = new RoutedUICommand("Start auto-stagging", "Start auto-stagging", typeof (CommandLibrary));
            DeleteTagsFromFileSystemItem = new RoutedUICommand("Remove all categories from selection",
                                                               "DeleteTagsFromFileSystemItem", typeof (CommandLibrary));
            AddAnnotation = new RoutedUICommand("Add annotation", "Add annotation", typeof (CommandLibrary));
            ExportAnnotations = new RoutedUICommand("Export Annotations", "ExportAnnotations", typeof (CommandLibrary));
            DeleteAnnotation = new RoutedUICommand("Delete annotation", "DeleteAnnotation", typeof (CommandLibrary));
            SaveAnnotation = new RoutedUICommand("Save annotation", "SaveAnnotation", typeof (CommandLibrary));
            ToggleSilenceFinder = new RoutedUICommand("Silence finder", "Toggle Silence Finder", typeof (CommandLibrary));
            OpenDatabaseManagementTools = new RoutedUICommand("Manage profiles", "OpenDatabaseManagementTools",
                                                              typeof (CommandLibrary));
            MakeTagRoot = new RoutedUICommand("Change category root", "Change category root", typeof (CommandLibrary));
            ChangeSpectrumAnalyzerBarCount = new RoutedUICommand("Change spectrum bar count", "Change spectrum bar count",
                                                                 typeof (CommandLibrary));
            ChangeSpectrumAnalyzerResolution = new RoutedUICommand("Change analyzer window size", "Change analyzer window size",
                                                                   typeof (CommandLibrary));
            SaveTagFilesTo = new RoutedUICommand("Copy selection to location", "SaveTagFiles", typeof (CommandLibrary));
            MoveTagUpOneLevel = new RoutedUICommand("Move category one level up", "MoveTagUpOneLevel", typeof (CommandLibrary));
            BuyMeCommand = new RoutedUICommand("Buy Breezer music player", "Support us by buying Breezer",
                                               typeof (CommandLibrary));
            RemoveAnyRatingCommand = new RoutedUICommand("Remove rating", "Remove rating", typeof (CommandLibrary));
            SetRatingToSelection = new RoutedUICommand("Set rating", "Set rating", typeof (CommandLibrary));
            BackupDatabaseCommand = new RoutedUICommand("Backup profile", "Backup profile", typeof (CommandLibrary));
            DoPreScan = new RoutedUICommand("Run preindex pass", "Run pre scan", typeof (CommandLibrary));
            DragLoopCommand = new RoutedUICommand("Drag loop", "Drag loop", typeof (CommandLibrary));
            ClearLoopRegion = new RoutedUICommand("Clear loop", "Clear loop", typeof (CommandLibrary));
            ChangeSearchModeCommand = new RoutedUICommand("Change Search Mode", "Change the way the program is searched",
                                                          typeof (CommandLibrary));
            // OkCommand and CancelCommand are plain routed commands with no link to a button's
            // IsDefault or IsCancel behaviour. A dialog using them needs its own bindings to
            // confirm or close.
            OkCommand = new RoutedUICommand("OK", "Confirm", typeof (CommandLibrary));
            CancelCommand = new RoutedUICommand("Cancel", "Cancel", typeof (CommandLibrary));
            RenameCommand = new RoutedUICommand("Rename", "Rename", typeof (CommandLibrary));
            AlterLoopRegionCommand = new RoutedUICommand("Alter loop region", "Alter loop region", typeof (CommandLibrary));
            RotateViewModeCommand = new RoutedUICommand("Change viewing mode", "RotateViewModeCommand", typeof (CommandLibrary));
            // Text and Name are the same string for each slot, for example "Favorite 3". The slot
            // number is not passed as a command parameter, so handlers tell slots apart by which
            // field the event carries.
            SwitchToFavorite1Command = new RoutedUICommand("Favorite 1", "Favorite 1", typeof (CommandLibrary));
            SwitchToFavorite2Command = new RoutedUICommand("Favorite 2", "Favorite 2", typeof (CommandLibrary));
            SwitchToFavorite3Command = new RoutedUICommand("Favorite 3", "Favorite 3", typeof (CommandLibrary));
            SwitchToFavorite4Command = new RoutedUICommand("Favorite 4", "Favorite 4", typeof (CommandLibrary));
            SwitchToFavorite5Command = new RoutedUICommand("Favorite 5", "Favorite 5", typeof (CommandLibrary));
            SwitchToFavorite6Command = new RoutedUICommand("Favorite 6", "Favorite 6", typeof (CommandLibrary));
            SwitchToFavorite7Command = new RoutedUICommand("Favorite 7", "Favorite 7", typeof (CommandLibrary));
            SwitchToFavorite8Command = new RoutedUICommand("Favorite 8", "Favorite 8", typeof (CommandLibrary));
            SwitchToFavorite9Command = new RoutedUICommand("Favorite 9", "Favorite 9", typeof (CommandLibrary));
            ActivateProgram = new RoutedUICommand("Raise UI", "Bring the Breezer player to the foreground",
                                                  typeof (CommandLibrary));
            SelectAllFiles = new RoutedUICommand("Select All", "Select all files", typeof (CommandLibrary));
            HidePanelCommand = new RoutedUICommand("Hide panel", "Hide currently selected panel", typeof (CommandLibrary));
            ChangeUpdateSpeed = new RoutedUICommand("Change update speed", "Change the rate in with the UI is updated",
                                                    typeof (CommandLibrary));
            RemoveAnyTagFromFolder = new RoutedUICommand("Association management",
                                                         "Manage which categories a folder is associated with",
                                                         typeof (CommandLibrary));
            ClearScanQueue = new RoutedUICommand("Clear indexing queue", "Clear queue", typeof (CommandLibrary));
            RemoveRecentSearch = new RoutedUICommand("Clear profiles from list", "Clear recent", typeof (CommandLibrary));
            // StartSearch and Search both display "Search" and, like the other same-text pairs
            // here, are separate objects with separate bindings.
            StartSearch = new RoutedUICommand("Search","Start searching", typeof (CommandLibrary));
            AddTagToView = new RoutedUICommand("Add term to search box","Add term to search box", typeof(CommandLibrary));
            GenerateTagReport = new RoutedUICommand("Generate Category Report", "Generate Category Report",
                                                    typeof (CommandLibrary));
            AddTagToSelection = new RoutedUICommand("Add category to selection", "AddTagToSelection", typeof (CommandLibrary));
            TogglePlaybackCommand = new RoutedUICommand("Play/Pause", "Toggle Play or Pause", typeof (CommandLibrary));
            AddDatabase = new RoutedUICommand("New profile", "AddDatabase", typeof (CommandLibrary));
            // A control bound to WipeDatabase shows "Revert" as its default text; the field name
            // appears only in code.
            WipeDatabase = new RoutedUICommand("Revert", "WipeDatabase", typeof (CommandLibrary));
            RemoveDatabase = new RoutedUICommand("Remove profile", "RemoveDatabase", typeof (CommandLibrary));
            CloneDatabase = new RoutedUICommand("Clone profile", "CloneDatabase", typeof (CommandLibrary));
            OpenDatabaseSwitcher = new RoutedUICommand("Change profile", "OpenDatabaseSwitcher", typeof (CommandLibrary));
            MarkAsActiveDatabase = new RoutedUICommand("OpenDatabaseManagementTools", "OpenDatabaseManagementTools",
                                                       typeof (CommandLibrary));
            AddTagToFiles = new RoutedUICommand("Add category to all files in view", "AddTagToFiles", typeof (CommandLibrary));
            AnalyzeFolder = new RoutedUICommand("Analyze folder", "AnalyzeFolder", typeof (CommandLibrary));
            RecenterTagTree = new RoutedUICommand("Recenter category tree", "RecenterTagTree", typeof (CommandLibrary));
            MuteLayeredPlayerTracks = new RoutedUICommand("Mute layers", "MuteLayeredPlayerTracks", typeof (CommandLibrary));
            ClearLayeredPlayerTracks = new RoutedUICommand("Clear layers", "ClearLayeredPlayerTracks", typeof (CommandLibrary));
            PlayLayerOnly = new RoutedUICommand("Play layers only", "PlayLayerOnly", typeof (CommandLibrary));
            // Export's text is "Export layers". It is a separate command from ExportLoop ("Export
            // region"), ExportAnnotations and ExportFileListToCsv, so each needs its own binding.
            Export = new RoutedUICommand("Export layers", "Export", typeof (CommandLibrary));
            ToggleNoteDisplayVisibility = new RoutedUICommand("Toggle note display", "ToggleNoteDisplayVisibility",
                                                              typeof (CommandLibrary));
            MuteOnMinimize = new RoutedUICommand("Mute when minimized", "MuteOnMinimize", typeof (CommandLibrary));
            // Captured last, after every command has been built, from the thread that is running
            // the static constructor at that moment.
            dp = Dispatcher.CurrentDispatcher;
        }
    }
}
