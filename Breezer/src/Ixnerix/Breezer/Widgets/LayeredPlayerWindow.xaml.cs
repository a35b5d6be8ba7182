/*
 * Plays four layered audio tracks in a widget window, kept in step with the workspace's main
 * player. On load the four track controls go into a list, and event wiring is deferred until the
 * tracks have created their players. Start and stop events from the tracks recompute IsPlaying,
 * while play, stop and looping changes made in the workspace player's UI are copied onto every
 * track. The enabled flag gates Stop and PlayOrRestart: closing while Breezer is active disables
 * and hides the window, and showing it again re-enables it. Command handlers open, clear, mute,
 * drag out and export the layer files and toggle settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using Ixnerix.Shared.Shell;
using System.Windows.Input;
using Ixnerix.Shared;
using System.Windows.Threading;
using Ixnerix.Breezer.Services;
using System.Runtime.Remoting;


namespace Ixnerix.Breezer.Widgets
{
	public partial class LayeredPlayerWindow : WidgetWindow
	{
		/***** Properties *****/

		#region Muted
		public static readonly DependencyProperty MutedProperty = DependencyProperty.Register(
			"Muted", typeof(bool), typeof(LayeredPlayerWindow), new UIPropertyMetadata(false));

		/// <summary>
		/// Flipped by MuteLayeredPlayerTracks_Executed, which then mutes or unmutes every track to
		/// match; setting it elsewhere does not touch the tracks.
		/// </summary>
		public bool Muted
		{
			get { return (bool)GetValue(MutedProperty); }
			set { SetValue(MutedProperty, value); }
		}
		#endregion
		#region StandardPlayerVolume
		private float standardPlayerVolume = 1.0f;
		/// <summary>
		/// Plain field-backed property whose setter raises no change notification; it is refreshed
		/// from Settings.MasterVolume on load and on each PlayOrRestart.
		/// </summary>
		public float StandardPlayerVolume
		{
			get
			{
				return standardPlayerVolume;
			}
			set
			{
				standardPlayerVolume = value;
			}
		}
		#endregion
		#region IsPlaying
		public bool IsPlaying
		{
			get
			{
				// Reading the property recomputes it from the tracks, so every read also writes
				// IsPlayingProperty; before the tracks are added the list is empty and the result
				// is false.
				UpdatePlaybackState();

				return (bool)GetValue(IsPlayingProperty);
			}

			set
			{
				SetValue(IsPlayingProperty, value);
			}
		}

		public static readonly DependencyProperty IsPlayingProperty =
			DependencyProperty.Register("IsPlaying", typeof(bool), typeof(LayeredPlayerWindow)
			, new PropertyMetadata(false));
		#endregion

		public LayeredPlayerWindow Host
		{
			get { return this; }
		}

		#region LinkToWorkspace
		public static readonly DependencyProperty LinkToWorkspaceProperty = DependencyProperty.Register(
			"LinkToWorkspace", typeof(bool), typeof(LayeredPlayerWindow), new UIPropertyMetadata(false));

		public bool LinkToWorkspace
		{
			get { return (bool)GetValue(LinkToWorkspaceProperty); }
			set { SetValue(LinkToWorkspaceProperty, value); }
		}
		#endregion

		#region MuteStandardPlayer
		public static readonly DependencyProperty MuteStandardPlayerProperty = DependencyProperty.Register(
			"MuteStandardPlayer", typeof(bool), typeof(LayeredPlayerWindow),
			   new UIPropertyMetadata(false, MuteStandardPlayerPropertyChanged));

		public bool MuteStandardPlayer
		{
			get { return (bool)GetValue(MuteStandardPlayerProperty); }
			set { SetValue(MuteStandardPlayerProperty, value); }
		}

		/// <summary>
		/// Static callback that ignores sender and acts on the shared Workspace.Player, so any
		/// window's change mutes or unmutes that one player.
		/// </summary>
		private static void MuteStandardPlayerPropertyChanged(DependencyObject sender,
																DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				Workspace.Player.Mute();
			}
			else
			{
				Workspace.Player.Unmute();
			}
		}
		#endregion
		#region IsSpectrumAnlyzerVisible

		public static readonly DependencyProperty IsSpectrumAnlyzerVisibleProperty =
			DependencyProperty.Register("IsSpectrumAnlyzerVisible", typeof(bool),
			typeof(LayeredPlayerWindow), new UIPropertyMetadata(true));

		public bool IsSpectrumAnlyzerVisible
		{
			get { return (bool)GetValue(IsSpectrumAnlyzerVisibleProperty); }
			set { SetValue(IsSpectrumAnlyzerVisibleProperty, value); }
		}
		#endregion


		#region Settings
		internal static Ixnerix.Breezer.Properties.Settings Settings
		{
			get { return Ixnerix.Breezer.Properties.Settings.Default; }
		}
		#endregion
		#region Instance
		/// <summary>
		/// Overwritten by each constructor call, so Instance refers to the most recently
		/// constructed window.
		/// </summary>
		private static LayeredPlayerWindow instance = null;
		public static LayeredPlayerWindow Instance { get { return instance; } }
		#endregion

		/***** Fields and Properties *****/
		private bool isDragging;
		/// <summary>
		/// Set on left button down, in window coordinates because GetPosition is given null. A
		/// right-button drag measures from the last left-press point, or from (0,0) if there has
		/// been none.
		/// </summary>
		private Point dragStartPoint;
		/// <summary>
		/// Cleared by Disable when the window is closed into hiding; while false, Stop and
		/// PlayOrRestart do nothing to the tracks.
		/// </summary>
		private bool enabled = true;
		
		private List<LayeredPlayerTrack> tracks;


		/***** Public Methods *****/

		public LayeredPlayerWindow()
		{
			InitializeComponent();

			tracks = new List<LayeredPlayerTrack>();

			instance = this;
			OverrideClosingStrategy = false;
		}

		#region StartDrag
		private void StartDrag(MouseEventArgs e)
		{
			isDragging = true;
			List<string> fileNames = new List<string>();
			// Relies on the four tracks added in myself_Loaded. Tracks with no media or an empty
			// file name are skipped, so the drop can carry fewer than four paths, or none.
			for (int i = 0; i < 4; i++)
			{
				if (tracks[i].Media != null &&
					!String.IsNullOrEmpty(tracks[i].Media.FileName))
				{
					fileNames.Add(tracks[i].Media.FileName);
				}
			}

			DataObject data = null;
			{
				// Put the file into the data object
				data = new DataObject(DataFormats.FileDrop, fileNames.ToArray());
			}

			if (data != null)
			{
				// Allow for copying and shortcut
				DragDropEffects effects = DragDropEffects.Copy;
				// A left-button drag offers only Copy, while a right-button drag offers every
				// effect.
				if (e.RightButton == MouseButtonState.Pressed)
				{
					effects = DragDropEffects.All;
				}

				// Let's go
				DragDrop.DoDragDrop(dragAllTarget, data, effects);
			}
			// DoDragDrop blocks until the drop finishes, so the flag stays set for the whole drag
			// and stops PreviewMouseMove from starting another right-button drag.
			isDragging = false;
		}
		#endregion
		#region UpdatePlaybackState
		private void UpdatePlaybackState()
		{
			// One playing track is enough: if only trackC plays, IsPlaying becomes true.
			bool somePlaying = false;
			foreach (LayeredPlayerTrack track in tracks)
			{
				if (track.Player.IsPlaying)
				{
					somePlaying = true;
					break;
				}
			}
			IsPlaying = somePlaying;
		}
		#endregion

		/// <summary>
		/// Instantaneously stops playback (if enabled)
		/// </summary>
		public void Stop()
		{
			// While disabled, no track is stopped and IsPlaying keeps its value.
			if (enabled)
			{
				foreach (LayeredPlayerTrack track in tracks)
				{
					track.Player.Stop(false);
				}
				IsPlaying = false;
			}
		}

		/// <summary>
		/// Plays, or restarts playback (if enabled)
		/// </summary>
		public void PlayOrRestart()
		{
			// The volume is refreshed before the enabled check, so it happens even while disabled.
			StandardPlayerVolume = Settings.MasterVolume;
			if (enabled)
			{
				foreach (LayeredPlayerTrack track in tracks)
				{
					track.PlayOrRestart();
				}
				IsPlaying = true;
			}
		}

		/// <summary>
		/// Sets looping mode for playback
		/// </summary>
		public void SetLoopingMode()
		{
			// Copies the workspace player's loop flag onto every track player.
			bool loop = Workspace.Player.Loop;

			foreach (LayeredPlayerTrack track in tracks)
				track.Player.Loop = loop;
		}

		public void Enable()
		{
			enabled = true;
		}

		public void Disable()
		{
			enabled = false;
		}

		/***** Event Handlers *****/

		void myself_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can be raised more than once, for example after reparenting; unsubscribing
			// keeps the four tracks from being added twice.
			Loaded -= myself_Loaded;

			tracks.Add(trackA);
			tracks.Add(trackB);
			tracks.Add(trackC);
			tracks.Add(trackD);

			// The tracks create their players in their own Loaded, which WPF raises after this
			// window's, so the events are wired once that has run.
			Dispatcher.BeginInvoke((Action)WireEvents, DispatcherPriority.Loaded);

			OverrideClosingStrategy = false;
			standardPlayerVolume = Settings.MasterVolume;
		}

		private void WireEvents()
		{
			SizeChanged += LayeredPlayerWindow_SizeChanged;
			dragAllTarget.PreviewMouseDown += dragAllTarget_PreviewMouseDown;
			dragAllTarget.PreviewMouseMove += dragAllTarget_PreviewMouseMove;

			foreach (LayeredPlayerTrack track in tracks)
			{
				// Any start or stop on any track recomputes IsPlaying across all four.
				track.Player.PlaybackStopped += (s, args) => UpdatePlaybackState();
				track.Player.PlaybackStarted += (s, args) => UpdatePlaybackState();
			}

			// Breezer's own player leads the layers: its UI play and stop and its looping state.
			Workspace.Player.PlaybackStarted += Player_PlaybackStarted;
			Workspace.Player.PlaybackStopped += Player_PlaybackStopped;
			Workspace.Player.LoopingStateChanged += Player_LoopingStateChanged;

			// Both Checked and Unchecked go to one handler, which reads IsChecked to learn the new
			// state.
			muteWorkspaceButton.Checked += muteWorkspaceButton_Checked;
			muteWorkspaceButton.Unchecked += muteWorkspaceButton_Checked;
			Closing += LayeredPlayerWindow_Closing;
			StateChanged += LayeredPlayerWindow_StateChanged;
			// Closing disables the layers and hides the window; showing it again enables them.
			IsVisibleChanged += (s, args) => { if (IsVisible) Enable(); };
		}

		private void LayeredPlayerWindow_StateChanged(object sender, EventArgs e)
		{
			// With MuteOnMinimize off, minimizing or restoring leaves the track mute state alone.
			if (!Settings.MuteOnMinimize)
			{
				return;
			}

			foreach (LayeredPlayerTrack track in tracks)
			{
				// Minimized mutes each track; Normal or Maximized unmutes it.
				if (WindowState == WindowState.Minimized)
				{
					track.Mute();
				}
				else
				{
					track.Unmute();
				}
			}
		}

		/***** Player Events *****/

		private void muteWorkspaceButton_Checked(object sender, RoutedEventArgs e)
		{
			// IsChecked is bool?, so an indeterminate (null) state counts as not muted.
			MuteStandardPlayer = muteWorkspaceButton.IsChecked == true;
		}

		#region LayeredPlayerWindow_Closing
		private void LayeredPlayerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // While Breezer is active the close is cancelled: playback stops, the window is
            // disabled and hidden, and the IsVisibleChanged handler re-enables it when shown.
            // Otherwise the window closes normally.
            if (LayerIPC.IsBreezerActive())
			{
				// Cancel the event 
				e.Cancel = true;
				Stop();
				Disable();
				Hide();
			}
			else
			{
				e.Cancel = false;
			}
		}
		#endregion

        private void LayeredPlayerWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// WPF switches SizeToContent to Manual after a user resize; setting Height again lets
			// the content keep deciding the height while the width stays manual.
			SizeToContent = SizeToContent.Height;
		}

        private void Player_LoopingStateChanged(object sender, PlayerEventArgs e)
        {
            SetLoopingMode();
        }

        private void Player_PlaybackStopped(object sender, PlayerEventArgs e)
        {
            // Only stops started from the workspace player's UI reach the layers; other stops
            // leave them playing.
            if (e.FromUI) Stop();
        }

        private void Player_PlaybackStarted(object sender, PlayerEventArgs e)
        {
            if (e.FromUI) PlayOrRestart();
        }

		private void dragAllTarget_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// A left button can start a drag at any time, while a right button can start one only
			// when no drag is already running.
			if (e.LeftButton == MouseButtonState.Pressed || (e.RightButton == MouseButtonState.Pressed && !isDragging))
			{
				// Get the current position of the mouse
				Point mousePos = e.GetPosition(null);

				// Determine the drag distance the user has moved the mouse
				Vector diff = mousePos - dragStartPoint;

				// If the mouse moved far enough to start a drag operation, start one
				if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
					Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					StartDrag(e);
				}
			}
		}

		private void dragAllTarget_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// Remember the current position of the mouse
				dragStartPoint = e.GetPosition(null);
			}
		}
