using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Automation.Peers;


namespace Ixnerix.Breezer
{
	/// <summary>
	/// Interaction logic for CallToAction.xaml
	/// </summary>
	public partial class CallToAction : Window
	{
		/// <summary>
		/// The close button unlocks after 5 one-second ticks.
		/// </summary>
		DispatcherTimer countdownTimer;
		int seconds = 5;

		/// <summary>
		/// Initializes a new instance of the <see cref="CallToAction"/> class.
		/// </summary>
		public CallToAction()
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
			countdownTimer = new DispatcherTimer();
			countdownTimer.Interval = TimeSpan.FromMilliseconds(1000);
			// The timer is never stopped, so seconds keeps decreasing below zero for as long as
			// the window is open.
			countdownTimer.IsEnabled = true;

			WireEvents();
		}

		/// <summary>
		/// Wires the events.
		/// </summary>
		void WireEvents()
		{
			closeButton.Click += new RoutedEventHandler(closeButton_Click);
			countdownTimer.Tick += new EventHandler(countdownTimer_Tick);
		}

		/// <summary>
		/// Handles the Tick event of the countdownTimer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		void countdownTimer_Tick(object sender, EventArgs e)
		{
			seconds--;
			// The button is enabled once the countdown reaches zero.
			if (seconds < 1)
			{
				closeButton.IsEnabled = true;
			}
			closeButton.Content = (seconds < 1) ? "Close this window" : "Wait " + seconds.ToString() + " seconds";
		}

		/// <summary>
		/// Handles the Click event of the closeButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		void closeButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Handles the Click event of the NavigateTo control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void NavigateToHandler(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(((Hyperlink)sender).NavigateUri.ToString());
		}

		/// <summary>
		/// Handles the Closing event of the myself control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		private void myself_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is allowed from the point where seconds is 1, one tick before the button is
			// enabled.
			e.Cancel = seconds > 1;
		}
	}
}
