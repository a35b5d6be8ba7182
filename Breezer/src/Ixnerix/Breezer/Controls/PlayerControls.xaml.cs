/*
 * Connects the playback bar to the shared Workspace.Player. Once the control has loaded outside
 * the designer, WireEvents subscribes to the player. Each player Position change is copied into
 * the Position dependency property, whose callback refreshes the position label and stops playback
 * once the media end is passed. Routed commands from the XAML call Play, Stop, Pause, Next,
 * Previous and Repeat, which act on the player or on Engine.Context's file selection, and the
 * first three raise the matching public events. Width changes rearrange the grid and hide labels,
 * and a timer spins a "Playing" indicator on lower performance levels.
 */
namespace Ixnerix.Breezer.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Ixnerix.Breezer.Services;
    using System.ComponentModel;
    using Ixnerix.Breezer.Properties;
    using Ixnerix.Shared;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for PlayerControls.xaml
    /// </summary>
    public partial class PlayerControls : UserControl, IContextedControl {
        #region Fields
        /// <summary>
        /// Holds the playback position. Its callback compares the player's position against the
        /// media length in milliseconds.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(PlayerControls), new UIPropertyMetadata(0.0, PositionChangedCallback));

        /// <summary>
        /// Reads Workspace.Player.Position rather than e.NewValue. It does nothing while no media
        /// is set. Past the end of the media it calls Stop, then it always refreshes the position
        /// label from the player's formatted position string.
        /// </summary>
        private static void PositionChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var me = (PlayerControls)obj;
            if (me.CurrentMedia == null)
            {
                return;
            }
            if (Workspace.Player.Position > me.CurrentMedia.Length.TotalMilliseconds)
            {
                me.Stop();
            }
            me.UpdateLabel();
        }

        /// <summary>
        /// Has no change callback, so setting it updates nothing on screen by itself. It is set
        /// from SyncView.
        /// </summary>
        public static readonly DependencyProperty MediaLengthProperty = DependencyProperty.Register("MediaLength", typeof(double), typeof(PlayerControls), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Defaults to true. Repeat toggles the player's own Loop flag, not this property.
        /// </summary>
        public static readonly DependencyProperty LoopProperty =
            DependencyProperty.Register("Loop", typeof(bool), typeof(PlayerControls), new UIPropertyMetadata(true));

        /// <summary>
        /// Any change, including to null, runs SyncView so the file label and MediaLength follow
        /// the new media.
        /// </summary>
        public static readonly DependencyProperty CurrentMediaProperty = DependencyProperty.Register("CurrentMedia",
            typeof(MediaFile), typeof(PlayerControls), new UIPropertyMetadata(null, CurrentMediaChangedCallback));

        /// <summary>
        /// Each change is pushed to the player and stored as the saved playback volume.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume",
            typeof(float), typeof(PlayerControls), new UIPropertyMetadata(0f, VolumeChangedCallback));

        /// <summary>
        /// A plain copy of the value written through the MediaLength setter.
        /// </summary>
        private double mediaLength;
        #endregion        

        #region Ctors

        /// <summary>
        /// The timer starts disabled. Its Tick handler is attached later in WireEvents, and it is
        /// only switched on by Player_PlaybackStatusChanged.
        /// </summary>
        public PlayerControls() {
            InitializeComponent();
           
            this.playingLabelTimer = new DispatcherTimer(DispatcherPriority.Background);
            this.playingLabelTimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so the handler removes
        /// itself to wire events only once. In design mode it returns before touching
        /// Workspace.Player and stays attached.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {            
            if(DesignerDetector.IsDesignMode) return;

            this.Loaded -= this.UserControl_Loaded;
            this.WireEvents();
            this.bugFix.Focus();
        }

        /// <summary>
        /// These subscriptions make the shared player the source of position and play/stop updates
        /// for this control.
        /// </summary>
        private void WireEvents() {
            this.SizeChanged += this.Player_SizeChanged;            
            this.playingLabelTimer.Tick += this.playingLabelTimer_Tick;
            Workspace.Player.PropertyChanged += this.Player_PropertyChanged;            
            Workspace.Player.PlaybackStarted += this.Player_PlaybackStatusChanged;
            Workspace.Player.PlaybackStopped += this.Player_PlaybackStatusChanged;
        }

        /// <summary>
        /// Handles both start and stop. Below performance level 4, the spinner timer is made to
        /// follow IsPlaying: for example, at level 3 a start enables it and a stop disables it. At
        /// level 4 and above it is never enabled here.
        /// </summary>
        private void Player_PlaybackStatusChanged(object sender, EventArgs e) {
            if (ServiceBase.Settings.MachinePerformanceLevel < 4) {
                this.playingLabelTimer.IsEnabled = Workspace.Player.IsPlaying;
            }
        }

        /// <summary>
        /// Seven frames, cycled by index in playingLabelTimer_Tick.
        /// </summary>
        private char[] playingLabelChars = new char[] { '|', '/', '-', '\\', '|', '-', '\\' };
        private int playingLabelIndex = 0;
        private DispatcherTimer playingLabelTimer;

        /// <summary>
        /// The index is advanced before display, so the first tick shows '/' (index 1). After index
        /// 6 it reaches 7, which equals Length, and wraps to 0.
        /// </summary>
        private void playingLabelTimer_Tick(object sender, EventArgs e) {
            this.playingLabelIndex++;
            if(this.playingLabelIndex == this.playingLabelChars.Length) this.playingLabelIndex = 0;
            this.UpdatePlayerStatusLabel(String.Format("Playing {0}", this.playingLabelChars[this.playingLabelIndex]));
        }

        /// <summary>
        /// Only "Position" is forwarded. Assigning it runs PositionChangedCallback, which may stop
        /// playback.
        /// </summary>
        private void Player_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "Position") {
                this.Position = Workspace.Player.Position;
            }
        }

        /// <summary>
        /// Three width thresholds apply independently. For example, at width 450 the status label
        /// (hidden below 700) and the labels stack (hidden below 500) are collapsed, while the
        /// volume control stays at row 0, column 1 and playStack at column 2. Only below 320 do
        /// both move to column 0, with the volume control on row 1.
        /// </summary>
        private void Player_SizeChanged(object sender, SizeChangedEventArgs e) {            
            this.playerStatusLabel.Visibility = this.ActualWidth < 700 ? Visibility.Collapsed : Visibility.Visible;
            if(this.ActualWidth < 320) {
                this.volumeControl.SetValue(Grid.RowProperty, 1);
                this.volumeControl.SetValue(Grid.ColumnProperty, 0);                
                this.playStack.SetValue(Grid.ColumnProperty, 0);
            } else {                
                this.volumeControl.SetValue(Grid.RowProperty, 0);
                this.volumeControl.SetValue(Grid.ColumnProperty, 1);                
                this.playStack.SetValue(Grid.ColumnProperty, 2);
            }
            this.labelsStack.Visibility = this.ActualWidth < 500 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ToggleDbLevelsLabel_Executed(object sender, ExecutedRoutedEventArgs e) {            
            this.volumeControl.ShowVolumeLevelsLabel = !this.volumeControl.ShowVolumeLevelsLabel;
        }

        private void ToggleVuMeter_Executed(object sender, ExecutedRoutedEventArgs e) {
            this.volumeControl.EnableVuMeters = !this.volumeControl.EnableVuMeters;
        }
        #endregion

        #region Methods & Functions
        #region Command Handling

        /// <summary>
        /// Every command routed through this handler is disabled while no media is set.
        /// </summary>
        private void PlayerCanExecuteCommandHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.CurrentMedia != null;
        }

        /// <summary>
        /// Most user commands first call SignalUserInteraction on Engine.Context, then act. Only
        /// the preview, layered player and display toggles skip it.
        /// </summary>
        private void PlayCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Engine.Context.SignalUserInteraction();           
            this.Play();
        }

        private void StopCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Engine.Context.SignalUserInteraction();        
            this.Stop();
        }

        /// <summary>
        /// Flips a saved setting directly, without touching the player or signalling user
        /// interaction.
        /// </summary>
        private void TogglePreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            ServiceBase.Settings.PreviewOnFileSelection = !ServiceBase.Settings.PreviewOnFileSelection;
        }

        private void PauseCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Engine.Context.SignalUserInteraction();        
            this.Pause();
        }

        private void NextCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Engine.Context.SignalUserInteraction();
            this.Next();
        }

        private void PreviousCommand_Executed(object sender, ExecutedRoutedEventArgs e) {            
            Engine.Context.SignalUserInteraction();
            this.Previous();
        }

        private void RepeatCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Engine.Context.SignalUserInteraction();
            this.Repeat();
        }

        private void ToggleLayeredPlayer_Executed(object sender, ExecutedRoutedEventArgs e) {
            this.ToggleLayeredPlayerVisibility();
        }
        #endregion

        #region Player Control        
        /// <summary>
        /// Signalled when the user has pressed the Play button.
        /// </summary>
        public event EventHandler Playing;
        /// <summary>
        /// Signalled when the user has pressed the Stop button.
        /// </summary>
        public event EventHandler Stopped;
        /// <summary>
        /// Signalled when the user has pressed the Pause button.
        /// </summary>
        public event EventHandler Paused;

        public double Position {
            get {
                return (double)GetValue(PositionProperty);
            }
            set {
                this.SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Writes both the dependency property and the mediaLength field, so the two stay equal
        /// when set through this property.
        /// </summary>
        public double MediaLength {
            get {
                return (double)this.GetValue(MediaLengthProperty);
            }
            set {
                this.SetValue(MediaLengthProperty, value);
                this.mediaLength = value;
            }
        }

        public bool Loop {
            get {
                return (bool)this.GetValue(LoopProperty);
            }
            set {
                this.SetValue(LoopProperty, value);
            }
        }

        public MediaFile CurrentMedia {
            get {
                return (MediaFile)this.GetValue(CurrentMediaProperty);
            }
            set {
                this.SetValue(CurrentMediaProperty, value);
            }
        }

        private static void CurrentMediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            var me = (PlayerControls)obj;
            me.SyncView();
        }

        public float Volume {
            get {
                return (float)this.GetValue(VolumeProperty);
            }
            set {
                this.SetValue(VolumeProperty, value);
            }
        }

        /// <summary>
        /// In the chained assignment the player volume is set first. The setting then receives the
        /// same value from me.Volume.
        /// </summary>
        private static void VolumeChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            var me = (PlayerControls)obj;
            ServiceBase.Settings.PlaybackVolume = Workspace.Player.Volume = me.Volume;
        }

        /// <summary>
        /// Private shortcut to Workspace.Player, used by the playback methods.
        /// </summary>
        private AudioPlayer AudioPlayer {
            get {
                return Workspace.Player;
            }
        }

        public Context Context {
            get {
                return Engine.Context;
            }
        }

        /// <summary>
        /// MediaLength takes whatever Duration the player reports at the moment CurrentMedia
        /// changes. For null media only the file label is cleared, and MediaLength keeps its
        /// previous value.
        /// </summary>
        private void SyncView() {
            if(CurrentMedia != null) {
                this.fileLabel.Text = this.CurrentMedia.Name;
                this.MediaLength = Workspace.Player.Duration;
            } else {
                this.fileLabel.Text = String.Empty;
            }
        }

        /// <summary>
        /// Sets both the control and the player, so the label callback and the player agree on the
        /// new position.
        /// </summary>
        private void SeekTo(int position) {
            this.Position = position;
            Workspace.Player.Position = position;
        }

        /// <summary>
        /// Returns without playing or raising Playing when no media is set. Playing is raised only
        /// after the player call returns.
        /// </summary>
        private void Play() {
            if (this.CurrentMedia == null) return;
            this.AudioPlayer.Play(true);
            // Raise the notifier
            if(this.Playing != null) this.Playing(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns at once when the player is not playing. In that case the "Stopped" label and the
        /// Stopped event are both skipped.
        /// </summary>
        private void Stop() {
            if (!this.AudioPlayer.IsPlaying) return;
            this.AudioPlayer.Stop(true);
            this.UpdatePlayerStatusLabel("Stopped");
            // Raise the notifier
            if(this.Stopped != null) this.Stopped(this, EventArgs.Empty);
        }
				
        private void ToggleLayeredPlayerVisibility() {
            LayeredPlayerWindow.ToggleVisibility();
        }

        private void UpdateLabel() {
            this.positionLabel.Text = Workspace.Player.CurrentPositionAsString;
        }

        private void UpdatePlayerStatusLabel(string text) {
            this.playerStatusLabel.Text = text;
        }

        /// <summary>
        /// Flips AudioPlayer.Loop, not this control's Loop dependency property.
        /// </summary>
        private void Repeat() {
            this.AudioPlayer.Loop = !this.AudioPlayer.Loop;
        }

        private void DoPostStopProcesses() {
        }

        /// <summary>
        /// Has no guard on media or playing state. It always calls the player, sets "Paused" and
        /// raises Paused.
        /// </summary>
        private void Pause() {
            this.AudioPlayer.Pause(false);
            this.UpdatePlayerStatusLabel("Paused");
            // Raise the notifier
            if(this.Paused != null) this.Paused(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes only Context.CurrentFile and does not start playback. If CurrentMedia is not in
        /// the view, IndexOf gives -1, so the target is index 0 and the first item is selected when
        /// it is a MediaFile.
        /// </summary>
        private void Next() {
            if(this.Context.CurrentFileView.Count < 1) return;
            var currentFileIndex = Context.CurrentFileView.IndexOf(this.CurrentMedia);
            // Uses Count as the bound, so moving past the last item is refused; e.g. with 5
            // items, moving from index 4 is refused.
            if(currentFileIndex + 1 >= Context.CurrentFileView.Count) return;
            if(Context.CurrentFileView[currentFileIndex + 1] is MediaFile)
                Context.CurrentFile = Context.CurrentFileView[currentFileIndex + 1] as MediaFile;            
        }

        /// <summary>
        /// With CurrentMedia missing from the view, IndexOf gives -1 and the target -2 is refused.
        /// A neighbour that is not a MediaFile leaves the selection unchanged.
        /// </summary>
        private void Previous() {
            if(this.Context.CurrentFileView.Count < 1) return;            
            var currentFileIndex = Context.CurrentFileView.IndexOf(this.CurrentMedia);
            // Steps back one position and needs the target index to be at least 0; e.g. from
            // index 4 it selects index 3, and from index 0 it does nothing.
            if(currentFileIndex - 1 < 0) return;
            if(Context.CurrentFileView[currentFileIndex - 1] is MediaFile)
                Context.CurrentFile = Context.CurrentFileView[currentFileIndex - 1] as MediaFile;
        }
        #endregion
        #endregion
    }
}