#region Player command implementations
		#region MuteOnMinimize_Executed

		/// <summary>
		/// Settings toggles here change the in-memory Default instance; nothing in this handler
		/// saves them.
		/// </summary>
		private void MuteOnMinimize_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Settings.MuteOnMinimize = !Settings.MuteOnMinimize;
		}
		#endregion

		private void ToggleSpectrumAnalyzerLinearity_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			foreach (LayeredPlayerTrack track in tracks)
			{
				// Runs the command with each track as its target, so each track switches its own
				// analyzer.
				CommandLibrary.ToggleSpectrumAnalyzerLinearity.Execute(null, track);
			}
		}

		private void ToggleSpectrumAnalyzerVisibility_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Settings.IsSpectrumAnalyzerVisible = !Settings.IsSpectrumAnalyzerVisible;
		}

		private void ToggleNoteDisplayVisibility_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Settings.IsNoteDisplayVisible = !Settings.IsNoteDisplayVisible;
		}

		private void PlayLayerOnly_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The IsPlaying getter recomputes first. Unlike Stop and PlayOrRestart, this ignores
			// enabled and does not set IsPlaying; the tracks' start and stop events refresh it.
			if (IsPlaying)
			{
				foreach (LayeredPlayerTrack track in tracks)
				{
					track.Stop();
				}
			}
			else
			{
				foreach (LayeredPlayerTrack track in tracks)
				{
					track.PlayOrRestart();
				}
			}
		}

