using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using DesignerDetector = Ixnerix.Shared.DesignerDetector;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for VolumeButton.xaml
    /// </summary>
    public partial class VolumeButton
    {
        #region DependencyProperties
        /// <summary>
        /// Volume Property
        /// </summary>
        /// <returns>Value</returns>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(VolumeButton), new PropertyMetadata(0.5));
        #endregion

        #region Fields
        private AudioPlayer player;
        #endregion

        #region Properties
        public AudioPlayer Player
        {
            get { return player; }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>The volume.</value>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion

        #region Construction/Destruction ...
        public VolumeButton()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handling
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked so a repeated Loaded doesn't add a second click handler.
            Loaded -= UserControl_Loaded;
            WireEvents();
        }

        private void WireEvents()
        {
            muteButton.Click += muteButton_Click;
        }

        /// <summary>
        /// Handles the Click event of the muteButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void muteButton_Click(object sender, RoutedEventArgs e)
        {
            // Needs a registered player. The icon is not set here; it is refreshed only on
            // registration or from player_PropertyChanged.
            player.ToggleMute(true);
        }
        #endregion

        /// <summary>
        /// Registers the sound player to the control.
        /// </summary>
        /// <param name="player">The player.</param>
        public void RegisterSoundPlayer(AudioPlayer player)
        {
            // Detach from the previous player so its property changes no longer refresh this
            // button.
            if (this.player != null)
            {
                this.player.PropertyChanged -= player_PropertyChanged;
            }
            this.player = player;
            this.player.PropertyChanged += player_PropertyChanged;
            // Sync immediately so the icon reflects the player's state before any change event
            // arrives.
            SyncUI();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the player control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void player_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsMuted and Volume affect the icon; other property names are ignored.
            if (e.PropertyName == "IsMuted")
            {
                SyncUI();
            } else if (e.PropertyName == "Volume")
            {
                SyncUI();
            }
        }

        private void SyncUI()
        {
            muteButton.IsChecked = player.IsMuted;
            // Mute takes priority over level. When unmuted, 0.3 gives speakerLow, 0.5 and 0.79
            // give speakerMid, and 0.8 or above gives speakerHigh. A missing resource leaves the
            // button empty, since TryFindResource returns null.
            if (player.IsMuted)
            {
                muteButton.Content = TryFindResource("speakerOff");
            } else if (player.Volume < .5)
            {
                muteButton.Content = TryFindResource("speakerLow");
            } else if (player.Volume < .8)
            {
                muteButton.Content = TryFindResource("speakerMid");
            } else
            {
                muteButton.Content = TryFindResource("speakerHigh");
            }
        }
    }
}
