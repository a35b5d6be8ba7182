/*
 * Hosts a spectrum analyzer and a waveform timeline bound to the shared Workspace.Player, and
 * keeps them in step with commands and settings. Setting Media triggers SyncUI, which shows or
 * hides the timeline and passes the media to a cue-point overlay found in the timeline's template.
 * One-time setup on load registers the player, sizes the analyzer and locates that overlay. Routed
 * command handlers then write display choices into settings and apply them to the controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.Properties;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for WaveScrubber.xaml
    /// </summary>
    public partial class WaveScrubber : UserControl
    {
        /// <summary>
        /// Looked up from the timeline's template on load. It stays null until then, or if the
        /// template has no such element, which is why SyncUI checks it.
        /// </summary>
        private CuePointsOverlay cuePointsOverlay;

        #region properties

        #region Media

        public MediaFile Media
        {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media", typeof(MediaFile), typeof(WaveScrubber), 
            new UIPropertyMetadata(null, new PropertyChangedCallback(MediaChangedCallback)));

        private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((WaveScrubber)obj).SyncUI();
        }
        #endregion
        #endregion

        public WaveScrubber()
        {
            this.InitializeComponent();
        }

        #region events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so the setup below runs once, even though WPF raises Loaded again
            // each time the control re-enters the visual tree.
            this.Loaded -= this.UserControl_Loaded;

            SetupWidth();

			spectrumAnalyzer.RegisterSoundPlayer(Workspace.Player);
            waveformTimeline.RegisterSoundPlayer(Workspace.Player);

            bugFix.Focus();

            WireEvents();

            // setup
            cuePointsOverlay = waveformTimeline.Template.FindName("cuePointsOverlay", waveformTimeline) as CuePointsOverlay;

            // Media can change before load, while the overlay is still null. This call hands the
            // current Media to the overlay once it has been found.
            SyncUI();
        }

        private void WireEvents()
        {
            waveformTimeline.MouseDown += this.waveformTimeline_MouseDown;
        }

        /// <summary>
        /// Only acts while nothing is playing and single-click replay is enabled, and in that case
        /// starts playback with Play(true).
        /// </summary>
        private void waveformTimeline_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!Workspace.Player.IsPlaying && Services.ServiceBase.Settings.EnableSingleClickReplayInWaveScrubber)
            {
                if (Workspace.Player.IsPlaying)
                {
                    Workspace.Player.Position = 0;
                }
                else
                {
                    Workspace.Player.Play(true);
                }
            }
        }

        private void ToggleSpectrumAnalyzerLinearity_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The chained assignment flips the stored linearity flag and gives the analyzer the
            // same new value, so the two always agree.
            Services.ServiceBase.Settings.IsWaveScrubberSpectrumAnalyzerLinear = spectrumAnalyzer.IsFrequencyScaleLinear = !Services.ServiceBase.Settings.IsWaveScrubberSpectrumAnalyzerLinear;
        }

        private void ToggleSpectrumAnalyzerVisibility_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            spectrumAnalyzer.Visibility = spectrumAnalyzer.Visibility == Visibility.Visible ?
                Visibility.Collapsed : Visibility.Visible;
        }

        private void ChangeWaveformVerticalExagerationValue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a number string in invariant form, e.g. "1.5"; a null or
            // non-numeric parameter throws. The waveform is then redrawn so the new value shows.
            Services.ServiceBase.Settings.WaveformVerticalExageration = float.Parse(e.Parameter as string, System.Globalization.CultureInfo.InvariantCulture);
            waveformTimeline.UpdateWaveform();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 400 pixels the timeline is collapsed. SyncUI also writes this visibility, so
            // whichever of the two runs last decides it.
            this.waveformTimeline.Visibility = this.ActualWidth < 400
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        private void SetSpectrumAnalyzerPrecision_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Stores the new band count, then SetupWidth resizes the analyzer from it.
            Settings.Default.SpectrumAnalyzerBands = int.Parse(e.Parameter as string, System.Globalization.CultureInfo.InvariantCulture);
            SetupWidth();
        }

        private void ChangeSpectrumAnalyzerScalingMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string parameter becomes null here. That, like any name other than the three
            // below, leaves the scaling unchanged.
            switch (e.Parameter as string)
            {
                case "Decibel":
			        Services.ServiceBase.Settings.WaveScrubberSpecrumAnalyzerScaling = spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Decibel;
                    break;
                case "Sqrt":
                    Services.ServiceBase.Settings.WaveScrubberSpecrumAnalyzerScaling = spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Sqrt;
                    break;
                case "Linear":
                    Services.ServiceBase.Settings.WaveScrubberSpecrumAnalyzerScaling = spectrumAnalyzer.BarHeightScaling = WPFSoundVisualizationLib.BarHeightScalingStyles.Linear;
                    break;
                default:
                    break;
            }
        }

        private void SetupWidth()
        {
            // More than 100 bands selects the larger FFT size. The analyzer is two pixels wide per
            // band, so 128 bands gives a width of 256 and 64 bands a width of 128.
            if(Services.ServiceBase.Settings.SpectrumAnalyzerBands > 100)
            {
                this.spectrumAnalyzer.FFTComplexity = WPFSoundVisualizationLib.FFTDataSize.FFT16384;
            }
            else
            {
                this.spectrumAnalyzer.FFTComplexity = WPFSoundVisualizationLib.FFTDataSize.FFT8192;
            }

            this.spectrumAnalyzer.Width = Properties.Settings.Default.SpectrumAnalyzerBands * 2;
            this.spectrumAnalyzer.BarCount = Properties.Settings.Default.SpectrumAnalyzerBands;
        }
        #endregion

        #region methods
        private void SyncUI()
        {
            // With no media the timeline is Hidden, which keeps its layout space, rather than
            // Collapsed.
            this.waveformTimeline.Visibility = this.Media == null
                ? Visibility.Hidden
                : Visibility.Visible;

            // Add CuePoints to the Waveform
			if (this.cuePointsOverlay != null)
			{
				this.cuePointsOverlay.Media = Media;
			}
        }

        #endregion
    }
}
