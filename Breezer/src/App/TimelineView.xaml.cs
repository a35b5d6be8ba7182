/*
 * Draws a media file's markers along a timeline in three layers: cue points on a canvas, and
 * tap-pad cues and annotations in their own panels. Setting Media or resizing the control runs
 * UpdateLayout, which recomputes the milliseconds-per-pixel ratio and then refreshes every layer.
 * A change to the tap-pad cue or annotation collection refreshes only that layer, using the last
 * computed ratio. Tap-pad and annotation markers are watched for Canvas.Left changes through the
 * shared descriptor, so moving one writes a new sample position back to it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Ixnerix.Breezer.Services;
using System.Windows;
using System.Windows.Controls;

namespace App
{
	/// <summary>
	/// Interaction logic for TimelineView.xaml
	/// </summary>
	public sealed partial class TimelineView : UserControl
	{
		#region Constructs

		public TimelineView()
		{
			InitializeComponent();
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Gets or sets a value indicating whether this instance is markers layer visible.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is markers layer visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsMarkersLayerVisible
		{
			get { return (bool)GetValue(IsMarkersLayerVisibleProperty); }
			set { SetValue(IsMarkersLayerVisibleProperty, value); }
		}

		/// <summary>
		/// Defaults to true; when false, UpdateLayout collapses the whole control instead of
		/// refreshing the layers.
		/// </summary>
		public static readonly DependencyProperty IsMarkersLayerVisibleProperty =
			DependencyProperty.Register("IsMarkersLayerVisible", typeof(bool),
			typeof(TimelineView), new UIPropertyMetadata(true, OnIsMarkersLayerVisibleChanged));

		/// <summary>
		/// Starts as default(Visibility), which is Visible, and is handed to each cue marker's
		/// SetVisibility during the cue and tap-pad refreshes.
		/// </summary>
		private Visibility layoutVisibility;

		/// <summary>
		/// Gets the markers visibility.
		/// </summary>
		/// <returns>The markers visibility.</returns>
		public Visibility GetMarkersVisibility()
		{
			return this.layoutVisibility;
		}

		/// <summary>
		/// Sets the markers visibility.
		/// </summary>
		/// <param name="value">The markers visibility.</param>
		public void SetMarkersVisibility(Visibility value)
		{
			this.layoutVisibility = value;
			// Calls inside this class bind to the private UpdateLayout below, not to
			// UIElement.UpdateLayout, so this re-places every marker with the new visibility.
			UpdateLayout();
		}

		private static void OnIsMarkersLayerVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Gets or sets media file.
		/// </summary>
		/// <value>The media file.</value>
		public MediaFile Media
		{
			get { return (MediaFile)GetValue(MediaProperty); }
			set
			{
				// Setting the same instance again returns early, so its handlers are not detached
				// and attached twice.
				if (value == Media) return;

				// Handlers come off the old media before SetValue, so its collections stop
				// refreshing this view.
				if (Media != null)
				{
					Media.TapPadCues.Points.CollectionChanged -= cues_PointsChanged;
					if (Media.Shadow != null) Media.Shadow.Annotations.CollectionChanged -= annotations_PointsChanged;
				}

				// SetValue raises OnMediaFileChanged, which lays out the new media before the
				// collection handlers below are attached.
				SetValue(MediaProperty, value);

				if (Media != null)
				{
					Media.TapPadCues.Points.CollectionChanged += cues_PointsChanged;
					// The record is looked up in the background and may not be there yet.
					if (Media.Shadow != null) Media.Shadow.Annotations.CollectionChanged += annotations_PointsChanged;
				}
			}
		}

		public static readonly DependencyProperty MediaProperty =
			DependencyProperty.Register("Media", typeof(MediaFile),
			typeof(TimelineView), new UIPropertyMetadata(null, OnMediaFileChanged));

		private static void OnMediaFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimelineView)d).UpdateLayout();
		}

		#endregion

		#region Events handling

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Detaches itself first, so a later Loaded event cannot attach a second SizeChanged
			// handler.
			this.Loaded -= OnLoaded;

			bindSizeChanged();
		}

		private void bindSizeChanged()
		{
			this.SizeChanged += OnSizeChanged;
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Marker positions depend on ActualWidth, so every resize recomputes the ratio and
			// re-places all markers.
			UpdateLayout();
		}

		private void cues_PointsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			updateTapPadMarkersLayer();
		}

		private void annotations_PointsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			updateAnnotations();
		}

		/// <summary>
		/// Updates the layout.
		/// </summary>
		private void UpdateLayout()
		{
			if (Media == null)
			{
				CuesCanvas.Children.Clear();
				TapPadCuesPanel.Children.Clear();
				AnnotationsPanel.Children.Clear();
				return;
			}

			// Example: a 60,000 ms media in a 600 px wide panel gives 100 ms per pixel, so a cue
			// at 30,000 ms lands at 300 - 1 = 299 px.
			_millisecondsToPixelsRatio = Media.Length.TotalMilliseconds / AnnotationsPanel.ActualWidth;

			if (!IsMarkersLayerVisible)
			{
				this.Visibility = System.Windows.Visibility.Collapsed;
				return;
			}

			updateCuepointsMarkersLayer();
			updateTapPadMarkersLayer();
			updateAnnotations();

			this.Visibility = System.Windows.Visibility.Visible;
		}

		private void updateAnnotations()
		{
			// Without a Shadow the panel keeps its current markers and only a tip is shown.
			if (Media.Shadow == null)
			{
				ServiceLocator.GetUIService().ShowTip("Please select a media first (in library or inspector)");
				return;
			}

			Annotation annotation;
			AnnotationMarker timelineFlag;
			// Z-order counts down from the collection size, so earlier annotations are drawn above
			// later ones.
			int zIndex = Media.Shadow.Annotations.Count;
			int i = 0;
			foreach (var item in Media.Shadow.Annotations)
			{
				annotation = item;

				// Example: position 441,000 samples at 44.1 samples per ms is 10,000 ms; at 100 ms
				// per pixel that is 100 px, shifted to 99.
				var left = (double)annotation.Position / Media.SamplesPerMillisecond;

				left = left/_millisecondsToPixelsRatio;
				left = left - 1;

				if (AnnotationsPanel.Children.Count > i)
				{
					timelineFlag = AnnotationsPanel.Children[i] as AnnotationMarker;
					// The listener is removed before Left is set below, so placing a reused marker
					// does not fire OnLeftChanged and write a truncated position back; it is
					// re-added once placement is done.
					dpd.RemoveValueChanged(timelineFlag, OnLeftChanged);
					timelineFlag.Annotation = annotation;
				}
				else
				{
					timelineFlag = new AnnotationMarker(annotation);
					AnnotationsPanel.Children.Add(timelineFlag);
				}

				timelineFlag.Media = Media;
				timelineFlag.Position = annotation.Position;
				timelineFlag.Height = AnnotationsPanel.ActualHeight;
				timelineFlag.SetValue(Canvas.LeftProperty, left);
				timelineFlag.SetValue(Canvas.TopProperty, 0.0);
				timelineFlag.SetValue(Panel.ZIndexProperty, zIndex);

				dpd.AddValueChanged(timelineFlag, OnLeftChanged);

				zIndex--;
				i++;
			}

			// When the collection shrank, the surplus markers at the end are dropped.
			if (AnnotationsPanel.Children.Count > i) AnnotationsPanel.Children.RemoveRange(i, AnnotationsPanel.Children.Count - i);
		}

		private void updateTapPadMarkersLayer()
		{
			CuePoint cuepoint;
			// update left based on new size
			double left;
			CueMarker cuepointFlag;
			int zIndex = Media.TapPadCues.CuePointsCount;
			int i = 0;
			foreach (var item in Media.TapPadCues.Points)
			{
				cuepoint = item;
				double time = (double)cuepoint.Position / Media.SamplesPerMillisecond;
				left = time / _millisecondsToPixelsRatio;
				left = left - 1;

				if (TapPadCuesPanel.Children.Count > i)  // index found in children list of container
				{
					cuepointFlag = TapPadCuesPanel.Children[i] as CueMarker;
					dpd.RemoveValueChanged(cuepointFlag, OnLeftChanged);
					cuepointFlag.CuePoint = cuepoint;
				}
				else // create a new cuepointFlag and add to container
				{
					cuepointFlag = new CueMarker(cuepoint);
					TapPadCuesPanel.Children.Add(cuepointFlag);
				}

				cuepointFlag.Media = Media;
				cuepointFlag.Position = cuepoint.Position;
				cuepointFlag.Label = cuepoint.Label;
				cuepointFlag.Height = TapPadCuesPanel.ActualHeight;
				cuepointFlag.SetVisibility(GetMarkersVisibility());

				// A null or empty colour falls back to cyan; otherwise the string goes through
				// ColorConverter, which accepts forms such as named colours or hex.
				if (string.IsNullOrEmpty(cuepoint.Color))
				{
					cuepointFlag.SetValue(CueMarker.ColorProperty, System.Windows.Media.Brushes.Cyan);
				}
				else
				{
					cuepointFlag.SetValue(CueMarker.ColorProperty, new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(cuepoint.Color)));
				}

				cuepointFlag.SetValue(Canvas.LeftProperty, left);
				cuepointFlag.SetValue(Canvas.TopProperty, 0.0);
				cuepointFlag.SetValue(Panel.ZIndexProperty, zIndex);

				dpd.AddValueChanged(cuepointFlag, OnLeftChanged);

				zIndex--;
				i++;
			}

			if (TapPadCuesPanel.Children.Count > i) TapPadCuesPanel.Children.RemoveRange(i, TapPadCuesPanel.Children.Count - i);
		}

		private void OnLeftChanged(object sender, EventArgs e)
		{
			SeekSlider cue = sender as SeekSlider;
			// Reverses the placement formula: pixels times ms per pixel times samples per ms.
			// Example: Left 250 at 100 ms per pixel and 44.1 samples per ms gives 1,102,500
			// samples, truncated to int.
			cue.Position = (int)(_millisecondsToPixelsRatio * ((double)dpd.GetValue(cue)) * Media.SamplesPerMillisecond);
			updateVisuals(cue, (double)dpd.GetValue(cue));
		}

		private void updateVisuals(SeekSlider cue, double left)
		{
			// if near beginning of page...
			if (left < (LayoutGrid.ActualWidth - cue.GetOffset()))
			{
				cue.SetPadding(new Thickness(3, 0, 0, 0));
			}
			else // near end of page...
			{
				cue.SetPadding(new Thickness(-((cue.GetOffset() - (LayoutGrid.ActualWidth - left))), 0, 0, 0));
			}
		}

		/// <summary>
		/// Unlike the other two layers, these markers get no Left listener and an arrow cursor, so
		/// moving them writes no position back.
		/// </summary>
		private void updateCuepointsMarkersLayer()
		{
			CuePoint cuepoint;
			double time;
			CueMarker cuepointFlag;
			int zIndex = Media.Cues.CuePointsCount;
			int i = 0;
			foreach (var item in Media.Cues.Points)
			{
				cuepoint = item;
				time = (double)cuepoint.Position / Media.SamplesPerMillisecond;

				double left = time / _millisecondsToPixelsRatio;
				left = left - 1;

				if (CuesCanvas.Children.Count > i)  // index found in children list of container
				{
					cuepointFlag = CuesCanvas.Children[i] as CueMarker;
					cuepointFlag.CuePoint = cuepoint;
				}
				else // create a new cuepointFlag and add to container
				{
					cuepointFlag = new CueMarker(cuepoint);
					CuesCanvas.Children.Add(cuepointFlag);
				}

				cuepointFlag.Media = Media;
				cuepointFlag.Position = cuepoint.Position;
				cuepointFlag.Label = cuepoint.Label;
				cuepointFlag.SetVisibility(GetMarkersVisibility());
				cuepointFlag.Cursor = System.Windows.Input.Cursors.Arrow;
				cuepointFlag.SetValue(Canvas.LeftProperty, left);
				cuepointFlag.SetValue(Canvas.TopProperty, 0.0);
				cuepointFlag.SetValue(Panel.ZIndexProperty, zIndex);
				cuepointFlag.Height = CuesCanvas.ActualHeight;

				zIndex--;
				i++;
			}

			// Surplus canvas children beyond the current cue count are removed, just as in the
			// other layers.
			if (CuesCanvas.Children.Count > i) CuesCanvas.Children.RemoveRange(i, CuesCanvas.Children.Count - i);
		}

		#endregion

		#region Variables

		/// <summary>
		/// Milliseconds per pixel; written only by UpdateLayout and read by every layer refresh and
		/// by OnLeftChanged.
		/// </summary>
		private double _millisecondsToPixelsRatio;

		// The tap-pad and annotation updates call dpd, so it must exist before they run, also
		// when Media is set before Loaded.
		private DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(TimelinePanel));

		#endregion

	}
}
