using System.Windows;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Shared;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Volume control. Include a AudioPlayer and hooks up events to use, and provides
    /// visual feedback on a sound players volume.
    /// </summary>
    public partial class Volume
    {
        #region Dependency Properties 
        public static readonly DependencyProperty ShowVolumeIconProperty = DependencyProperty.Register("ShowVolumeIcon", typeof(bool), typeof(Volume), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowMuteButtonProperty = DependencyProperty.Register("ShowMuteButton", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowMasterVolumeLabelProperty = DependencyProperty.Register("ShowMasterVolumeLabel", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EnableVuMetersProperty = DependencyProperty.Register("EnableVuMeters", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowVolumeLevelsLabelProperty = DependencyProperty.Register("ShowVolumeLevelsLabel", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (float), typeof (Volume), new UIPropertyMetadata(1f));
        #endregion

        #region Fields
        #endregion

        #region Properties
        /// <summary>
        /// Null until RegisterSoundPlayer is called.
        /// </summary>
        public AudioPlayer Player
        {
            get { return player; }
        }

        public bool ShowVolumeIcon
        {
            get { return (bool)GetValue(ShowVolumeIconProperty); }
            set { SetValue(ShowVolumeIconProperty, value); }
        }

        public bool ShowMuteButton
        {
            get { return (bool)GetValue(ShowMuteButtonProperty); }
            set { SetValue(ShowMuteButtonProperty, value); }
        }

        public bool ShowMasterVolumeLabel
        {
            get { return (bool)GetValue(ShowMasterVolumeLabelProperty); }
            set { SetValue(ShowMasterVolumeLabelProperty, value); }
        }

        public bool EnableVuMeters
        {
            get { return (bool)GetValue(EnableVuMetersProperty); }
            set { SetValue(EnableVuMetersProperty, value); }
        }

        public bool ShowVolumeLevelsLabel
        {
            get { return (bool)GetValue(ShowVolumeLevelsLabelProperty); }
            set { SetValue(ShowVolumeLevelsLabelProperty, value); }
        }
        
        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion

        #region Construction/Destruction
        public Volume()
        {
            InitializeComponent();
        }
        #endregion

        private void volume_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;
            WireEvents();
        }

        #region Methods
        #region Event Handling
        private void WireEvents()
        {
            // The slider runs over the player's range, 0 to 1, starts at Value and sets the
            // registered player's volume on each move.
            slider.Maximum = 1;
            slider.Value = Value;
            slider.ValueChanged += (sender, e) => player.Volume = Value = (float)e.NewValue;
        }
        #endregion

        private AudioPlayer player;

        /// <summary>
        /// Event handler for keeping up the objects label checks in sync with the player, instead of binding.
        /// This allows directly updating the field instead of passing property changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="StreamVolumeEventArgs"/> instance containing the event data.</param>
        private void Player_OnVolumeChange(object sender, StreamVolumeEventArgs e)
        {
            // When disabled, the meters keep their last values.
            if (EnableVuMeters)
            {
                // Index 0 feeds the left meter and index 1 the right, so the event must carry at
                // least two sample values.
                vuMeter.LeftValue  = e.MaxSampleValues[0];
                vuMeter.RightValue = e.MaxSampleValues[1];
            }

            // When this is off, the label keeps its last text.
            if (ShowVolumeLevelsLabel)
                dbLevelsLabel.Text = e.LevelAsString;            
        }

        /// <summary>
        /// Registers the sound player to the control.
        /// </summary>
        /// <param name="player">The player.</param>
        public void RegisterSoundPlayer(AudioPlayer player)
        {
            // Detach from the previous player first so its events stop driving this control.
            // Registering the same player again still leaves exactly one handler.
            if (this.player != null)
            {
                this.player.OnVolumeChange -= Player_OnVolumeChange;
            }
            this.player = player;
            // player must not be null; it is dereferenced here.
            this.player.OnVolumeChange += Player_OnVolumeChange;
            // A one-time snapshot for the slider, which writes its moves back to the player
            // (WireEvents); later volume changes of the player are not followed.
            Value = player.Volume;
            
            // The mute button gets the same player so its icon tracks it.
            volumeButton.RegisterSoundPlayer(this.player);
        }
        #endregion
    }
}
