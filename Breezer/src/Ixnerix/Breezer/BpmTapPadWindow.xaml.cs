using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer
{
	public partial class BpmTapPadWindow : Window
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BpmTapPadWindow"/> class.
		/// </summary>
		public BpmTapPadWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Handles the Loaded event of the myself control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void myself_Loaded(object sender, RoutedEventArgs e)
		{
			// avoid crashes
			this.Loaded -= myself_Loaded;

		}

		/// <summary>
		/// The dependency property for Media Property
		/// </summary>
		public static readonly DependencyProperty MediaProperty =
			DependencyProperty.Register("Media",
			typeof(MediaFile), typeof(BpmTapPadWindow),
			new UIPropertyMetadata(null, MediaChangedCallback));

		/// <summary>
		/// The media file the tap pad works on
		/// </summary>
		public MediaFile Media
		{
			get
			{
				return (MediaFile)this.GetValue(MediaProperty);
			}
			set
			{
				// Assignments are also applied while the window is hidden, so the value set before
				// showing it is kept.
				this.SetValue(MediaProperty, value);
			}
		}

		/// <summary>
		/// Medias the changed callback.
		/// </summary>
		/// <param name="obj">The OBJ.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// this function will be called whenever the MediaProperty is changed
			BpmTapPadWindow source = (BpmTapPadWindow)obj;

			// update
			source.SyncUI();
		}

		void ChangeTapPadWindowOpacity_Executed(Object sender, ExecutedRoutedEventArgs e)
		{
			// The CommandParameter strings in the XAML are parsed with the invariant culture, so
			// "0.75" works in comma-decimal locales.
			Opacity = Double.Parse(e.Parameter as string, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Closing is always cancelled and the window is hidden instead, so the same instance can
		/// be shown again.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			Hide();

			base.OnClosing(e);
		}

		/// <summary>
		/// Syncs the UI.
		/// </summary>
		private void SyncUI()
		{
			// With no media selected, the overlay is shown and the pad is blurred.
			noFileSelectedBox.Visibility = (Media != null) ? Visibility.Collapsed : Visibility.Visible;
			blurrer.Effect = (Media == null) ? new System.Windows.Media.Effects.BlurEffect() : null;
			bpmTapPad.Media = this.Media;
		}
	}
}