#endregion

		private void MuteLayeredPlayerTracks_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Muted is toggled first, and the new value is then applied to every track.
			Muted = !Muted;
			foreach (LayeredPlayerTrack track in tracks)
			{
				if (Muted)
				{
					track.Mute();
				}
				else
				{
					track.Unmute();
				}
			}
		}

        private void StartBreezerCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting Breezer is offered only while it is not already active.
            e.CanExecute = !LayerIPC.IsBreezerActive();
        }

        private void StartBreezerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LayerIPC.StartBreezer();
        }

		#region Open
		private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Multiselect = true;
			dialog.Title = "Open...";
			dialog.Filter = "All readable files|*.wav;*.rex;*.rcy;*.mp3;*.wma;*.aiff";
            // Cancelling returns false and ends the handler before anything is cleared.
            if (dialog.ShowDialog() == false) return;

			// The question is asked once if any track holds media; break stops after the first
			// loaded track, and answering No leaves every track as it was.
			foreach (LayeredPlayerTrack track in tracks)
			{
				if (track.Media != null)
				{
					if (MessageBox.Show("Current layer will be cleared. Continue?", "Confirmation"
						, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
					{
						return;
					}
					break;
				}
			}

            
			{
				// Files go to tracks in selection order. With two files chosen, trackA and trackB
				// load them and C and D are only cleared; files beyond the fourth are ignored.
				int c = 0;
				foreach (LayeredPlayerTrack track in tracks)
				{
					track.Clear();
					if (dialog.FileNames.Length > c)
					{
						track.Load(dialog.FileNames[c]);
					}
					c++;
				}
			}
		}
		#endregion
		#region ClearLayeredPlayerTracks_Executed
		private void ClearLayeredPlayerTracks_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			foreach (LayeredPlayerTrack track in tracks)
			{
				track.Clear();
			}
		}
		#endregion

		#region ExportCommand_CanExecute
		private void ExportCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Returns false while tracks is null; otherwise Export is enabled when at least one
			// track has media.
			if (tracks == null)
			{
				e.CanExecute = false;
				return;
			}

			int count = 0;
			foreach (LayeredPlayerTrack track in tracks)
			{
				if (track.Media != null)
				{
					count++;
				}
			}
			e.CanExecute = count > 0;
		}
		#endregion

		#region Export_Executed
		private void Export_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "All supported files|*.*";
			dialog.OverwritePrompt = true;
			dialog.Title = "Layer files to";
			if (dialog.ShowDialog() == true)
			{
				// Counts the loaded tracks so that sourceFiles is sized exactly, with no empty
				// slots.
				int c = 0;
				foreach (LayeredPlayerTrack track in tracks)
				{
					if (track.Media != null)
					{
						c++;
					}
				}

				string[] sourceFiles = new string[c];
				// Only the folder of the chosen name is used; each file is copied under its own
				// name, so picking Out\mix.wav copies the layers into Out.
				string[] destFiles = { Path.GetDirectoryName(dialog.FileName) };

				int index = 0;
				for (int i = 0; i < tracks.Count; i++)
				{
					if (tracks[i].Media == null)
					{
						continue;
					}
					// index advances only for loaded tracks, so sources stay packed in track
					// order.
					sourceFiles[index++] = tracks[i].Media.FullName;
				}

				ShellFileOperation fileOp = new ShellFileOperation();
				fileOp.SourceFiles = sourceFiles;
				fileOp.DestFiles = destFiles;

				// The copy runs through ShellFileOperation with one destination folder for all
				// sources.
				fileOp.Operation = ShellFileOperation.FileOperations.FO_COPY;
				fileOp.OperationFlags = ShellFileOperation.ShellFileOperationFlags.FOF_FILESONLY;
				fileOp.ProgressTitle = "Copying layer...";
				fileOp.DoOperation();
			}
		}
		#endregion
	}
}
