/*
 * A user control for one layered audio track. On its first Loaded it creates its own AudioPlayer
 * and hands it to the volume, spectrum, waveform and note display child controls. It takes dropped
 * files with supported extensions, and its title bar can be dragged out as a file. Volume reaches
 * the player through the dependency property callback, and the loop state follows the workspace
 * player's PropertyChanged events. Muted and the loop button are redrawn by SyncUI, which reads
 * the player, so nearly every path after construction depends on UserControl_Loaded having run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using WPFSoundVisualizationLib;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for LayeredPlayerTrack.xaml
    /// </summary>
    public partial class LayeredPlayerTrack : UserControl
    {
        /// <summary>
        /// Created in UserControl_Loaded. Only Clear and the volume callback check for null, so the
        /// other members need the control to have loaded first.
        /// </summary>
        private AudioPlayer player;
        /// <summary>
        /// True only while StartDrag's blocking DoDragDrop call runs, so that right-button moves
        /// during the drag don't start a second drag.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Taken from GetPosition(null) on left-button presses only; the right-button drag path
        /// measures from the last left press.
        /// </summary>
        private Point dragStartPoint;

        public AudioPlayer Player
        {
            get { return player; }
        }

        public bool IsSpectrumAnalyzerVisible
        {
            // A Hidden analyzer still reads as visible; only Collapsed reads false.
            get { return this.spectrumAnalyzer.Visibility != Visibility.Collapsed;}
            set { this.spectrumAnalyzer.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Has no change callback, so only the CLR setter below refreshes the button; a binding
        /// writes through SetValue and skips SyncUI.
        /// </summary>
        public static readonly DependencyProperty MutedProperty =
            DependencyProperty.Register("Muted", typeof (bool), typeof (LayeredPlayerTrack), new UIPropertyMetadata(false));

        public bool Muted
        {
            get { return (bool) GetValue(MutedProperty); }
            set
            {
                SetValue(MutedProperty, value);
                this.SyncUI();
            }
        }


        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof (float), typeof (LayeredPlayerTrack),
                                        new UIPropertyMetadata(1.0f, VolumeChangedCallBack));

        public float Volume
        {
            get { return (float) GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        /// <summary>
        /// Runs on every change, including changes from bindings, and passes the value to the
        /// player once it exists.
        /// </summary>
        private static void VolumeChangedCallBack(object sender, DependencyPropertyChangedEventArgs e)
        {
            var trackControl = (LayeredPlayerTrack) sender;
            // Before Loaded the value is only stored; Load later pushes the stored Volume to the
            // player.
            if (trackControl.player == null) return;
            trackControl.player.Volume = ((float) e.NewValue);
        }


        public static readonly DependencyProperty TrackNameProperty =
            DependencyProperty.Register("TrackName", typeof (string), typeof (LayeredPlayerTrack),
                                        new UIPropertyMetadata("No name"));

        public string TrackName
        {
            get { return (string) GetValue(TrackNameProperty); }
            set { SetValue(TrackNameProperty, value); }
        }

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media", typeof (MediaFile), typeof (LayeredPlayerTrack),
                                        new UIPropertyMetadata(null));


        public MediaFile Media
        {
            get { return (MediaFile) GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        public LayeredPlayerTrack()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked first so that a second Loaded, such as after the control is re-added to the
            // tree, doesn't build another player or wire events twice.
            this.Loaded -= UserControl_Loaded;
            player = new AudioPlayer("Layered track player " + this.Name, 10);

            // The 1024 here and FFT1024 on the analyzer are kept equal.
            player.InitializeVisualizationEngine(1024);
            this.spectrumAnalyzer.FFTComplexity = FFTDataSize.FFT1024;

            volumeControl.RegisterSoundPlayer(player);
            spectrumAnalyzer.RegisterSoundPlayer(player);
            waveformTimeline.RegisterSoundPlayer(player);
            // The note display's own Loaded, which follows this one, needs its player.
            noteDisplay.Player = player;
            this.spectrumAnalyzer.IsFrequencyScaleLinear = Context.Settings.IsLayeredPlayerSpectrumAnalyzerLinear;

            // Both calls need the player created above: WireEvents subscribes to its Resetted
            // event and SyncUI reads its Loop.
            WireEvents();
            SyncUI();
        }

        private void WireEvents()
        {
            this.PreviewDragEnter += Track_PreviewDragEnter;
            this.PreviewDrop += Track_PreviewDrop;
            this.titleBarStack.PreviewMouseDown += LayeredPlayerTrack_PreviewMouseDown;
            this.titleBarStack.PreviewMouseMove += LayeredPlayerTrack_PreviewMouseMove;
            // The track's loop setting follows the workspace player, not its own toggle alone.
            Workspace.Player.PropertyChanged += this.player_PropertyChanged;
            player.Resetted += player_Resetted;
        }

        private void player_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Loop change is mirrored; other workspace player properties are ignored.
            if (e.PropertyName=="Loop")
            {
                player.Loop = Workspace.Player.Loop;
                this.SyncUI();
            }

        }

        private void player_Resetted(object sender, PlayerEventArgs e)
        {
            this.player.TryReset();
        }

        private void LayeredPlayerTrack_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A left-button move always qualifies, a right-button move only when no drag is
            // running. The comparison is strict: if the horizontal minimum is 4 and the press was
            // at X 100, X 105 starts a drag and X 104 doesn't.
            if (e.LeftButton == MouseButtonState.Pressed ||
                (e.RightButton == MouseButtonState.Pressed && !this.isDragging))
            {
                var position = e.GetPosition(null);

                if (Math.Abs(position.X - this.dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - this.dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    this.StartDrag(e);
                }
            }
        }

        private void LayeredPlayerTrack_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.dragStartPoint = e.GetPosition(null);
            }
        }

        private void Track_PreviewDragEnter(object sender, DragEventArgs e)
        {
            bool acceptDrop = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var clipboard = (string[]) e.Data.GetData(DataFormats.FileDrop, true);
                // The drag is accepted as soon as one file matches. Path.GetExtension keeps the
                // dot and the result is lowercased, so "Song.WAV" is looked up as ".wav".
                foreach (var item in clipboard)
                {
                    if (!Context.Settings.SupportedExtensions.Contains(Path.GetExtension(item).ToLower())) continue;
                    acceptDrop = true;
                    break;
                }
            }
            if(acceptDrop)
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            // Marked handled so the drag-enter effects set here aren't overridden further along
            // the route.
            e.Handled = true;
        }

        private void Track_PreviewDrop(object sender, DragEventArgs e)
        {
            var clipboard = (string[]) e.Data.GetData(DataFormats.FileDrop, true);
            if (clipboard != null)
            {
                // Each supported file is loaded in turn, and each Load replaces Media, so after
                // dropping a.wav, b.txt and c.mp3 with both audio extensions supported, c.mp3
                // stays loaded.
                foreach (var file in clipboard)
                {
                    if (!Context.Settings.SupportedExtensions.Contains(Path.GetExtension(file).ToLower()))
                        continue;

                    this.Load(file);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Loads the file into this track without playing it.
        /// </summary>
        public void Load(string file)
        {
            this.Media = new MediaFile(Path.GetDirectoryName(file), Path.GetFileName(file));
            player.Load(this.Media, false);
            // After loading, the stored Volume and the workspace Loop value are pushed to the
            // player again, then the buttons are refreshed.
            player.Volume = this.Volume;
            player.Loop = Workspace.Player.Loop;
            SyncUI();
        }

        private void ChangeSpectrumAnalyzerScalingMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The chosen style is written both to the analyzer and to the
            // WaveScrubberSpecrumAnalyzerScaling setting; any other parameter, including null,
            // changes nothing.
            switch (e.Parameter as string)
            {
                case "Decibel":
                    Context.Settings.WaveScrubberSpecrumAnalyzerScaling =
                        this.spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Decibel;
                    break;
                case "Sqrt":
                    Context.Settings.WaveScrubberSpecrumAnalyzerScaling =
                        this.spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Sqrt;
                    break;
                case "Linear":
                    Context.Settings.WaveScrubberSpecrumAnalyzerScaling =
                        this.spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Linear;
                    break;
            }
        }

        private void ToggleSpectrumAnalyzerLinearity_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.spectrumAnalyzer.IsFrequencyScaleLinear = !this.spectrumAnalyzer.IsFrequencyScaleLinear;
            // Stored in settings, which UserControl_Loaded reads when a track loads.
            Context.Settings.IsLayeredPlayerSpectrumAnalyzerLinear = this.spectrumAnalyzer.IsFrequencyScaleLinear;
        }

        private void LayeredPlayerTrackToggleLooping_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips only this track's player; a later Loop change on the workspace player
            // overwrites it.
            player.ToggleLooping(!player.Loop, false);
            this.SyncUI();
        }

        private void MuteLayeredPlayerTrack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            player.ToggleMute(false);
            // Read back from the player after the toggle so Muted matches the player's actual
            // state.
            this.Muted = player.IsMuted;
        }

        private void ClearLayeredPlayerTrack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Clear();
        }

        public void Clear()
        {
            // Returns early when called before the control has loaded.
            if (player == null) return;
            player.UnloadFile();
            this.Media = null;
            this.waveformTimeline.Clear();
        }

        public void Mute()
        {
            player.Mute(false);
            this.Muted = true;
        }

        public void Unmute()
        {
            player.Unmute(false);
            this.Muted = false;
        }


        public void Stop()
        {
            player.Stop(false);
        }

        public void PlayOrRestart()
        {
            // When playing, it rewinds to 0 and keeps playing; otherwise it starts playback from
            // the current position.
            if (player.IsPlaying)
            {
                player.Position = 0;
            }
            else
            {
                player.Play(false);
            }
        }

        private void StartDrag(MouseEventArgs e)
        {
            // With nothing loaded there is nothing to drag, and isDragging stays false.
            if (Media == null)
                return;

            this.isDragging = true;

            var files = new[] {Media.FileName};
            DataObject data = null;

            data = new DataObject(DataFormats.FileDrop, files);
            if (data != null)
            {
                // A left-button drag offers only Copy; a right-button drag offers every effect.
                var result = DragDropEffects.Copy;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    result = DragDropEffects.All;
                }

                // DoDragDrop blocks until the drop ends, which is why isDragging can be cleared on
                // the next line.
                DragDrop.DoDragDrop(titleBarStack, data, result);
            }
            this.isDragging = false;
        }

        private void SyncUI()
        {
            toggleLoopingButton.IsChecked = this.player.Loop;
            // Shows "U" when muted and "V" otherwise.
            muteToggleButton.Content = this.Muted ? "U" : "V";
        }
    }
}
