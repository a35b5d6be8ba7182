/*
 * Records taps on a playing track as cue points, turns their spacing into a BPM, and shows beat
 * lengths and rates derived from it. Each tap is stored at the player position minus a calibration
 * delay, converted to samples. Writing CalculatedBPM triggers RefreshTimings through the
 * dependency-property callback. On load, SyncUI seeds Start and End cues and the BPM from the
 * media's tempo before events are hooked. The export methods replace every cue of one type with
 * points spaced evenly from the track start.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.Widgets;
using System.Windows.Markup;

namespace App
{
    /// <summary>
    /// Interaction logic for TapPadWindow.xaml
    /// </summary>
    public sealed partial class TapPadWindow
    {
        #region Constructors

        public TapPadWindow(AudioPlayer player)
            : base(player)
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        //Register dependency property
        public static readonly DependencyProperty CalculatedBpmProperty = DependencyProperty.Register(StringTable.dz(-1674140296), typeof (double), typeof (TapPadWindow), new UIPropertyMetadata((double) 0, OnCalculatedBpmChanged));

        public double ComputeInterval()
        {
            var tempMPB = 60000.0;
            // Works out to 240000 / CalculatedBPM, rounded to a whole number, which is a bar of
            // four beats of 60000 / CalculatedBPM ms; at 120 BPM it gives 2000. Zero BPM divides to
            // infinity.
            return Math.Round(tempMPB/CalculatedBPM*0.004*1000);
        }
        public double CalculatedBPM
        {
            get { return (double) GetValue(CalculatedBpmProperty); }
            set { SetValue(CalculatedBpmProperty, value); }
        }

        #endregion

        #region Private Dependency Property Updates

        private static void OnCalculatedBpmChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TapPadWindow) d).RefreshTimings();
        }

        #endregion

        #region Events Handlers

        private void OnLoaded(object d, RoutedEventArgs e)
        {
            // SyncUI runs before HookEvents, so the starting cues and BPM exist before a tap or
            // clear can act on them.
            Loaded -= OnLoaded;
            SyncUI();
            HookEvents();
        }

        private void HookEvents()
        {
            IsVisibleChanged += OnVisibilityChanged;
            TapButton.Click += tapPad_Click;
            ClearButton.Click += tapPad_Click_Clear;
            
        }

        /// <summary>
        /// Playback events are subscribed only while the window is visible, and in this class
        /// TapButton's enabled state changes only through those events.
        /// </summary>
        private void OnVisibilityChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                Player.PlaybackStarted -= OnPlaybackStarted;
                Player.PlaybackStopped -= OnPlaybackStopped;
                return;
            }
            Player.PlaybackStarted += OnPlaybackStarted;
            Player.PlaybackStopped += OnPlaybackStopped;
        }

        private void tapPad_Click_Clear(object d, RoutedEventArgs e)
        {
            // A confirmed clear removes every cue point, including Start, End and exported points,
            // not just taps; CalculatedBPM keeps its last value.
            if (ServiceLocator.GetUIService().AskForConfirmation( "This will clear all your existing TAP PAD data. Are you sure?"))
            {
                if (Media != null)
                {
                    Media.TapPadCues.Points.Clear();
                }
            }
        }

        private void tapPad_Click(object d, RoutedEventArgs e)
        {
            // Taps need a playing track because their position comes from the player.
            if (Context.Player.IsPlaying)
            {
                AddTap();
            }
            else
            {
                ServiceLocator.GetUIService().ShowErrorBox("Player must be playing to use TAP feature");
                return;
            }
        }

        private void OnPlaybackStopped(object d, EventArgs e)
        {
            TapButton.IsEnabled = false;
        }

        private void OnPlaybackStarted(object d, EventArgs e)
        {
            TapButton.IsEnabled = true;
        }

        private void OnExportTrackCommands(object d, ExecutedRoutedEventArgs e)
        {
            ExportTrackCommands();
        }

        private void OnExportBarCommands(object d, ExecutedRoutedEventArgs e)
        {
            ExportBarCommands();
        }

        private void OnExportBeatCommands(object d, ExecutedRoutedEventArgs e)
        {
            ExportBeatCommands();
        }

        #endregion

        #region Private Methods

        protected override void SyncUI()
        {
            if (Media == null)
                return;

            if (Media.TapPadCues.CuePointsCount == 0)
            {
                // A fresh list gets Start at sample 0 and End at the track length in samples, e.g.
                // 180 s at 44.1 samples per ms gives 7,938,000; a list with any cue is left alone.
                Media.TapPadCues.AddCuePoint(0, "Start", "Track", CuePointType.Track);
                var trackTime = Media.Length;
                Media.TapPadCues.AddCuePoint((int) (trackTime.TotalMilliseconds*Media.SamplesPerMillisecond), "End",
                                             "Track", CuePointType.Track);
            }

            CalculatedBPM = Media.Tempo;

            // Called directly because the change callback does not run when Media.Tempo equals the
            // current CalculatedBPM.
            RefreshTimings();
        }

        private void AddTap()
        {
            //Where we are now in track
            var position = Player.Position*Media.SamplesPerMillisecond;

            //Adjust for tap pad calibration
            position -= Media.SamplesPerMillisecond*Context.Settings.TapPadDelay;


            // The sample position is truncated to int, e.g. 1000 ms at 44.1 samples per ms with a
            // 50 ms delay gives 44100 - 2205 = 41895; the BPM set afterwards refreshes the
            // timings.
            var newTap = new CuePoint((int) position, "Tap", "Tap", CuePointType.Tap);
            Media.TapPadCues.Points.Add(newTap);

            //Sync new cue points
            CalculatedBPM = ComputeBpm();
            
        }

        /// <summary>
        /// With BPM 0 the spacing is infinite and the loop test is 0 &lt; 0, so old track-command
        /// cues are removed and none are added.
        /// </summary>
        private void ExportTrackCommands()
        {
            //Prepare for export
            ValidateBpm();

            // ToList copies the matches first so removing from Points does not change the sequence
            // being enumerated.
            foreach (var cue in Media.TapPadCues.Points.Where(c => c.Type == CuePointType.TrackCmd).ToList())
                Media.TapPadCues.Points.Remove(cue);

            //STEP tempo
            var beatTempo = 60000.0/CalculatedBPM*1000/1000/2;
            //Issue beat points
            for (var counter = 0; counter < Media.Length.TotalMilliseconds/beatTempo; counter++)
            {
                // Spacing is half a beat, 250 ms at 120 BPM, giving 720 points on a 180 s track;
                // the limit check follows the add, so at most 1002 points (counters 0 to 1001) are
                // issued.
                var newBeat = new CuePoint((int) (counter*beatTempo*Media.SamplesPerMillisecond), "Track" + counter + StringTable.dz(-1674139075),
                                           "Track", CuePointType.TrackCmd);
                Media.TapPadCues.Points.Add(newBeat);

                //Safety quit
                if (counter > 1000)
                {
                    ServiceLocator.GetUIService().ShowErrorBox("Too many Track Commands");
                    break;
                }
            }
        }
        
        /// <summary>
        /// Bars are spaced by ComputeInterval, four beats rounded to whole ms, so at 120 BPM a 180
        /// s track gets 90 Bar cues.
        /// </summary>
        private void ExportBarCommands()
        {
            //Prepare for export
            ValidateBpm();

            foreach (var cue in Media.TapPadCues.Points.Where(c => c.Type == CuePointType.Bar).ToList())
                Media.TapPadCues.Points.Remove(cue);

            //STEP tempo
            var barTempo = ComputeInterval();
            //Issue beat points
            for (var counter = 0; counter < Media.Length.TotalMilliseconds/barTempo; counter++)
            {
                var newBeat = new CuePoint((int) (counter*barTempo*Media.SamplesPerMillisecond), "Bar" + counter + StringTable.dz(-1674139075),
                                           "Start", CuePointType.Bar);
                Media.TapPadCues.Points.Add(newBeat);

                //Safety quit
                if (counter > 1000)
                {
                    ServiceLocator.GetUIService().ShowErrorBox("Too many Bar Commands");
                    break;
                }
            }
        }

        /// <summary>
        /// Beat spacing is unrounded, e.g. 60000/128 = 468.75 ms; each position is truncated
        /// separately, so fractions do not build up across beats.
        /// </summary>
        private void ExportBeatCommands()
        {
            //Prepare for export
            ValidateBpm();

            foreach (var cue in Media.TapPadCues.Points.Where(c => c.Type == CuePointType.Beat).ToList())
                Media.TapPadCues.Points.Remove(cue);

            //STEP tempo
            var beatTempo = 60000.0/CalculatedBPM*1000/1000;

            //Issue beat points
            for (var counter = 0; counter < Media.Length.TotalMilliseconds/beatTempo; counter++)
            {
                var newBeat = new CuePoint((int) (counter*beatTempo*Media.SamplesPerMillisecond), "Beat" + counter + StringTable.dz(-1674139075),
                                           "Start", CuePointType.Beat);
                Media.TapPadCues.Points.Add(newBeat);

                //Safety quit
                if (counter > 1000)
                {
                    ServiceLocator.GetUIService().ShowErrorBox("Too many Beat Commands");
                    break;
                }
            }
        }

        /// <summary>
        /// Only shows the error; the export that called it goes on.
        /// </summary>
        private void ValidateBpm()
        {
            if (CalculatedBPM == 0)
            {
                ServiceLocator.GetUIService().ShowErrorBox(
                    "Invalid BPM detected. Please set track BPM from info or retap to recalculate BPM");
            }
        }

        /// <summary>
        /// Each duration is one beat, 60000 / BPM ms, times a fraction, rounded to three decimals,
        /// and each rate is 1000 over that duration. At 120 BPM one beat shows 500.000 and 2.000,
        /// and a third of a beat 166.667 and 6.000.
        /// </summary>
        private void RefreshTimings()
        {
            // Any exception ends the update there, leaving the remaining texts unchanged.
            try
            {
                var currentBPM = CalculatedBPM;

                // Zero BPM leaves the previous texts, as every duration would be infinite.
                if (currentBPM == 0)
                {
                    return;
                }


                ThreeBeatsMs.Text = (Math.Round(60000/currentBPM*3*1000)/1000).ToString("0.000");
                TwoBeatsMs.Text = (Math.Round(60000/currentBPM*2*1000)/1000).ToString("0.000");
                OneAndHalfBeatsMs.Text = (Math.Round((60000/currentBPM)/2*3*1000)/1000).ToString("0.000");
                OneBeatMs.Text = (Math.Round(60000/currentBPM*1000)/1000).ToString("0.000");
                TwoThirdsBeatMs.Text = (Math.Round(60000/currentBPM*2/3*1000)/1000).ToString("0.000");
                ThreeQuartersBeatMs.Text = (Math.Round((60000/currentBPM)/4*3*1000)/1000).ToString("0.000");
                HalfBeatMs.Text = (Math.Round((60000/currentBPM)/2*1000)/1000).ToString("0.000");
                ThirdBeatMs.Text = (Math.Round((60000/currentBPM)/3*1000)/1000).ToString("0.000");
                QuarterBeatMs.Text = (Math.Round((60000/currentBPM)/4*1000)/1000).ToString("0.000");

                SixthBeatMs.Text = (Math.Round((60000/currentBPM)/6*1000)/1000).ToString("0.000");
                EighthBeatMs.Text = (Math.Round((60000/currentBPM)/8*1000)/1000).ToString("0.000");

                // Shows the four-beat length in seconds, 2.000 at 120 BPM.
                IntervalText.Text = string.Format("(BEAT:{0:0.000})", ComputeInterval()/1000);

                ThreeBeatsRate.Text = (Math.Round((1000/(60000/currentBPM*3))*1000)/1000).ToString("0.000");
                TwoBeatsRate.Text = (Math.Round((1000/(60000/currentBPM*2))*1000)/1000).ToString("0.000");
                OneAndHalfBeatsRate.Text = (Math.Round((1000/((60000/currentBPM)/2*3))*1000)/1000).ToString("0.000");
                OneBeatRate.Text = (Math.Round((1000/(60000/currentBPM))*1000)/1000).ToString("0.000");
                TwoThirdsBeatRate.Text = (Math.Round((1000/(60000/currentBPM*2/3))*1000)/1000).ToString("0.000");
                ThreeQuartersBeatRate.Text = (Math.Round((1000/(60000/currentBPM/4*3))*1000)/1000).ToString("0.000");
                HalfBeatRate.Text = (Math.Round((1000/((60000/currentBPM)/2))*1000)/1000).ToString("0.000");
                ThirdBeatRate.Text = (Math.Round((1000/((60000/currentBPM)/3))*1000)/1000).ToString("0.000");
                QuarterBeatRate.Text = (Math.Round((1000/((60000/currentBPM)/4))*1000)/1000).ToString("0.000");

                SixthBeatRate.Text = (Math.Round((1000/((60000/currentBPM)/6))*1000)/1000).ToString("0.000");
                EighthBeatRate.Text = (Math.Round((1000/((60000/currentBPM)/8))*1000)/1000).ToString("0.000");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each later tap is measured from the first tap and divided by the intervals so far, so
        /// the result averages all taps. Taps at 0, 500 and 1000 ms give 60000/500, then
        /// 120000/1000, both 120. The division is in integers, so taps at 0 and 470 ms give 127.
        /// With fewer than two taps the result is 0.
        /// </summary>
        private float ComputeBpm()
        {
            var tapCount = 0; //how many taps 
            float bpm = 0; //calculated bpm position
            var currentTapPosition = 0; //last tap 

            // Sorting by position measures taps in track order whatever order they were added in.
            var tapList = Media.TapPadCues.Points.Where(c => c.Type == CuePointType.Tap).OrderBy(c => c.Position);

            foreach (var cueInfo in tapList)
            {
                if (tapCount == 0)
                {
                    currentTapPosition = Media.TapPadCues.GetCuePositionInMilliseconds(cueInfo);
                    tapCount = 1;
                    continue;
                }

                //Number of taps * 60000 / time from last pressed - the bpm 
                var pressed = (Media.TapPadCues.GetCuePositionInMilliseconds(cueInfo) - currentTapPosition);

                // check if result requires further processing
                if (pressed > 0) bpm = (60000 * tapCount) / pressed;

                tapCount++;

                var newcuepos = Media.TapPadCues.GetCuePositionInMilliseconds(cueInfo);
            }

            return bpm;
        }
  
  
        #endregion
    }
}
