/*
 * A WPF user control that shows an AudioPlayer's levels as left and right VU meters and a level
 * label, each switchable through a dependency property. On load it uses the workspace player if
 * none was registered, subscribes to OnVolumeChange and copies the saved playback volume into
 * Value. RegisterSoundPlayer replaces the player, unsubscribing from the old one first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixnerix.Breezer.Controls
{
    public partial class Volume : UserControl, IAudioPlayerBoundControl
    {
        public AudioPlayer Player
        {
            get { return this.player; }
        }
        
        public static readonly DependencyProperty ShowMasterVolumeLabelProperty = DependencyProperty.Register("ShowMasterVolumeLabel", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public bool ShowMasterVolumeLabel
        {
            get { return (bool)(GetValue(ShowMasterVolumeLabelProperty)); }
            set { SetValue(ShowMasterVolumeLabelProperty, value); }
        }

        public static readonly DependencyProperty EnableVuMetersProperty = DependencyProperty.Register("EnableVuMeters", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public bool EnableVuMeters
        {
            get { return (bool)(GetValue(EnableVuMetersProperty)); }
            set { SetValue(EnableVuMetersProperty, value); }
        }

        public static readonly DependencyProperty ShowVolumeLevelsLabelProperty = DependencyProperty.Register("ShowVolumeLevelsLabel", typeof(bool), typeof(Volume), new UIPropertyMetadata(true));
        public bool ShowVolumeLevelsLabel
        {
            get { return (bool)(GetValue(ShowVolumeLevelsLabelProperty)); }
            set { SetValue(ShowVolumeLevelsLabelProperty, value); }
        }
        
        /// <summary>
        /// Value starts at 1.0 until the Loaded handler copies Settings.PlaybackVolume into it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(float), typeof(Volume), new UIPropertyMetadata(1.0F));
        public float Value
        {
            get { return (float)(GetValue(ValueProperty)); }
            set { SetValue(ValueProperty, value); }
        }

        private AudioPlayer player;
      
        public Volume()
        {
            this.InitializeComponent();   
        }

        private void volume_Loaded(object sender, RoutedEventArgs e)
        {
            // A player set through RegisterSoundPlayer before load is kept; Workspace.Player is
            // used only when none was set.
            if (player == null)
                player = Workspace.Player;

            WireEvents();
            this.Value = Services.ServiceBase.Settings.PlaybackVolume;

        }

        private void WireEvents()
        {
            player.OnVolumeChange += new EventHandler<StreamVolumeEventArgs>(Player_OnVolumeChange);
        }

        private void Player_OnVolumeChange(object sender, StreamVolumeEventArgs e)
        {
            if (EnableVuMeters)
            {
                // Index 0 of MaxSampleValues feeds the left meter and index 1 the right, so each
                // event needs at least two entries.
                this.vuMeter.LeftValue = e.MaxSampleValues[0];
                this.vuMeter.RightValue = e.MaxSampleValues[1];
            }

            // While this is false the label is not updated, so it keeps its last text.
            if (ShowVolumeLevelsLabel)
                this.dbLevelsLabel.Text = e.LevelAsString;
        }

        public void RegisterSoundPlayer(AudioPlayer player)
        {
            // Removing a newly built delegate still works because delegate equality compares
            // target and method.
            if(this.player != null)
                this.player.OnVolumeChange -= new EventHandler<StreamVolumeEventArgs>(Player_OnVolumeChange);

            this.player = player;
            this.player.OnVolumeChange += new EventHandler<StreamVolumeEventArgs>(Player_OnVolumeChange);
        }
    }
}
