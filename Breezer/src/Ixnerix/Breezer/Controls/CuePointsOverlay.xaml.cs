/*
 * Draws two rows of CueMarker controls over the media's timeline: one row for Media.Cues and one
 * for Media.TapPadCues. Each marker's horizontal offset is its time scaled to the canvas width.
 * Everything is redrawn when Media, the size or the label settings change, and the tap pad row is
 * also redrawn when its point collection changes. Existing markers are reused by index and extra
 * ones are removed. When a tap pad marker's Canvas.Left changes, for example while it is being
 * dragged, its pixel offset is converted back into a sample position and its labels are shown or
 * hidden by how close it is to the right edge.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Ixnerix.Breezer.Services;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Interaction logic for CuePointsOverlay.xaml
    /// </summary>
    public partial class CuePointsOverlay : UserControl
    {
        /// <summary>
        /// Defaults to Visible, the enum's zero value, until the property is set.
        /// </summary>
        Visibility labelsVisibility;
        private Orientation labelsStackOrientation = Orientation.Vertical;
        /// <summary>
        /// Setting this or LabelsVisibility redraws both rows, so every marker picks up the new
        /// value.
        /// </summary>
        public Orientation LabelsStackOrientation
        {
            get { return labelsStackOrientation; }
            set
            {
                labelsStackOrientation = value;
                SyncUI();
            }
        }
        public Visibility LabelsVisibility
        {
            get { return labelsVisibility; }
            set
            {
                labelsVisibility = value;
                SyncUI();
            }
        }

        /// <summary>
        /// Defaults to true. When false, DrawTapPadMarkers returns without touching the tap pad
        /// canvas.
        /// </summary>
        public static readonly DependencyProperty ShowTapPadCuesProperty =
             DependencyProperty.Register("ShowTapPadCues", typeof(bool), typeof(CuePointsOverlay),
             new UIPropertyMetadata(true));

        public bool ShowTapPadCues
        {
            get { return (bool)GetValue(ShowTapPadCuesProperty); }
            set { SetValue(ShowTapPadCuesProperty, value); }
        }

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media",
            typeof(MediaFile), typeof(CuePointsOverlay),
            new UIPropertyMetadata(null, MediaChangedCallback));

        public MediaFile Media
        {
            get { return ((MediaFile)GetValue(MediaProperty)); }
            set
            {
                if (value == Media) { return; }
                SetValue(MediaProperty, value);
            }
        }
        /// <summary>
        /// Moves the collection-change subscription from the old media to the new one, so edits to
        /// a replaced media no longer redraw this overlay. Only TapPadCues is observed, so changes
        /// to Media.Cues appear only on the next full SyncUI.
        /// </summary>
        static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CuePointsOverlay overlay = (CuePointsOverlay)obj;
            MediaFile oldMedia = e.OldValue as MediaFile;
            MediaFile newMedia = e.NewValue as MediaFile;
            if (oldMedia != null)
            {
                oldMedia.TapPadCues.Points.CollectionChanged -= overlay.Points_CollectionChanged;
            }
            if (newMedia != null)
            {
                newMedia.TapPadCues.Points.CollectionChanged += overlay.Points_CollectionChanged;
            }
            overlay.SyncUI();
        }
        public CuePointsOverlay()
        {
            InitializeComponent();
        }

       

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            WireEvents();
            // The descriptor is also created with the field, so DrawTapPadMarkers can use it
            // before this point.
            dragableCanvasLeftPropDescr = DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(DragableCanvas));
            
        }

        private void WireEvents()
        {
            // Marker offsets are proportional to ActualWidth, so any resize has to recompute them.
            this.SizeChanged += new SizeChangedEventHandler(CuePointsOverlay_SizeChanged);
        }

        private void CuePointsOverlay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SyncUI();
        }

        void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DrawTapPadMarkers();
        }
        private DependencyPropertyDescriptor dragableCanvasLeftPropDescr = DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(DragableCanvas));
        private void SyncUI()
        {
            // With no media, both canvases are emptied and no drawing runs, because the drawing
            // methods dereference Media.
            if (Media == null)
            {
                cuePointsViewer.Children.Clear();
                tapPadCuesViewer.Children.Clear();
                return;
            }

            DrawCueMarkers();
            DrawTapPadMarkers();
        }

        private void DrawTapPadMarkers()
        {
            if (!ShowTapPadCues) { return; }

            // Converts sample positions to pixels. For example, an 800 px canvas over 200000 ms
            // gives 0.004 px per ms. A point at 4410000 samples at 44.1 samples per ms is 100000
            // ms, which maps to 400 px, and 399 px after the 1 px shift.
            double timeFactor = tapPadCuesViewer.ActualWidth / Media.Length.TotalMilliseconds;
            // Z-order counts down from the point count, so earlier points in the collection sit on
            // top. Three points get 3, 2 and 1.
            int zIndex = Media.TapPadCues.CuePointsCount;

            int count = 0;


            double time, pixelTime;
            CueMarker m;
            foreach (var item in Media.TapPadCues.Points)
            {
                time = item.Position / (double)Media.SamplesPerMillisecond;
                pixelTime = time * timeFactor;
                pixelTime -= 1;

                // Reuses the marker already at this index when there is one. Only the shortfall is
                // created.
                if (tapPadCuesViewer.Children.Count > count)
                {
                    m = (tapPadCuesViewer.Children[count] as CueMarker);
                    m.CuePoint = item;
                }
                else
                {
                    m = new CueMarker(item);
                    tapPadCuesViewer.Children.Add(m);
                }

                m.Media = Media;
                m.Position = item.Position;
                m.Label = item.Label;
                m.Height = tapPadCuesViewer.ActualHeight;
                m.LabelsStackOrientation = LabelsStackOrientation;
                m.LabelsVisibility = LabelsVisibility;

                m.SetValue(Canvas.LeftProperty, pixelTime);
                m.SetValue(Canvas.TopProperty, 0.0);
                m.SetValue(Panel.ZIndexProperty, zIndex);

                // Change the color of the indicator
                if (string.IsNullOrEmpty(item.Color))
                {
                    m.SetValue(CueMarker.ColorProperty, System.Windows.Media.Brushes.Cyan);
                }
                else
                {
                    // The color string is parsed by WPF's ColorConverter, so named colors such as
                    // the "Yellow" used by the tap pad seeds work here.
                    m.SetValue(CueMarker.ColorProperty, new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(item.Color)));
                }

                // Reused markers pass through here on every redraw. Removing the handler first
                // keeps each marker holding a single OnLeftPropertyChange handler.
                dragableCanvasLeftPropDescr.RemoveValueChanged(m, new EventHandler(OnLeftPropertyChange));
                dragableCanvasLeftPropDescr.AddValueChanged(m, new EventHandler(OnLeftPropertyChange));
                zIndex -= 1;
                count++;
            }

            if (tapPadCuesViewer.Children.Count > count)
            {
                // Drops markers left over from a longer earlier collection.
                tapPadCuesViewer.Children.RemoveRange(count, tapPadCuesViewer.Children.Count - count);
            }
        }

        private void OnLeftPropertyChange(object sender, EventArgs e)
        {
            CueMarker m = sender as CueMarker;


            // Reverses the pixel mapping using the overlay's own ActualWidth. For example, width
            // 800, length 200000 ms, Left 400 and 44.1 samples per ms give 250 * 400 * 44.1 =
            // 4410000 samples.
            m.Position = (int)(Media.Length.TotalMilliseconds / this.ActualWidth * (double)dragableCanvasLeftPropDescr.GetValue(m) *
                        ((double)Media.SamplesPerMillisecond));

            ArrangeLabelsLayout(m, (double)dragableCanvasLeftPropDescr.GetValue(m));
        }
        /// <summary>
        /// Labels stay visible unless the marker is within its label width plus 70 px of the right
        /// edge. With an 800 px canvas and 100 px labels, the cutoff is 630, so a marker at 650
        /// hides its labels.
        /// </summary>
        private void ArrangeLabelsLayout(CueMarker marker, double pixelTime)
        {
            if (pixelTime < tapPadCuesViewer.ActualWidth - (marker.LabelsStackWidth + 70))
            {
                marker.ShowLabels();
            }
            else
            {
                marker.HideLabels();
            }
        }

        /// <summary>
        /// Uses the same positioning, z-order and reuse scheme as the tap pad row. These markers
        /// get an arrow cursor and no Canvas.Left handler, so their Position never follows a change
        /// to their offset.
        /// </summary>
        private void DrawCueMarkers()
        {
            double timeFactor = cuePointsViewer.ActualWidth / Media.Length.TotalMilliseconds;
            int zIndex = Media.Cues.CuePointsCount;

            int count = 0;
            double time, pixelTime;
            CueMarker m;
            foreach (var item in Media.Cues.Points)
            {
                time = item.Position / (double)Media.SamplesPerMillisecond;
                pixelTime = time * timeFactor;
                pixelTime -= 1;

                if (cuePointsViewer.Children.Count > count)
                {
                    m = (cuePointsViewer.Children[count] as CueMarker);
                    m.CuePoint = item;
                }
                else
                {
                    m = new CueMarker(item);
                    cuePointsViewer.Children.Add(m);
                }
                
                m.Media = Media;
                m.Position = item.Position;
                m.Label = item.Label;
                m.LabelsStackOrientation = LabelsStackOrientation;
                m.LabelsVisibility = LabelsVisibility;
                m.Cursor = System.Windows.Input.Cursors.Arrow;

                m.SetValue(Canvas.LeftProperty, pixelTime);
                m.SetValue(Canvas.TopProperty, 0.0);
                m.SetValue(Panel.ZIndexProperty, zIndex);

                m.Height = cuePointsViewer.ActualHeight;

                zIndex -= 1;
                count++;
            }

            if (cuePointsViewer.Children.Count > count)
            {
                cuePointsViewer.Children.RemoveRange(count, cuePointsViewer.Children.Count - count);
            }

        }
    }
}
