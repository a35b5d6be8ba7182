/*
 * Seek bar that keeps a Slider and Workspace.Player's position in step in both directions. User
 * clicks and drags push the slider value into the player. Player Position changes come back
 * through UpdateSliderPosition, which raises pSet so that Slider_ValueChanged does not echo them
 * back to the player. Media changes, size changes and the cue-tick toggle all call SyncUI, which
 * rebuilds the cue-point ticks and hides cue widgets at narrow widths. Events and commands are
 * wired once, on the first non-designer Loaded, and the commands are bound on the application's
 * main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;

namespace Ixnerix.Breezer.Controls {
  /// <summary>
  /// Interaction logic for Scrubber.xaml
  /// </summary>
  public partial class Scrubber : UserControl, IContextedControl {
    #region Dependency Properties
    public static readonly DependencyProperty LoopStartProperty = DependencyProperty.Register(
    "LoopStart", typeof(double), typeof(Scrubber), new UIPropertyMetadata(0.0)
  );

    public double LoopStart {
      get { return (double)GetValue(LoopStartProperty); }
      set { SetValue(LoopStartProperty, value); }
    }

    public static readonly DependencyProperty LoopEndProperty = DependencyProperty.Register(
      "LoopEnd", typeof(double), typeof(Scrubber), new UIPropertyMetadata(0.0)
    );

    public double LoopEnd {
      get { return (double)GetValue(LoopEndProperty); }
      set { SetValue(LoopEndProperty, value); }
    }

    public static readonly DependencyProperty EnableLoopGrippersProperty = DependencyProperty.Register(
      "EnableLoopGrippers", typeof(bool), typeof(Scrubber), new UIPropertyMetadata(true)
    );
    public bool EnableLoopGrippers {
      get { return (bool)GetValue(EnableLoopGrippersProperty); }
      set { SetValue(EnableLoopGrippersProperty, value); }
    }

    #endregion

    #region Properties
    public Context Context {
      get { return Engine.Context; }
    }

    /// <summary>
    /// Kept in the static ServiceBase.Settings rather than per control, so every Scrubber instance
    /// reads and writes the same value.
    /// </summary>
    public bool SnapScrubberToCuePoints {
      get { return ServiceBase.Settings.SnapScrubberToCuePoints; }
      set { ServiceBase.Settings.SnapScrubberToCuePoints = value; }
    }

    /// <summary>
    /// The getter reads the player directly. The setter moves both the player and the slider, with
    /// the slider updated under the pSet guard.
    /// </summary>
    public double Position {
      get { return Workspace.Player.Position; }
      set { SetPlayerPosition(value); UpdateSliderPosition(value); }
    }

    public static readonly DependencyProperty MediaProperty = DependencyProperty.Register("Media", 
      typeof(MediaFile), 
      typeof(Scrubber), 
      new UIPropertyMetadata(null, MediaChangedCallback)
    );

    public MediaFile Media {
      get { return (MediaFile)GetValue(MediaProperty); }
      set { SetValue(MediaProperty, value); }
    }
    /// <summary>
    /// Runs on every Media change, including a change to null, so the slider's enabled state and
    /// ticks always follow the current file.
    /// </summary>
    private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
      Scrubber scrubber = obj as Scrubber;
      scrubber.SyncUI();
    }

    public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(double), typeof(Scrubber), new UIPropertyMetadata(0.0));
    public double SelectionStart {
      get { return (double)GetValue(SelectionStartProperty); }
      set { SetValue(SelectionStartProperty, value); }
    }

    public static readonly DependencyProperty SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(double), typeof(Scrubber), new UIPropertyMetadata(0.0));
    public double SelectionEnd {
      get { return (double)GetValue(SelectionEndProperty); }
      set { SetValue(SelectionEndProperty, value); }
    }
    #endregion // Properties
    #region Fields
    /// <summary>
    /// pSet is true only while code itself writes slider.Value. dragStarted is true from thumb drag
    /// start to drag completion. Slider_ValueChanged needs both flags to tell user drags from
    /// programmatic moves.
    /// </summary>
    bool pSet, dragStarted;
    #endregion // Fields

    #region Constructors
    public Scrubber() {
      InitializeComponent();
    }
    #endregion // Constructors
    #region Event Handlers
    /// <summary>
    /// The order matters. Handlers and command bindings are attached before SyncUI, and detaching
    /// Loaded first keeps a second load from adding duplicate CommandBindings to the main window.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
      
      if (DesignerDetector.IsDesignMode)
        return;
      
      Loaded -= UserControl_Loaded;
      
      WireEvents();
      RegisterCommands();
      
      bugFix.Focus();
      
      SyncUI();
    }
    private void WireEvents() {
      SizeChanged += Scrubber_SizeChanged;
      slider.MouseDown += slider_MouseDown;

      Workspace.Player.PlaybackStopped += Player_PlaybackStopped;
      Workspace.Player.PropertyChanged += Player_PropertyChanged;
    }

    /// <summary>
    /// Seeks the player to whatever value the slider holds when the mouse goes down.
    /// </summary>
    private void slider_MouseDown(object sender, MouseButtonEventArgs e) {
      SetPlayerPosition(slider.Value);
    }
    /// <summary>
    /// Only Position changes are mirrored. All other player properties are ignored here.
    /// </summary>
    void Player_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      if (e.PropertyName == "Position")
        UpdateSliderPosition(Workspace.Player.Position);
    }
    #region Commands
    /// <summary>
    /// All four cue commands share one CanExecute, so snapping, tick toggling and cue navigation
    /// are all disabled without media or without cue points. Binding on MainWindow lets the
    /// commands route from any focused element in that window.
    /// </summary>
    private void RegisterCommands() {
      Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.SnapScrubberToCuePoints, SnapScrubberToCuePointsCommand_Executed, GoToCuePointCommand_CanExecute));
      Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.GoToPreviousCuePoint, GoToPreviousCuePointCommand_Executed, GoToCuePointCommand_CanExecute));
      Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.GoToNextCuePoint, GoToNextCuePointCommand_Executed, GoToCuePointCommand_CanExecute));
      Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ToggleCueTicks, ToggleCueTicksCommand_Executed, GoToCuePointCommand_CanExecute));
      Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ClearRepeatRange, ClearRepeatRange_Executed, ClearRepeatRange_CanExecute));
    }

    private void ToggleCueTicksCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
      ServiceBase.Settings.ShowScrubberCueTicks = !ServiceBase.Settings.ShowScrubberCueTicks;

      SyncUI();
    }
    private void ClearRepeatRange_Executed(object sender, ExecutedRoutedEventArgs e) {
      Workspace.Player.ClearRepeatRange();
    }
    /// <summary>
    /// CanExecute starts false, so the command is enabled only while the player has a repeat range.
    /// </summary>
    private void ClearRepeatRange_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      if (Workspace.Player.HasRepeatRange)
        e.CanExecute = true;
    }
    private void GoToCuePointCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      if (Media == null) {
        e.CanExecute = false;
        return;
      }

      e.CanExecute = Media.HasCuePoints;
    }
    /// <summary>
    /// Walks cues in ascending order and jumps to the first one strictly after the current
    /// position. For cues at 1000, 5000 and 9000 ms with Position 5000, it seeks to 9000. With no
    /// later cue, nothing happens. While playing, only the player is moved. When paused, the slider
    /// is also moved directly.
    /// </summary>
    private void GoToNextCuePointCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
      var cues = Media.Cues.Points.OrderBy(cue => cue.Position);

      int index = 0;
      int cuePosition;
      foreach (var cue in cues) {
        cuePosition = Media.Cues.GetCuePositionInMilliseconds(cue);

        if (cuePosition > Position ) {
          SetPlayerPosition(cuePosition);
          
          if(Workspace.Player.IsPlaying) break;

          UpdateSliderPosition(cuePosition);
          break;
        }

        index++;
      }
    }
    /// <summary>
    /// Walks cues in descending order and subtracts a tolerance from Position, so a press just
    /// after a cue skips to the earlier one. With a tolerance of 2000, Position 9500 and cues at
    /// 1000, 5000 and 9000, the threshold is 7500, 9000 fails and the player seeks to 5000.
    /// </summary>
    private void GoToPreviousCuePointCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
      var cues = Media.Cues.Points.OrderByDescending(cue => cue.Position);

      int index = 0;
      int cuePosition;
      foreach (var cue in cues) {
        cuePosition = Media.Cues.GetCuePositionInMilliseconds(cue);

        if (cuePosition < (Position - ServiceBase.Settings.ScrubberMoveToPrevinousCueTolerance)) {
          SetPlayerPosition(cuePosition);
          if(Workspace.Player.IsPlaying) break;

          UpdateSliderPosition(cuePosition);
          break;
        }

        index++;
      }
    }
    private void SnapScrubberToCuePointsCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
      SnapScrubberToCuePoints = !SnapScrubberToCuePoints;
      // Mirrors the setting onto the slider so the thumb snaps to the cue ticks built in SyncUI.
      slider.IsSnapToTickEnabled = SnapScrubberToCuePoints;
    } 
    #endregion

    void Player_PlaybackStopped(object sender, EventArgs e) {
    }
    /// <summary>
    /// Sets pSet around the write so that the ValueChanged this raises is not treated as user
    /// input.
    /// </summary>
    void UpdateSliderPosition(double position) {
      pSet = true;
      slider.Value = position;
      pSet = false;
    }
    void SetPlayerPosition(double position) {
      Workspace.Player.Position = position;
    }

    void Scrubber_SizeChanged(object sender, SizeChangedEventArgs e) {
      SyncUI();
    }

    /// <summary>
    /// Performs a final seek to the released value before clearing dragStarted, so the last drag
    /// position always reaches the player.
    /// </summary>
    private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {
      SetPlayerPosition(((Slider)sender).Value);
      dragStarted = false;
    }
    private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e) {
      dragStarted = true;
    }
    /// <summary>
    /// Forwards only changes made during a user drag. Programmatic moves, clicks outside a drag and
    /// changes with no media loaded are ignored.
    /// </summary>
    private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      if (Media == null) return;
      if (dragStarted && !pSet) {
        SetPlayerPosition(e.NewValue);
      }
    }

    private void rangeLoop_ValueChanged(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {
    }
    #endregion // Event Handlers
    #region Methods
    #region - SyncUI
    /// <summary>
    /// With no cue points, this resets the selection and ticks and returns early, so the width
    /// rules below are not applied in that case. Ticks are cue sample positions converted to
    /// milliseconds: at 44.1 samples per millisecond, a cue at 441000 samples becomes a tick at
    /// 10000.
    /// </summary>
    void SyncUI() {
      slider.IsEnabled = !(Media == null);

      if (Media == null || !Media.HasCuePoints) {
        slider.SelectionEnd = slider.SelectionStart = 0;
        slider.Ticks.Clear();
        return;
      }

      var ticks = new DoubleCollection(Media.Cues.CuePointsCount);
      double tick;
      foreach (CuePoint cue in Media.Cues.Points) {
        tick = (double)cue.Position / (double)Media.SamplesPerMillisecond;
        ticks.Add(tick);
      }
      slider.Ticks = ticks;
      
      // Below 300 pixels the cue controls collapse, and below 200 pixels the overlay collapses as
      // well. At 250 pixels wide, only the overlay stays visible.
      cueControlsStack.Visibility = (this.ActualWidth < 300) ? Visibility.Collapsed : Visibility.Visible;
      cuePointsOverlay.Visibility = (this.ActualWidth < 200) ? Visibility.Collapsed : Visibility.Visible;
    } 
    #endregion
    #endregion // Methods
  }
}
