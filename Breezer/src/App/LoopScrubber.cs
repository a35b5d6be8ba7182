/*
 * Keeps a slider and the player's playback position in sync, in both directions. Player position
 * notifications move the thumb unless a drag is under way. While dragging, each slider value
 * change seeks the player, and the final value is applied when the drag completes. RefreshMedia
 * scales the slider to the media length in milliseconds and places a tick at each cue point.
 * Window-level commands jump between cues, toggle snapping to those ticks, and clear the repeat
 * region. Events are hooked and commands are registered only after the first load outside the
 * designer.
 */
namespace App {
    using Ixnerix.Breezer;
    using Ixnerix.Breezer.AudioKernel;
    using Ixnerix.Breezer.Services;
    using Ixnerix.Shared;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    public sealed partial class LoopScrubber : MediaPanel {
        /// <summary>
        /// True between drag start and drag completion; it stops player position updates from
        /// moving the thumb under the mouse.
        /// </summary>
        private bool isDragging;
        public static readonly DependencyProperty LoopStartProperty;
        public static readonly DependencyProperty LoopEndProperty;
        public static readonly DependencyProperty EnableLoopGrippersProperty;
        public static readonly DependencyProperty SelectionStartProperty;
        public static readonly DependencyProperty SelectionEndProperty;

        /// <summary>
        /// Registers all five properties with a default of 0.0, except EnableLoopGrippers, which
        /// defaults to true.
        /// </summary>
        static LoopScrubber() {
            LoopStartProperty = DependencyProperty.Register(StringTable.dz(-1674177310), typeof(double), typeof(LoopScrubber), new UIPropertyMetadata(0.0));
            LoopEndProperty = DependencyProperty.Register(StringTable.dz(-1674177262), typeof(double), typeof(LoopScrubber), new UIPropertyMetadata(0.0));
            EnableLoopGrippersProperty = DependencyProperty.Register(StringTable.dz(-1674177276), typeof(bool), typeof(LoopScrubber), new UIPropertyMetadata(true));
            SelectionStartProperty = DependencyProperty.Register(StringTable.dz(-1674177219), typeof(double), typeof(LoopScrubber), new UIPropertyMetadata(0.0));
            SelectionEndProperty = DependencyProperty.Register(StringTable.dz(-1674177194), typeof(double), typeof(LoopScrubber), new UIPropertyMetadata(0.0));
        }

        public LoopScrubber() {
            InitializeComponent();
        }

        public double LoopStart {
            get {
                return (double)GetValue(LoopStartProperty);
            }
            set {
                SetValue(LoopStartProperty, value);
            }
        }

        public double LoopEnd {
            get {
                return (double)GetValue(LoopEndProperty);
            }
            set {
                SetValue(LoopEndProperty, value);
            }
        }

        public bool EnableLoopGrippers {
            get {
                return (bool)GetValue(EnableLoopGrippersProperty);
            }
            set {
                SetValue(EnableLoopGrippersProperty, value);
            }
        }

        /// <summary>
        /// The snap flag lives in Context.Settings, not on the control, so it is read back from
        /// there after every toggle.
        /// </summary>
        public bool GetSnapToCuePoints() {
            return Context.Settings.SnapScrubberToCuePoints;
        }

        public void SetSnapToCuePoints(bool d) {
            Context.Settings.SnapScrubberToCuePoints = d;
        }

        public double GetPlayerPosition() {
            return Context.Player.Position;
        }

        /// <summary>
        /// Sets the player first and then the slider, so both show the target position without
        /// waiting on a position notification.
        /// </summary>
        public void SeekTo(double d) {
            SetPlayerPosition(d);
            SetSliderValue(d);
        }

        public double SelectionStart {
            get {
                return (double)GetValue(SelectionStartProperty);
            }
            set {
                SetValue(SelectionStartProperty, value);
            }
        }

        public double SelectionEnd {
            get {
                return (double)GetValue(SelectionEndProperty);
            }
            set {
                SetValue(SelectionEndProperty, value);
            }
        }

        private void OnLoaded(object d, RoutedEventArgs e) {
            // In design mode the Loaded handler stays attached and nothing is hooked or bound.
            if (DesignerDetector.IsDesignMode) {
                return;
            }
            Loaded -= OnLoaded;
            HookEvents();
            RegisterCommandBindings();
        }

        private void HookEvents() {
            SizeChanged += OnSizeChanged;
            ScrubSlider.MouseDown += OnSliderMouseDown;
            Context.Player.PlaybackStopped += OnPlaybackStopped;
            Context.Player.PropertyChanged += OnPlayerPropertyChanged;
            GetContext().CurrentFileChanged += OnCurrentFileChanged;
        }

        /// <summary>
        /// Bindings go on the window holding the scrubber, so the commands work regardless of which
        /// element has focus.
        /// </summary>
        private void RegisterCommandBindings() {
            // The scrubber must already be inside a Window when it loads, because the result of
            // GetWindow is used without a check.
            Window window = Window.GetWindow(this);
            window.CommandBindings.Add(new CommandBinding(CommandLibrary.SnapScrubberToCuePoints, new ExecutedRoutedEventHandler(OnToggleSnap), CanExecuteCueCommand));
            window.CommandBindings.Add(new CommandBinding(CommandLibrary.GoToPreviousCuePoint, new ExecutedRoutedEventHandler(OnGoToPreviousCuePoint), CanExecuteCueCommand));
            window.CommandBindings.Add(new CommandBinding(CommandLibrary.GoToNextCuePoint, new ExecutedRoutedEventHandler(OnGoToNextCuePoint), CanExecuteCueCommand));
            // Cue-tick toggling shares the cue guard, so it is disabled when there is no media or
            // the media has no cue points.
            window.CommandBindings.Add(new CommandBinding(CommandLibrary.ToggleCueTicks, OnToggleCueTicks, CanExecuteCueCommand));
            window.CommandBindings.Add(new CommandBinding(CommandLibrary.ClearRepeatRange, OnClearRepeatRange, CanClearRepeatRange));
        }

        private void OnToggleCueTicks(object d, ExecutedRoutedEventArgs e) {
            Context.Settings.ShowScrubberCueTicks = !Context.Settings.ShowScrubberCueTicks;
            RefreshMedia();
        }

        private void OnClearRepeatRange(object d, ExecutedRoutedEventArgs e) {
            Context.Player.ClearRepeatRegion();
        }

        /// <summary>
        /// When there is no repeat range, CanExecute keeps its default of false.
        /// </summary>
        private void CanClearRepeatRange(object d, CanExecuteRoutedEventArgs e) {
            if (Context.Player.HasRepeatRange) {
                e.CanExecute = true;
            }
        }

        private void CanExecuteCueCommand(object d, CanExecuteRoutedEventArgs e) {
            if (Media == null) {
                e.CanExecute = false;
            } else {
                e.CanExecute = Media.HasCuePoints;
            }
        }

        private void OnGoToNextCuePoint(object d, ExecutedRoutedEventArgs e) {
            // Cues are sorted by their raw position, and the first one whose millisecond position
            // is strictly after the player wins; with cues at 1000, 5000 and 9000 ms and the
            // player at 5000, the jump goes to 9000. If no cue is later, nothing happens.
            foreach (CuePoint point in from t in Media.Cues.Points
                                       orderby t.Position
                                       select t) {
                int cuePositionInMilliseconds = Media.Cues.GetCuePositionInMilliseconds(point);
                if (cuePositionInMilliseconds > GetPlayerPosition()) {
                    SetPlayerPosition((double)cuePositionInMilliseconds);
                    // While playing, only the player is moved; when playback is paused or stopped,
                    // the slider is set directly as well.
                    if (Context.Player.IsPlaying) {
                        return;
                    }
                    SetSliderValue((double)cuePositionInMilliseconds);
                    return;
                }
            }
        }

        private void OnGoToPreviousCuePoint(object d, ExecutedRoutedEventArgs e) {
            foreach (CuePoint point in from t in Media.Cues.Points
                                       orderby t.Position descending
                                       select t) {
                int cuePositionInMilliseconds = Media.Cues.GetCuePositionInMilliseconds(point);
                // A cue counts only if it lies more than the tolerance before the current
                // position, so pressing right after passing a cue skips it; with a tolerance of
                // 500, the player at 5200 and cues at 1000 and 5000, the limit is 4700 and the
                // jump goes to 1000.
                if (cuePositionInMilliseconds < (GetPlayerPosition() - Context.Settings.ScrubberMoveToPrevinousCueTolerance)) {
                    SetPlayerPosition((double)cuePositionInMilliseconds);
                    if (Context.Player.IsPlaying) {
                        break;
                    }
                    SetSliderValue((double)cuePositionInMilliseconds);
                    break;
                }
            }
        }

        private void OnToggleSnap(object d, ExecutedRoutedEventArgs e) {
            SetSnapToCuePoints(!GetSnapToCuePoints());
            // Applying the new setting to the slider makes the thumb snap to the cue ticks that
            // RefreshMedia places.
            ScrubSlider.IsSnapToTickEnabled = GetSnapToCuePoints();
        }

        private void OnCurrentFileChanged(object d, EventArgs e) {
            if (Media != null) {
                // Step sizes are 1% and 10% of the file length; a 200,000 ms file gives 2,000 and
                // 20,000 ms.
                ScrubSlider.SmallChange = Media.Length.TotalMilliseconds / 100.0;
                ScrubSlider.LargeChange = Media.Length.TotalMilliseconds / 10.0;
            }
        }

        private void OnSliderMouseDown(object d, MouseButtonEventArgs e) {
            SetPlayerPosition(ScrubSlider.Value);
        }

        private void OnPlayerPropertyChanged(object d, PropertyChangedEventArgs e) {
            // Skipped while dragging, so a position notification cannot pull the thumb away from
            // the user.
            if (e.PropertyName == StringTable.dz(-1674178363) && !isDragging) {
                SetSliderValue(Context.Player.Position);
            }
        }

        private void OnPlaybackStopped(object d, EventArgs e) {
        }

        private void SetSliderValue(double d) {
            ScrubSlider.Value = d;
        }

        private void SetPlayerPosition(double d) {
            Context.Player.Position = d;
        }

        private void OnSizeChanged(object d, SizeChangedEventArgs e) {
            RefreshMedia();
        }

        private void OnSliderDragCompleted(object d, DragCompletedEventArgs e) {
            // Commits the final thumb value before clearing the flag, so position notifications
            // resume only after the player is at the dropped position.
            SetPlayerPosition(((Slider)d).Value);
            isDragging = false;
        }

        private void OnSliderDragStarted(object d, DragStartedEventArgs e) {
            isDragging = true;
        }

        private void OnSliderValueChanged(object d, RoutedPropertyChangedEventArgs<double> e) {
            if (Media != null) {
                // Only drags feed back into the player; value changes made through SetSliderValue
                // do not seek, which prevents a loop between player and slider.
                if (isDragging) {
                    SetPlayerPosition(e.NewValue);
                }
            }
        }

        protected override void RefreshMedia() {
            ScrubSlider.IsEnabled = Media != null;
            if (Media != null) {
                // The maximum is in milliseconds, the same unit as player positions and cue ticks;
                // with no media it keeps its previous value.
                ScrubSlider.Maximum = Media.Length.TotalMilliseconds;
            }
            if (Media != null && Media.HasCuePoints) {
                DoubleCollection values = new DoubleCollection(Media.Cues.CuePointsCount);
                foreach (CuePoint point in Media.Cues.Points) {
                    // Cue positions are in samples, so dividing by samples per millisecond gives
                    // the tick in milliseconds; for example, 480,000 samples at 48 samples per ms
                    // gives 10,000 ms.
                    double item = point.Position / ((double)Media.SamplesPerMillisecond);
                    values.Add(item);
                }
                ScrubSlider.Ticks = values;
            } else {
                // Without media or cue points, the selection is reset to zero and every tick is
                // removed.
                ScrubSlider.SelectionStart = 0.0;
                ScrubSlider.SelectionEnd = 0.0;
                ScrubSlider.Ticks.Clear();
            }
        }
    }
}
