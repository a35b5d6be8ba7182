/*
 * Implements a tap-tempo pad. While the workspace player plays, each tap button click adds a cue
 * point to the media's TapPadCues, shifted back by the configured tap delay. Any change to that
 * cue collection recomputes CalculatedBPM from how the points are spread in time. A play image
 * toggles playback, and the player's start and stop events swap its icon and enable the tap button
 * only while playing. When Media changes, SyncUI seeds Start and End cues into an empty
 * collection, and the Media setter moves the collection-change subscription from the old media to
 * the new one.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using Ixnerix.Breezer.Services;
using System.Collections.Specialized;
using System.Linq;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for BpmTapPad.xaml
    /// </summary>
    public partial class BpmTapPad : UserControl
    {
        /// <summary>
        /// Beats per minute computed by CalculateBPM. It stays 0 until the collection holds two
        /// non-End points at different times.
        /// </summary>
        public float CalculatedBPM
        {
            get { return (float)GetValue(CalculatedBPMProperty); }
            set { SetValue(CalculatedBPMProperty, value); }
        }

        public static readonly DependencyProperty CalculatedBPMProperty =
             DependencyProperty.Register("CalculatedBPM", typeof(float), typeof(BpmTapPad),
             new UIPropertyMetadata(0f));


        private ColorAnimation animation = new ColorAnimation();
        private Storyboard storyboard = new Storyboard();
        /// <summary>
        /// Read from Workspace on every access rather than cached, so the handlers use whatever
        /// player the workspace holds at that moment.
        /// </summary>
        private AudioPlayer Player { get { return Workspace.Player; } }


        public static readonly DependencyProperty MediaProperty =
           DependencyProperty.Register("Media",
           typeof(MediaFile), typeof(BpmTapPad),
           new UIPropertyMetadata(null, MediaChangedCallback));

        public MediaFile Media
        {
            get { return ((MediaFile)GetValue(MediaProperty)); }
            // The old media's point collection is unhooked before the value changes and the new
            // one is hooked after, so only the current media's taps trigger a BPM recalculation.
            set
            {
                if (Media != null)
                {
                    Media.TapPadCues.Points.CollectionChanged -= Points_CollectionChanged;
                }
                SetValue(MediaProperty, value);

                if (Media != null)
                {
                    Media.TapPadCues.Points.CollectionChanged += Points_CollectionChanged;
                }
            }
        }
        /// <summary>
        /// Runs for every change of Media, including changes made through binding, and lets SyncUI
        /// seed the default cues.
        /// </summary>
        static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((BpmTapPad)obj).SyncUI();
        }
        public BpmTapPad()
        {
            InitializeComponent();
        }

        private void myself_Loaded(object sender, RoutedEventArgs e)
        {
            WireEvents();

        }

        private void WireEvents()
        {
            // Removing before adding stops a second Loaded from registering the same handler
            // twice, because delegates built from the same method and target compare equal.
            playImage.MouseDown -= new System.Windows.Input.MouseButtonEventHandler(playImage_MouseDown);
            playImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(playImage_MouseDown);
            // These player events are subscribed on every Loaded; any earlier subscription is removed first.
            Player.PlaybackStarted -= new EventHandler<PlayerEventArgs>(Player_PlaybackStarted);
            Player.PlaybackStarted += new EventHandler<PlayerEventArgs>(Player_PlaybackStarted);
            Player.PlaybackStopped -= new EventHandler<PlayerEventArgs>(Player_PlaybackStopped);
            Player.PlaybackStopped += new EventHandler<PlayerEventArgs>(Player_PlaybackStopped);
            Player.Beat -= new EventHandler<PlayerEventArgs>(Player_Beat);
            Player.Beat += new EventHandler<PlayerEventArgs>(Player_Beat);
            tapButton.Click -= new RoutedEventHandler(tapButton_Click);
            tapButton.Click += new RoutedEventHandler(tapButton_Click);
            resetButton.Click -= new RoutedEventHandler(resetButton_Click);
            resetButton.Click += new RoutedEventHandler(resetButton_Click);
        }

        void Player_Beat(object sender, EventArgs e)
        {
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // Removes every point, including the seeded Start and End. CalculatedBPM then drops to
            // 0. The seeds come back only through SyncUI, which runs when Media changes.
            Media.TapPadCues.Points.Clear();
        }

        private void tapButton_Click(object sender, RoutedEventArgs e)
        {
            Mark();
        }

        private void Player_PlaybackStopped(object sender, EventArgs e)
        {
            playImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Art/JumboIcons/473.png", UriKind.Relative));
            playImage.ToolTip = "Click to start playing.";
            // Tapping is disabled while stopped, because Mark reads the live player position.
            tapButton.IsEnabled = false;
        }

        private void Player_PlaybackStarted(object sender, EventArgs e)
        {
            playImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Art/JumboIcons/478.png", UriKind.Relative));
            playImage.ToolTip = "Click to stop.";
            tapButton.IsEnabled = true;
        }

        private void playImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The image acts as a single play/stop toggle based on the player's current state.
            if (Player.IsPlaying)
            {
                Player.Stop(false);
            }
            else
            {
                Player.Play(false);
            }
        }
        private void SyncUI()
        {

            if (Media == null) { return; }
            if (Media.TapPadCues.CuePointsCount == 0)
            {
                // Setup default bpm null and end cues
                // Dont want to bind to the collection becuase it will add a
                // new point and then we will get into the calculate bpm function
                Media.TapPadCues.AddCuePoint(0, "Start", "Yellow");
                // The End cue sits at the media length converted to samples. For example, 180000
                // ms at 44.1 samples per ms gives 7938000.
                Media.TapPadCues.AddCuePoint((int)(Media.Length.TotalMilliseconds * Media.SamplesPerMillisecond), "End", "Yellow");
            }
        }

        void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CalculatedBPM = CalculateBPM();
        }

        /// <summary>
        /// Converts the player position to samples, then subtracts the tap delay, which is also
        /// converted from ms to samples. For example, at 2000 ms with 44.1 samples per ms and a 100
        /// ms delay: (2000 - 100) * 44.1 = 83790. The int cast truncates, and a tap made earlier
        /// than the delay yields a negative position.
        /// </summary>
        private void Mark()
        {
            // Remember these values are in milliseconds

            double pos = Player.Position * Media.SamplesPerMillisecond;
            pos -= Media.SamplesPerMillisecond * Ixnerix.Breezer.Services.ServiceBase.Settings.TapPadDelay;
            Media.TapPadCues.AddCuePoint((int)pos, "Tap pad mark");
        }

        /// <summary>
        /// The earliest remaining point (normally the seeded Start at 0) is the baseline. Each
        /// later point gives i intervals over its distance from the baseline, and the value from
        /// the last point wins. For example, with Start 0 and taps at 500, 1000 and 1500 ms:
        /// 60000*1/500, 60000*2/1000 and 60000*3/1500 are all 120. Zero or one points return 0.
        /// </summary>
        private float CalculateBPM()
        {
            float bpm = 0;
            int i = 0;
            int firstPosition = 0;
            // Points are sorted by position because taps and dragged markers may not be in time
            // order in the collection. The seeded End marks the track's end, not a tapped beat,
            // so it is left out.
            foreach (CuePoint cue in Media.TapPadCues.Points.Where(point => point.Label != "End").OrderBy(point => point.Position))
            {
                if (i == 0)
                {
                    firstPosition = Media.TapPadCues.GetCuePositionInMilliseconds(cue);
                    i = 1;
                }
                else
                {
                    //Calculate the bpm by counting up the number of cues / per minute
                    if (Media.TapPadCues.GetCuePositionInMilliseconds(cue) - firstPosition > 0)
                    {
                        bpm = 60000f * i / (Media.TapPadCues.GetCuePositionInMilliseconds(cue) - firstPosition);
                    }
                    i++;
                }

                Media.TapPadCues.GetCuePositionInMilliseconds(cue);
            }
            return bpm;
        }
    }
}
