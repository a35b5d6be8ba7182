/*
 * Shows a cue point as a marker whose label stack displays a minutes:seconds.milliseconds time.
 * Position is a sample offset and Media supplies the sample rate. A change to either dependency
 * property runs SyncUI, which converts samples to time and rewrites positionLabel. The label stack
 * can be shown, hidden or reoriented from outside through thin wrappers over the named element.
 * That element exists only after InitializeComponent has run in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Res = Breezer.Resources.Localization;

using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Controls
{
	/// <summary>
	/// Interaction logic for CueMarker.xaml
	/// </summary>
	public partial class CueMarker : UserControl
    {
        public static readonly DependencyProperty CuePointProperty = DependencyProperty.Register("CuePoint", typeof(CuePoint), typeof(CueMarker), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(CueMarker), new UIPropertyMetadata(Brushes.White));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(String), typeof(CueMarker), new UIPropertyMetadata(String.Empty));
        /// <summary>
        /// Position is counted in samples, not time; SyncUI divides it by the media's samples per
        /// millisecond before formatting.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(int), typeof(CueMarker), new UIPropertyMetadata(0, PositionChangedCallback));
        public static readonly DependencyProperty MediaProperty = DependencyProperty.Register("Media", typeof(MediaFile), typeof(CueMarker), new UIPropertyMetadata(null, MediaChangedCallback));

        #region Properties

        public Orientation LabelsStackOrientation
        {
            get { return labelsStack.Orientation; }
            set { labelsStack.Orientation = value; }
        }

        public double LabelsStackWidth
        {
            // ActualWidth stays 0 until the stack has been measured and arranged by a layout pass.
            get { return labelsStack.ActualWidth; }
        }

        public Visibility LabelsVisibility
        {
            get { return labelsStack.Visibility; }
            set { labelsStack.Visibility = value; }
        }

        public CuePoint CuePoint
        {
            get { return (CuePoint)GetValue(CuePointProperty); }
            set { SetValue(CuePointProperty, value); }
        }

        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set 
            {
                SetValue(ColorProperty, value);
                // Only assignments through this wrapper freeze the brush; a value supplied by a
                // binding or a direct SetValue reaches the property without being frozen.
                if (value.CanFreeze)
                    value.Freeze();
            }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        private static void PositionChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((CueMarker)obj).SyncUI();
        }

        public int Position
        {
            get
            {

                return (int) GetValue(PositionProperty);
            }
            set { SetValue(PositionProperty, value); }
        }

        private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((CueMarker)obj).SyncUI();
        }

        public MediaFile Media
        {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }
        #endregion

        #region ctor

        public CueMarker(CuePoint cuePoint)
        {
            // Must run before CuePoint is set and before any labelsStack wrapper is used, since it
            // creates the named elements those members touch.
            InitializeComponent();
            CuePoint = cuePoint;
        }

        #endregion

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking first means a later Loaded, such as after the control is removed and
            // re-added to the tree, does not run WireEvents again.
            Loaded -= UserControl_Loaded;
            WireEvents();
        }

        #endregion

        #region Private Functions

        private void WireEvents()
        {
        }

        #endregion

        #region	Methods

        private void SyncUI()
        {
            // With a zero rate the division below would give infinity or NaN, which
            // TimeSpan.FromMilliseconds rejects, so the label is left as it was.
            if (Media.SamplesPerSecond == 0)
                return;
            // Example: Position 88200 at 44100 Hz gives 44.1 samples per ms and 2000 ms, shown as
            // "@ 00:02.000". Minutes come from TotalMinutes, so 75 minutes reads "75" rather than
            // rolling into hours.
            var ts = TimeSpan.FromMilliseconds(Position / Media.SamplesPerMillisecond);
            positionLabel.Text = String.Format("@ {0:00}:{1:00}.{2:00#}", (int)ts.TotalMinutes, ts.Seconds, ts.Milliseconds);
        }

        public void HideLabels()
        {
            labelsStack.Visibility = Visibility.Collapsed;
        }

        public void ShowLabels()
        {
            labelsStack.Visibility = Visibility.Visible;
        }

        #endregion	
	}
}
