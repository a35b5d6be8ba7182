/*
 * Shows one cue point as a marker on a seek slider. The cue, a brush and a label are held in
 * dependency properties. Offset, padding and visibility are read from and written to the
 * MarkerBorder element built from the markup. RefreshMedia turns the inherited sample Position
 * into minutes, seconds and milliseconds for TimeText. The constructor must run before any of
 * these, since the elements exist only after InitializeComponent.
 */
namespace App {
    using Ixnerix.Breezer.Services;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public sealed partial class CueMarker : SeekSlider {
        public static readonly DependencyProperty CuePointProperty = DependencyProperty.Register(StringTable.dz(-1674181640), typeof(CuePoint), typeof(CueMarker), new UIPropertyMetadata(null));
        /// <summary>
        /// The white default comes from metadata and does not pass through the Color setter, so the
        /// freeze step there never runs for it.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(StringTable.dz(-1674181653), typeof(SolidColorBrush), typeof(CueMarker), new UIPropertyMetadata(Brushes.White));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(StringTable.dz(-1674182625), typeof(string), typeof(CueMarker), new UIPropertyMetadata(string.Empty));

        public CueMarker(CuePoint d) {
            // Must come first: it creates MarkerBorder and TimeText, which the overrides and
            // RefreshMedia read.
            InitializeComponent();
            CuePoint = d;
        }

        /// <summary>
        /// The offset is the border's rendered width, so it stays zero until layout has measured
        /// the border.
        /// </summary>
        public override double GetOffset() {
            return MarkerBorder.ActualWidth;
        }

        public override Thickness GetPadding() {
            return MarkerBorder.Margin;
        }

        public override void SetPadding(Thickness d) {
            MarkerBorder.Margin = d;
        }

        public Visibility GetVisibility() {
            return MarkerBorder.Visibility;
        }

        public void SetVisibility(Visibility d) {
            MarkerBorder.Visibility = d;
        }

        public CuePoint CuePoint {
            get {
                return (CuePoint)GetValue(CuePointProperty);
            }
            set {
                SetValue(CuePointProperty, value);
            }
        }

        public SolidColorBrush Color {
            get {
                return (SolidColorBrush)GetValue(ColorProperty);
            }
            set {
                // Freezing a freezable brush makes it read-only and usable across threads; a
                // caller that later changes it will fail.
                SetValue(ColorProperty, value);
                // A null brush or one that cannot be frozen is stored as given and stays
                // changeable.
                if (value != null) {
                    if (value.CanFreeze) {
                        value.Freeze();
                    }
                }
            }
        }

        public string Label {
            get {
                return (string)GetValue(LabelProperty);
            }
            set {
                SetValue(LabelProperty, value);
            }
        }

        private void OnLoaded(object d, RoutedEventArgs e) {
            // Unsubscribes on the first load, so a later reload does not hook events a second
            // time.
            Loaded -= OnLoaded;
            HookEvents();
        }

        private void HookEvents() {
        }

        protected override void RefreshMedia() {
            // Guards against a division by zero for media with no sample rate; the time text then
            // keeps its old value.
            if (Media.SamplesPerSecond != 0) {
                // Position is in samples; dividing by samples per millisecond gives the time
                // shown, e.g. 88200 at 44.1 gives 2000 ms.
                TimeSpan span = TimeSpan.FromMilliseconds((double)(Position / Media.SamplesPerMillisecond));
                // Minutes come from TotalMinutes, so they keep counting past an hour: 3725000 ms
                // shows 62 minutes, 5 seconds and 0 ms.
                TimeText.Text = string.Format(StringTable.dz(-1674182653), (int)span.TotalMinutes, span.Seconds, span.Milliseconds);
            }
        }
    }
}
