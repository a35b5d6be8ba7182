using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixnerix.Shared;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.AudioKernel;
namespace App
{
    public sealed partial class NowPlayingControl : UserControl {
        public NowPlayingControl() {
            InitializeComponent();
        }
        /// <summary>
        /// The property is registered as a dependency property with a null default, so Media can be
        /// bound and is empty until a file is current.
        /// </summary>
        public static readonly DependencyProperty MediaProperty = DependencyProperty.Register(StringTable.dz(-1674181859), typeof(MediaFile), typeof(NowPlayingControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value representing the Media property.
        /// </summary>
        public MediaFile Media {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void _loaded(object sender, RoutedEventArgs e) {
            if (DesignerDetector.IsDesignMode)
                return;

            _attachEvents();
        }

        /// <summary>
        /// The handlers are added on every Loaded event, so loading the control again adds another
        /// subscription.
        /// </summary>
        private void _attachEvents() {
            ServiceLocator.GetContext().CurrentFileChanged += new EventHandler(_currentFileChanged);
            ServiceLocator.GetContext().BatchPlayerStarted += new EventHandler(_batchPlayerStarted);
            ServiceLocator.GetContext().BatchPlayerStopped += new EventHandler(_batchPlayerStopped);
            Context.Player.OnVolumeChange += new EventHandler<StreamVolumeEventArgs>(_playerVolumeChange);
        }

        /// <summary>
        /// Handles the OnVolumeChange event of the Player control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Ixnerix.Breezer.AudioKernel.StreamVolumeEventArgs"/> instance containing the event data.</param>
        void _playerVolumeChange(object sender, StreamVolumeEventArgs e) {
            // The position text is refreshed only while the control is shown, which is only
            // between batch start and stop.
            if (Visibility == Visibility.Visible)
                positionText.Text = Context.Player.CurrentPositionAsString;
        }

        /// <summary>
        /// The control's visibility follows the batch player: collapsed on stop, shown on start.
        /// </summary>
        void _batchPlayerStopped(object sender, EventArgs e) {
            Visibility = Visibility.Collapsed;
        }

        void _batchPlayerStarted(object sender, EventArgs e) {
            Visibility = Visibility.Visible;
        }

        void _currentFileChanged(object sender, EventArgs e) {
            Media = ServiceLocator.GetContext().CurrentFile;
        }

        /// <summary>
        /// These handlers are reached through the MediaCommands bindings declared in the XAML.
        /// </summary>
        void _stopExecuted(object sender, ExecutedRoutedEventArgs e) {
            _stopBatchPlayer();
        }

        void _previousExecuted(object sender, ExecutedRoutedEventArgs e) {
            ServiceLocator.GetContext().MovePrevious();
        }

        void _nextExecuted(object sender, ExecutedRoutedEventArgs e) {
            ServiceLocator.GetContext().MoveNext();
        }

        private void _stopBatchPlayer() {
            ServiceLocator.GetContext().StopBatchPlayer();
        }
    }
}
