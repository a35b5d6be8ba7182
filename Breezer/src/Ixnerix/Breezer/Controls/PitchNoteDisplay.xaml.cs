/*
 * Shows the latest reading from an AudioPlayer's pitch-tracker extension as a note name, a cents
 * offset and a frequency in Hz or kHz. Player must be assigned before the Loaded event. The Player
 * setter copies the extension's enabled state into DetectPitch, and the load handler subscribes to
 * the extension's PitchDetected event. Later DetectPitch changes are written back to the
 * extension's IsEnabled, so the two stay in step.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.AudioKernel.Pitch;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for PitchNoteDisplay.xaml
    /// </summary>
    public partial class PitchNoteDisplay : INotifyPropertyChanged
    {
        #region Static Fields
        public static readonly DependencyProperty IsFrequencyVisibleProperty = DependencyProperty.Register("IsFrequencyVisible", typeof (bool), typeof (PitchNoteDisplay), new PropertyMetadata(true));

        /// <summary>
        /// The default is true. Any change is pushed to the tracker extension by
        /// DetectPitchPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DetectPitchProperty = DependencyProperty.Register("DetectPitch", typeof(bool), typeof(PitchNoteDisplay), new UIPropertyMetadata(true, DetectPitchPropertyChanged));
        
        public static readonly DependencyProperty MediaProperty = DependencyProperty.Register("Media", typeof(MediaFile), typeof(PitchNoteDisplay), new UIPropertyMetadata(null, MediaChangedCallback));
        #endregion

        #region Fields
        private AudioPlayer player;
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsFrequencyVisible
        {
            get { return (bool) GetValue(IsFrequencyVisibleProperty); }
            set { SetValue(IsFrequencyVisibleProperty, value); }
        }

        public bool DetectPitch
        {
            get { return (bool)GetValue(DetectPitchProperty); }
            set { SetValue(DetectPitchProperty, value); }
        }

        /// <summary>
        /// This dereferences Player, so Player must be set before DetectPitch changes.
        /// </summary>
        public static void DetectPitchPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((PitchNoteDisplay)sender).Player.ExtensionManager.GetExtension<PitchTrackerExtension>().IsEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// Gets or sets the player.
        /// </summary>
        /// <value>The player.</value>
        public AudioPlayer Player
        {
            get { return player; }
            set
            {
                player = value;
                // If the copied value differs from DetectPitch's current value, the changed
                // callback runs and writes the same value back to the extension. This keeps the
                // property and the extension in agreement.
                DetectPitch = Player.ExtensionManager.GetExtension<PitchTrackerExtension>().IsEnabled;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Player"));
            }
        }

        public MediaFile Media
        {
            get { return (MediaFile) GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var display = (PitchNoteDisplay)obj;
                // A hidden display is not synced when Media changes. Any exception thrown here is
                // discarded.
                if (display.IsVisible)
                    display.SyncUI();
            }
            catch (Exception) { }
        }
        #endregion

        #region Construction/Destruction
        public PitchNoteDisplay()
        {
            InitializeComponent();
        }
        #endregion

        private void myself_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so the events are wired only once even if the control
            // is loaded again.
            Loaded -= myself_Loaded;
            // In the designer there is no player to subscribe to, so event wiring is skipped.
            if (DesignerDetector.IsDesignMode)
                return;
            WireEvents();
        }

        private void WireEvents()
        {
            // This reads the player field, so a Player must already be assigned when the control
            // loads.
            player.ExtensionManager.GetExtension<PitchTrackerExtension>().PitchDetected += player_PitchDetected;
            button.Click += button_Click;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }

        private void player_PitchDetected(object sender, PitchRecord e)
        {
            RefreshLabels(e);
        }


        void RefreshLabels(PitchRecord e)
        {
            PitchRecord reading = e;

            // A pitch of 1 or less counts as no reading and clears every label to dashes.
            if (reading.Pitch > 1)
            {
                // Pitches from 1000 upward are shown in kHz with four decimals. Lower pitches are
                // shown in Hz with three decimals; for example, 440 becomes "440.000" with the
                // unit "Hz".
                if (reading.Pitch >= 1000)
                {
                    freqBox.Text = (reading.Pitch / 1000).ToString("F4");
                    freqUnit.Text = "kHz";
                } else
                {
                    freqBox.Text = reading.Pitch.ToString("F3");
                    freqUnit.Text = "Hz";
                }
                // The note name includes the octave and uses flats rather than sharps.
                noteName.Text = PitchDsp.GetNoteName(reading.MidiNote, useOctave:true, makeFlats:true);
                // For example, a MidiCents value of 12 is shown as "12 cnts".
                centsBox.Text = string.Format("{0} cnts", reading.MidiCents);
               
            } else
            {
                noteName.Text = "--";
                centsBox.Text = "--";
                freqBox.Text = "--";
                freqUnit.Text = string.Empty;
            }
        }

        internal void SyncUI()
        {
        }
    }
}
