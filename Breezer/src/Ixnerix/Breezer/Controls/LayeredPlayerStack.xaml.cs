using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for LayeredPlayerStack.xaml
    /// </summary>
    public partial class LayeredPlayerStack : UserControl
    {
        /// <summary>
        /// backing variable for default spectrum analyzer values
        /// </summary>
        public static readonly DependencyProperty AreSpectrumanalyzersVisibleProperty = DependencyProperty.Register("AreSpectrumanalyzersVisible", typeof(bool), typeof(LayeredPlayerStack), new UIPropertyMetadata(Services.ServiceBase.Settings.ShowSpectrumAnalyzerInLayeredPlayer));

        /// <summary>
        /// get/set default spectrum analyzer values
        /// </summary>
        public bool AreSpectrumanalyzersVisible
        {
            get { return (bool)GetValue(AreSpectrumanalyzersVisibleProperty); }
            set { SetValue(AreSpectrumanalyzersVisibleProperty, value); }
        }


        /// <summary>
        /// backing variable for IsLayeredPlayerTopMost
        /// </summary>
        public static readonly DependencyProperty IsLayeredPlayerTopMostProperty = DependencyProperty.Register("IsLayeredPlayerTopMost", typeof(bool), typeof(LayeredPlayerStack), new UIPropertyMetadata(false, IsLayeredPlayerTopMostPropertyChanged));

        /// <summary>
        /// get/set if layered player is top-most rather than subservient to host window
        /// </summary>
        public bool IsLayeredPlayerTopMost
        {
            get { return (bool)GetValue(IsLayeredPlayerTopMostProperty); }
            set { SetValue(IsLayeredPlayerTopMostProperty, value);}
        }

        /// <summary>
        /// make the hosting window topmost
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private static void IsLayeredPlayerTopMostPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The parent must be a Window. The cast throws otherwise.
            LayeredPlayerStack ls = sender as LayeredPlayerStack;

            ((Window)ls.Parent).Topmost = ls.IsLayeredPlayerTopMost;
        }


        /// <summary>
        /// backing variable for muted for the entire app window association
        /// </summary>
        public static readonly DependencyProperty MutedProperty = DependencyProperty.Register("Muted", typeof(bool), typeof(LayeredPlayerStack), new UIPropertyMetadata(false));


        /// <summary>
        /// get/set muted for app window
        /// </summary>
        public bool Muted
        {
            get { return (bool)GetValue(MutedProperty); }
            set { SetValue(MutedProperty, value); }
        }
            
        /// <summary>
        /// This default of 1.0 is used until Loaded caches the main player's real volume.
        /// </summary>
        private float standardPlayerVolume = 1.0f;

        /// <summary>
        /// get/set standard player volume we will restore to resetups
        /// </summary>
        public float StandardPlayerVolume
        {
            get { return this.standardPlayerVolume; }
            set { this.standardPlayerVolume = value; }
        }

        /// <summary>
        /// convenience method to access the standard player from this control
        /// </summary>
        public PlayerControls PlayerControls
        {
            get { return Workspace.Instance.PlayerControls; }
        }

        /// <summary>
        /// convenience property so bindings need not go so high
        /// </summary>
        public LayeredPlayerStack Host
        {
            get { return this; }
        }       

        /// <summary>
        /// Backing variable for LinkToWorkspace dependency property
        /// </summary>
        public static readonly DependencyProperty LinkToWorkspaceProperty = DependencyProperty.Register("LinkToWorkspace", typeof(bool), typeof(LayeredPlayerStack), new UIPropertyMetadata(false));

        /// <summary>
        /// get/set to update/refresh rendering and process if this property is changed
        /// </summary>
        public bool LinkToWorkspace
        {
            get { return (bool)GetValue(LinkToWorkspaceProperty); }
            set { SetValue(LinkToWorkspaceProperty, value); }
        }

        /// <summary>
        /// backing variable for binding
        /// </summary>
        public static readonly DependencyProperty MuteStandardPlayerProperty = DependencyProperty.Register("MuteStandardPlayer", typeof(bool), typeof(LayeredPlayerStack), new UIPropertyMetadata(false, MuteStandardPlayerPropertyChanged));

        /// <summary>
        /// mute/unmute the standard player
        /// </summary>
        public bool MuteStandardPlayer
        {
            get { return (bool)GetValue(MuteStandardPlayerProperty); }
            set { SetValue(MuteStandardPlayerProperty, value); }
        }

        /// <summary>
        /// Event handler for mute standard player
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e changes</param>
        private static void MuteStandardPlayerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The current volume is saved before it is zeroed, so unmuting can restore it.
            if ((bool)e.NewValue == true)
            {
                ((LayeredPlayerStack)sender).standardPlayerVolume = Workspace.Player.Volume;
                Workspace.Player.Volume = 0.0f;
            }
            else
            {
                // This restores whatever was last saved, here or in PlayOrRestart.
                Workspace.Player.Volume = ((LayeredPlayerStack)sender).standardPlayerVolume;
            }
        }

        /// <summary>
        /// timer brought over from grouping
        /// </summary>
        private DispatcherTimer cpuUsageUpdaterTimer;

        /// <summary>
        /// self cotnained and is there to manage if the user is trying to drag us
        /// </summary>
        private bool isDragging;

        /// <summary>
        /// starting point for drag event
        /// </summary>
        private Point dragStartPoint;

        /// <summary>
        /// brought over from grouping
        /// </summary>
        private CpuUsage cpuMonitor;

        /// <summary>
        /// collction of all the tracks
        /// </summary>
        private List<LayeredPlayerTrack> tracks;
        
        /// <summary>
        /// turned off if this player is not visible. Only to be used to prevent
        /// accidental drags of unused spectrum analyzers
        /// </summary>
        private bool enabled = false;

        /// <summary>
        /// This guards SpectrumIntensityScalingCheck_Checked against itself, because setting
        /// IsChecked there raises Checked again.
        /// </summary>
        private bool inChange = false;

        /// <summary>
        /// constructor
        /// </summary>
        public LayeredPlayerStack()
        {
            this.InitializeComponent();

            // Brought over from grouping... will add CPU monitor as well
            this.cpuUsageUpdaterTimer = new DispatcherTimer();
            // The CPU label refreshes every 500 ms once the timer is enabled in Loaded.
            this.cpuUsageUpdaterTimer.Interval = TimeSpan.FromMilliseconds(500.0);

            // need to kee ptrack for easier accessibility
            this.tracks = new List<LayeredPlayerTrack>();
        }

        /// <summary>
        /// OnLoaded event brought over from grouping
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">routed info</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached on first use so the tracks are added and events wired only once, even if
            // Loaded fires again.
            this.Loaded -= UserControl_Loaded;

            // takes care of some timer consumption refresher thing
            WireEvents();

            // The monitor is created before the timer is enabled, so the first Tick has an
            // instance to read from.
            this.cpuMonitor = new CpuUsage();
            this.cpuUsageUpdaterTimer.IsEnabled = true;

            // sync the layered player count with the Settings.
            this.SyncTrackCount();

            // mute the main workspace player if option is abled in settings
            if(ServiceBase.Settings.MuteTheWorkspace)
            {
                // The main player is only touched when the MuteTheWorkspace setting is on.
                Workspace.Player.Mute(false);
            }

            // add the tracks to the collection
            this.tracks.Add(trackA);
            // The list order A, B, C, D matters: StartDrag reads tracks by index 0 to 3.
            this.tracks.Add(trackB);
            this.tracks.Add(trackC);
            this.tracks.Add(trackD);

            // Subscribe to the player's playback  started event so it can stop
            Workspace.Player.PlaybackStarted += new EventHandler<PlayerEventArgs>(Player_PlaybackStarted);

            // Subscribe to the player's playback stopped event so it can stop
            Workspace.Player.PlaybackStopped += new EventHandler<PlayerEventArgs>(Player_PlaybackStopped);

            // Subscribe to the player's looping event
            Workspace.Player.LoopingStateChanged += new EventHandler<PlayerEventArgs>(Player_LoopingStateChanged);

            // Cache original volume
            this.standardPlayerVolume = Workspace.Player.Volume;
        }    

        /// <summary>
        /// Looping eventchanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event data</param>
        private void Player_LoopingStateChanged(object sender, PlayerEventArgs e)
        {
            this.SetLoopingMode();
        }

        /// <summary>
        /// Called when the player has stopped playback.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Ixnerix.Breezer.Services.PlayerEventArgs" /> instance containing the event data.</param>
        private void Player_PlaybackStopped(object sender, PlayerEventArgs e)
        {
            // Only stops started from the UI are passed on. The tracks are stopped with
            // Stop(false), so this does not loop back.
            if (e.FromUI)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// Called when the player has started playback.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Ixnerix.Breezer.Services.PlayerEventArgs" /> instance containing the event data.</param>
        private void Player_PlaybackStarted(object sender, PlayerEventArgs e)
        {
            // As with stop, only UI-started playback restarts the layered tracks.
            if (e.FromUI)
            {
                this.PlayOrRestart();
            }
        }

        /// <summary>
        /// wires the cpuMonitor timer firing and the drag target events
        /// </summary>
        private void WireEvents()
        {
            // These handlers are attached in Loaded, which runs only once.
            this.cpuUsageUpdaterTimer.Tick += new EventHandler(this.poolTimer_Tick);
            this.dragAllTarget.PreviewMouseDown += new MouseButtonEventHandler(dragAllTarget_PreviewMouseDown);
            this.dragAllTarget.PreviewMouseMove += new MouseEventHandler(dragAllTarget_PreviewMouseMove);
        }

        /// <summary>
        /// handles the mouse move preview on the drag target to initiate a drag operation since we
        /// 
        /// basically can't start a drag from a drag target...
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse args</param>
        private void dragAllTarget_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A right-button drag starts only when no drag is in progress. The movement is
            // measured from the last left-button press point.
            if (e.LeftButton == MouseButtonState.Pressed || (e.RightButton == MouseButtonState.Pressed && !this.isDragging))
            {
                Point mousePos = e.GetPosition(null);
                Vector diff = mousePos - this.dragStartPoint;

                // The system drag thresholds stop small jitter during a click from starting a
                // drag.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(e);
                }
            }
        }
        
        /// <summary>
        /// manage starting a drag on the drag track
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse args</param>
        private void dragAllTarget_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The start point is recorded only on a left-button press.
            if(e.ChangedButton == MouseButton.Left)
            {
                this.dragStartPoint = e.GetPosition(null);
            }
        }

        /// <summary>
        /// ripped from group, similar to the standard player's way of calculating CPU
        /// for basically no reason other than to look nice
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        private void poolTimer_Tick(object sender, EventArgs e)
        {
            // Readings above 70 percent switch the label to the warning text.
            short processorUsage = this.cpuMonitor.GetUsage();
            this.processorUsage.Text = (processorUsage > 70) ?
                string.Format("CPU usage over {0}%!", processorUsage) :
                string.Format("CPU {0}%", processorUsage);
        }

        /// <summary>
        /// comman to turn the actual style of the spectrum analyzer from db to linear etc
        /// </summary>
        /// <param name="sender">command binding</param>
        /// <param name="e">method args</param>
        private void ToggleSpectrumAnalyzerLinearity_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // loop through all of them
            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                // execute this particular command on them all
                CommandLibrary.ToggleSpectrumAnalyzerLinearity.Execute(null, lpt);
            }
        }

        /// <summary>
        /// sets the layered player track count
        /// </summary>
        /// <param name="sender">command binding</param>
        /// <param name="e">method args</param>
        private void SetLayeredPlayerTrackCountCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ToggleTrackCount();
        }

        /// <summary>
        /// mutes the layered tracks
        /// </summary>
        /// <param name="sender">command binding</param>
        /// <param name="e">method args</param>
        private void MuteLayeredPlayerTracks_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Muted is flipped first, and each track then follows the new value.
            this.Muted = !this.Muted;

            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                if (this.Muted)
                {
                    lpt.Mute();
                }
                else
                {
                    lpt.Unmute();
                }
            }
            
        }

        /// <summary>
        /// clears all the layered player tracks
        /// </summary>
        /// <param name="sender">command binding</param>
        /// <param name="e">method args</param>
        private void ClearLayeredPlayerTracks_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                lpt.Clear();
            }
        }

        /// <summary>
        /// hides or shows spectrum analyzers for all layered player tracks
        /// </summary>
        /// <param name="sender">command binding</param>
        /// <param name="e">method args</param>
        private void HideSpectrumAnalyzerOnLayeredPlayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // reverse the state
            this.AreSpectrumanalyzersVisible = !this.AreSpectrumanalyzersVisible;

            // iterate all this.tracks
            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                // make visible
                lpt.IsSpectrumAnalyzerVisible = this.AreSpectrumanalyzersVisible;
            }
        }

        #region Player actions

        /// <summary>
        /// stops all tracks
        /// </summary>
        public void Stop()   
        {
            // are we enabled and loaded?
            if (this.enabled)
            {
                // stop the whole collection
                foreach (LayeredPlayerTrack lpt in this.tracks)
                {
                    // stop it without invoking the player event
                    lpt.Player.Stop(false);
                }
            }
        }

        /// <summary>
        /// plays or restarts tracks
        /// </summary>
        public void PlayOrRestart()
        {
            // track the volume in entire app/setting; while the standard player is muted its
            // volume is 0, and the volume saved by the mute is kept for the unmute
            if (!this.MuteStandardPlayer)
                this.StandardPlayerVolume = Workspace.Player.Volume;

            // are we enabled and loaded?
            if (this.enabled)
            {
                // play the whole collection
                foreach (LayeredPlayerTrack lpt in this.tracks)
                {
                    // play or restart each track
                    lpt.PlayOrRestart();
                }
            }
        }

        /// <summary>
        /// sets looping modes on tracks
        /// </summary>
        public void SetLoopingMode()
        {
            // check state
            bool loop = Workspace.Player.Loop;

            // loop through and set value
            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                // set looping state
                lpt.Player.Loop = loop;
            }
        }

        /// <summary>
        /// to enable use of spectrum analyzers
        /// </summary>
        public void Enable()
        {
            // enabled gates Stop and PlayOrRestart. While it is false, main-player events leave
            // the tracks alone.
            this.enabled = true;
        }

        /// <summary>
        /// to disable use of spectrum analyzers
        /// </summary>
        public void Disable()
        {
            this.enabled = false;
        }

        #endregion

        #region individual button actions

        /// <summary>
        /// toggles the track count between 2 and 4
        /// </summary>
        private void ToggleTrackCount()
        {
            // do not consult grid counter for this
            if (ServiceBase.Settings.LayeredPlayerTracks == 2)
            {
                // inc count
                ServiceBase.Settings.LayeredPlayerTracks = 4;
            }
            else if (ServiceBase.Settings.LayeredPlayerTracks == 4)
            {
                // dec group count
                ServiceBase.Settings.LayeredPlayerTracks = 2;

                // also want to make sure playback is shut off on C and D since it's only 2 now
                this.trackC.Stop();
                // C and D are stopped before SyncTrackCount collapses and clears them.
                this.trackD.Stop();
            }

            // sync up
            this.SyncTrackCount();
        }

        /// <summary>
        /// hides or shows layered player tracks based on settings value
        /// </summary>
        private void SyncTrackCount()
        {
            // decide what to show
            if (ServiceBase.Settings.LayeredPlayerTracks == 2)
            {
                // Hidden tracks are also cleared, not just collapsed.
                trackC.Visibility = Visibility.Collapsed;
                trackC.Clear();

                trackD.Visibility = Visibility.Collapsed;
                trackD.Clear();

                // The button label shows the count it will switch to, not the current count.
                this.setLayeredPlayerTrackCountButton.Content = "4 tracks";
            }
            else if (ServiceBase.Settings.LayeredPlayerTracks == 4)
            {
                trackC.Visibility = Visibility.Visible;
                trackD.Visibility = Visibility.Visible;

                this.setLayeredPlayerTrackCountButton.Content = "2 tracks";
            }            
        }

        /// <summary>
        /// Create a drag operation from the drag target 
        /// </summary>
        /// <param name="e">The event args for this get</param>
        private void StartDrag(MouseEventArgs e)
        {
            // stil dragging
            this.isDragging = true;

            // all the tracks
            var loadedTrackCollection = new List<String>();

            // The fixed bound of 4 relies on Loaded having added all four tracks.
            int i = 0;

            // iterate tracks and get those with media
            for (i = 0; i < 4; i++)
            {
                // Tracks with no media or no filename are skipped. With none loaded, the drag
                // still starts with an empty file list.
                if (tracks[i].Media != null && !string.IsNullOrEmpty(tracks[i].Media.FileName))
                {
                    // Collect the media filenames to pass to the drag operation
                    loadedTrackCollection.Add(tracks[i].Media.FileName);
                }
            }

            // dnd thingy
            DataObject obj = null;

            // Build the drag object to drag the loadedTrackCollection items
            obj = new DataObject(DataFormats.FileDrop, loadedTrackCollection.ToArray());
            
            // make sure we have a valid object
            if (obj != null)
            {
                // assume copy when dragging from layered player.
                DragDropEffects ddEffect = DragDropEffects.Copy;

                // intercept and do both operations: if both copy / remove, otherwise just copy
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    // move files.
                    ddEffect = DragDropEffects.All;
                }

                // Start the drag
                DragDrop.DoDragDrop(this.dragAllTarget, obj, ddEffect);
            }

            // DoDragDrop returns only when the drop ends, so the flag is cleared after the whole
            // operation.
            this.isDragging = false;
        }
        #endregion

        private void SpectrumIntensityScalingCheck_Checked(object sender, RoutedEventArgs e)
        {
            if(inChange)
            {
                return;
            }

            // Every IsChecked change below re-enters this handler, which returns at once while
            // inChange is true.
            this.inChange = true;

            ToggleButton tb = (ToggleButton)sender;

            foreach (LayeredPlayerTrack lpt in this.tracks)
            {
                // execute this particular command on them all
                CommandLibrary.ChangeSpectrumAnalyzerScalingMode.Execute(Convert.ToString(tb.Content), lpt);
            }

            // All three are unchecked and then only the chosen one is checked again, so exactly
            // one stays selected, like radio buttons.
            this.decibelIntensityButton.IsChecked = false;
            this.sqrtIntensityButton.IsChecked = false;
            this.linearEqIntensityButton.IsChecked = false;

            // These cases must match the Content strings on the toggle buttons, which are also
            // passed as the scaling-mode parameter.
            switch (Convert.ToString(tb.Content))
            {
                case "Sqrt":
                    this.sqrtIntensityButton.IsChecked = true;
                    break;
                case "Decibel":
                    this.decibelIntensityButton.IsChecked = true;
                    break;
                case "Linear":
                    this.linearEqIntensityButton.IsChecked = true;
                    break;
            }

            // Reset only after all IsChecked changes, so the nested Checked events are ignored.
            this.inChange = false;
        }


    }
}
