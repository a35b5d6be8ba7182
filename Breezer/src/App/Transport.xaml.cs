namespace App
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using Ixnerix.Breezer;
	using Ixnerix.Breezer.Services;
	using Ixnerix.Breezer.AudioKernel;

	/// <summary>
	/// Interaction logic for Transport.xaml
	/// </summary>
	public sealed partial class PlayerControl : MediaPanel
	{
		private double mediaLength;
		private EventHandler playbackStarted;
		private EventHandler playbackStopped;
		private EventHandler playbackPaused;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlayerControl"/> class.
		/// </summary>
		public PlayerControl()
		{
			this.InitializeComponent();
			Loaded += OnLoaded;
		}

		/// <summary>
		/// Identifies the <c>Position</c> dependency property.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position",
			typeof(double),
			typeof(PlayerControl),
			new UIPropertyMetadata(0.0d, OnPositionChanged)
		);

		/// <summary>
		/// Identifies the <c>MediaLength</c> dependency property.
		/// </summary>
		public static readonly DependencyProperty MediaLengthProperty =
			DependencyProperty.Register("MediaLength",
			typeof(double),
			typeof(PlayerControl),
			new UIPropertyMetadata(0.0d)
		);

		/// <summary>
		/// Identifies the <c>Loop</c> dependency property.
		/// </summary>
		public static readonly DependencyProperty LoopProperty =
			DependencyProperty.Register("Loop",
			typeof(bool),
			typeof(PlayerControl),
			new UIPropertyMetadata(true)
		);

		/// <summary>
		/// Identifies the <c>Volume</c> dependency property.
		/// </summary>
		public static readonly DependencyProperty VolumeProperty =
			DependencyProperty.Register("Volume",
			typeof(float),
			typeof(PlayerControl),
			new UIPropertyMetadata(0.0f, OnVolumeChanged)
		);

		/// <summary>
		/// Position of current media file
		/// </summary>
		public double Position
		{
			get { return (double)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		/// <summary>
		/// Gets the current position in media samples.
		/// </summary>
		public int GetSamplePosition()
		{
			// Position is multiplied by SamplesPerMillisecond, so it is read as milliseconds. The
			// cast truncates toward zero: 1500 ms at 44.1 samples per ms gives 66150.
			return (int)(Position * Media.SamplesPerMillisecond);
		}

		/// <summary>
		/// Called when [position changed].
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PlayerControl control = d as PlayerControl;
			// Before any media is assigned there is nothing to show, so the position text is left
			// as it is. The shown text comes from the player, not from the new property value.
			if (control.Media == null)
				return;
			control.Root.PositionText.Text = Context.Player.CurrentPositionAsString;
		}

		/// <summary>
		/// MediaLength
		/// </summary>
		public double MediaLength
		{
			get { return (double)GetValue(MediaLengthProperty); }
			// The private field mirrors the dependency property. It is kept in step only when this
			// setter is used, not by a direct SetValue.
			set { SetValue(MediaLengthProperty, value); mediaLength = value; }
		}

		/// <summary>
		/// Whether the current media file will continue to repeat
		/// </summary>
		public bool Loop
		{
			get { return (bool)GetValue(LoopProperty); }
			set { SetValue(LoopProperty, value); }
		}

		/// <summary>
		/// Volume of current media file
		/// </summary>
		public float Volume
		{
			get { return (float)GetValue(VolumeProperty); }
			set { SetValue(VolumeProperty, value); }
		}

		/// <summary>
		/// Called when [volume changed].
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Ixnerix.Breezer.Properties.Settings settings = Context.Settings;
			AudioPlayer player = Context.Player;

			float volume = ((PlayerControl)d).Volume;
			player.Volume = volume;
			// The volume is persisted to settings as well as applied to the player, so it carries
			// into the next session.
			settings.PlaybackVolume = volume;
		}

		/// <summary>
		/// Gets the application audio player.
		/// </summary>
		/// <value>
		/// The application audio player.
		/// </value>
		private AudioPlayer ApplicationBar
		{
			get { return Context.Player; }

		}

		#region Events
		/// <summary>
		/// AddPlayed adds the provided event-handler, <paramref name="del"/>, to the handlers raised when audio preview starts.
		/// </summary>
		/// <param name="del">The delegate to register.</param>
		public void AddPlayed(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackStarted;
			do
			{
				comparand = handler;
				EventHandler del2 = (EventHandler)Delegate.Combine(comparand, del);
				// Lock-free subscribe. Delegates are immutable, so a combined copy is built and
				// swapped in only if the field still holds the snapshot it was built from.
				// Otherwise the loop retries with the newer value, and a concurrent add or remove
				// is never lost.
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackStarted, del2, comparand);
			} while ((object)handler != (object)comparand);
		}

		/// <summary>
		/// RemovePlayed removes the provided event-handler, <paramref name="del"/>, from the handlers raised when audio preview starts.
		/// </summary>
		/// <param name="del">The delegate to unregister.</param>
		public void RemovePlayed(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackStarted;
			do
			{
				comparand = handler;
				// Delegate.Remove returns null once the last handler is gone, which leaves the
				// field null. Removing a handler that was never added leaves the list unchanged.
				EventHandler del2 = (EventHandler)Delegate.Remove(comparand, del);
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackStarted, del2, comparand);
			} while ((object)handler != (object)comparand);
		}

		/// <summary>
		/// AddStopped adds the provided event-handler, <paramref name="del"/>, to the handlers raised when audio preview stops.
		/// </summary>
		/// <param name="del">The delegate to register.</param>
		public void AddStopped(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackStopped;
			do
			{
				comparand = handler;
				EventHandler del2 = (EventHandler)Delegate.Combine(comparand, del);
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackStopped, del2, comparand);
			} while ((object)handler != (object)comparand);
		}

		/// <summary>
		/// RemoveStopped removes the provided event-handler, <paramref name="del"/>, from the handlers raised when audio preview stops.
		/// </summary>
		/// <param name="del">The delegate to unregister.</param>
		public void RemoveStopped(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackStopped;
			do
			{
				comparand = handler;
				EventHandler del2 = (EventHandler)Delegate.Remove(comparand, del);
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackStopped, del2, comparand);
			} while ((object)handler != (object)comparand);
		}

		/// <summary>
		/// AddPaused adds the provided event-handler, <paramref name="del"/>, to the handlers raised when audio is paused.
		/// </summary>
		/// <param name="del">The delegate to register.</param>
		public void AddPaused(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackPaused;
			do
			{
				comparand = handler;
				EventHandler del2 = (EventHandler)Delegate.Combine(comparand, del);
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackPaused, del2, comparand);
			} while ((object)handler != (object)comparand);
		}

		/// <summary>
		/// RemovePaused removes the provided event-handler, <paramref name="del"/>, from the handlers raised when audio is paused.
		/// </summary>
		/// <param name="del">The delegate to unregister.</param>
		public void RemovePaused(EventHandler del)
		{
			EventHandler handler;
			EventHandler comparand;

			handler = playbackPaused;
			do
			{
				comparand = handler;
				EventHandler del2 = (EventHandler)Delegate.Remove(comparand, del);
				handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playbackPaused, del2, comparand);
			} while ((object)handler != (object)comparand);
		}
		#endregion

		#region Wire to Application
		/// <summary>
		/// Called when [loaded].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// In the designer there is no application context, so wiring is skipped. The handler
			// also stays subscribed there.
			if (Ixnerix.Shared.DesignerDetector.IsDesignMode == true)
				return;
			// Unsubscribe before wiring. Loaded can fire again when the control is re-parented,
			// and each extra run would double every player subscription.
			Loaded -= OnLoaded;
			SetupApplicationConnections();

			// The volume control needs the shared player for its level display and its changes.
			VolumeControl.RegisterSoundPlayer(Context.Player);
		}

		/// <summary>
		/// SetupApplicationConnections
		/// </summary>
		private void SetupApplicationConnections()
		{
			Context.Player.PropertyChanged += OnPlayerPropertyChanged;
			Context.Player.PlaybackStarted += OnPlayerPlaybackStarted;
			Context.Player.PlaybackStopped += OnPlayerPlaybackStopped;
			SizeChanged += OnSizeChanged;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Shows the play graphic when playback stops.
		/// </summary>
		private void OnPlayerPlaybackStopped(object sender, PlayerEventArgs e)
		{
			PlayPauseButton.Content = FindResource("Graphic_Play");
		}

		/// <summary>
		/// Shows the pause graphic when playback starts.
		/// </summary>
		private void OnPlayerPlaybackStarted(object sender, PlayerEventArgs e)
		{
			PlayPauseButton.Content = FindResource("Graphic_Pause");
		}

		/// <summary>
		/// Called when [size changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Thresholds in device-independent pixels. Below 130 the volume control is collapsed,
			// and below 90 the duration and tempo line goes too. Collapsed parts take no layout
			// space.
			VolumeControl.Visibility = this.ActualHeight >= 130 ? Visibility.Visible : Visibility.Collapsed;
			TimeInfoText.Visibility = this.ActualHeight >= 90 ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Called when [player property changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void OnPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only position changes are mirrored. Other player notifications are ignored here.
			if (e.PropertyName == "Position")
			{
				// Setting Position raises OnPositionChanged, which refreshes the position text.
				Position = Context.Player.Position;
			}
		}
		#endregion

		#region Command Handlers
		/// <summary>
		/// Called when [execute toggle volume levels label].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteToggleVolumeLevelsLabel(object sender, ExecutedRoutedEventArgs e)
		{
			this.VolumeControl.ShowVolumeLevelsLabel = !this.VolumeControl.ShowVolumeLevelsLabel;
		}

		/// <summary>
		/// Called when [execute toggle v u meters].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteToggleVUMeters(object sender, ExecutedRoutedEventArgs e)
		{
			this.VolumeControl.EnableVuMeters = !this.VolumeControl.EnableVuMeters;
		}

		/// <summary>
		/// Called when [can execute transport play pause].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void OnCanExecuteTransportPlayPause(object sender, CanExecuteRoutedEventArgs e)
		{
			// Play/pause, stop and pause all share this check. They are disabled until media is
			// assigned, and WPF greys out the bound button.
			e.CanExecute = Media != null;
		}

		/// <summary>
		/// Called when [execute transport play pause].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportPlayPause(object sender, ExecutedRoutedEventArgs e)
		{
			// Every transport command reports user interaction before acting.
			ServiceLocator.GetContext().SignalUserInteraction();

			// The toggle stops rather than pauses, so the next press starts again through
			// OnExecutePlay.
			if (Context.Player.IsPlaying == true)
			{
				OnExecuteStop();
			}
			else
			{
				OnExecutePlay();
			}
		}

		/// <summary>
		/// Called when [execute transport stop].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportStop(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceLocator.GetContext().SignalUserInteraction();
			OnExecuteStop();
		}

		/// <summary>
		/// Called when [execute preview on file selection].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecutePreviewOnFileSelection(object sender, ExecutedRoutedEventArgs e)
		{
			Context.Settings.PreviewOnFileSelection = !Context.Settings.PreviewOnFileSelection;
			if (Context.Settings.PreviewOnFileSelection == true)
			{
				Workspace.ShowStatusMessageUnsafe("Preview on file selection enabled.");
			}
			else
			{
				Workspace.ShowStatusMessageUnsafe("Preview on file selection disabled.");
			}
		}

		/// <summary>
		/// Called when [execute transport pause].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportPause(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceLocator.GetContext().SignalUserInteraction();
			OnExecutePause();
		}

		/// <summary>
		/// Called when [execute transport next in queue].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportNextInQueue(object sender, ExecutedRoutedEventArgs e)
		{

			ServiceLocator.GetContext().SignalUserInteraction();
			OnExecuteNextInQueue();
		}

		/// <summary>
		/// Called when [execute transport loop toggle].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportLoopToggle(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceLocator.GetContext().SignalUserInteraction();
			OnExecuteToggleLoopMode();
		}

		/// <summary>
		/// Called when [execute transport previous in queue].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void OnExecuteTransportPreviousInQueue(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceLocator.GetContext().SignalUserInteraction();
			OnExecutePreviousInQueue();
		}

		#endregion

		#region Media Refresh
		/// <summary>
		/// Refreshes the media length, tempo and duration display.
		/// </summary>
		protected override void RefreshMedia()
		{
			if (Media == null)
				return;

			// The length comes from the player's duration, not from the media object, so it
			// reflects what the player has loaded.
			MediaLength = Ixnerix.Breezer.Services.Context.Player.Duration;
			// A tempo of zero or less means unknown, and the label is cleared rather than showing
			// "0 BPM".
			TempoRun.Text = Media.Tempo > 0 ? String.Format("{0} BPM", Media.Tempo) : String.Empty;
			// Duration is treated as milliseconds; for example, 65000 becomes a one minute five
			// second span before formatting.
			DurationRun.Text = SharedMethods.FormatTimeSpan((TimeSpan.FromMilliseconds(Context.Player.Duration)));
		}
		#endregion

		#region Control Notification
		/// <summary>
		/// Called when [execute play].
		/// </summary>
		private void OnExecutePlay()
		{
			if (Media == null)
				return;

			// With RestartOnPlayButtonClick set, a press during playback stops first. The
			// following Play then starts over instead of continuing.
			if (Context.Settings.RestartOnPlayButtonClick == true && ApplicationBar.IsPlaying == true)
			{
				ApplicationBar.Stop(fromUI: true);
			}

			// Playback is started before subscribers are notified, so handlers observe a playing
			// player.
			ApplicationBar.Play(fromUI: true);

			// Notification
			EventHandler handler = playbackStarted;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when [execute stop].
		/// </summary>
		private void OnExecuteStop()
		{
			// Stop is a no-op when nothing is playing. In that case no stopped notification is
			// raised.
			if (ApplicationBar.IsPlaying == false)
				return;

			ApplicationBar.Stop(fromUI: true);

			EventHandler handler = playbackStopped;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when [execute toggle loop mode].
		/// </summary>
		private void OnExecuteToggleLoopMode()
		{
			// Loop mode is toggled on the player itself. The Loop dependency property on this
			// control is not changed.
			ApplicationBar.Loop = !ApplicationBar.Loop;
		}

		/// <summary>
		/// Called when [execute pause].
		/// </summary>
		private void OnExecutePause()
		{
			// Subscribers are notified after the pause call regardless of whether anything was
			// playing.
			ApplicationBar.Pause(false);

			EventHandler handler = playbackPaused;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when [execute next in queue].
		/// </summary>
		private void OnExecuteNextInQueue()
		{
			// An empty view has no neighbour to move to.
			if (GetContext().CurrentFileView.Count < 1)
				return;

			int index = GetContext().CurrentFileView.IndexOf(Media);
			if (index + 1 >= GetContext().CurrentFileView.Count)
				return;

			// Only MediaFile entries become current. A non-media neighbour leaves the selection
			// unchanged.
			if (GetContext().CurrentFileView[index + 1] is MediaFile)
			{
				GetContext().CurrentFile = GetContext().CurrentFileView[index + 1] as MediaFile;
			}
		}

		/// <summary>
		/// Called when [execute previous in queue].
		/// </summary>
		private void OnExecutePreviousInQueue()
		{
			if (GetContext().CurrentFileView.Count < 1)
				return;

			int index = GetContext().CurrentFileView.IndexOf(Media);
			if (index - 1 < 0)
				return;

			if (GetContext().CurrentFileView[index - 1] is MediaFile)
			{
				GetContext().CurrentFile = GetContext().CurrentFileView[index - 1] as MediaFile;
			}
		}
		#endregion
	}
}
