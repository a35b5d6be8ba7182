/*
 * Keeps a window open for a countdown: a half-second timer decrements a counter and relabels the
 * confirm button with the count left, enabling it once the counter drops below one, and clicking
 * it closes the window. Close requests are cancelled while the counter is above one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
namespace App
{
    /// <summary>
    /// Window that can only be closed after a short countdown.
    /// </summary>
	public sealed partial class CountdownWindow : System.Windows.Window {
        private System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Starting at 10 with a 500 ms tick, the button enables after ten ticks, about five
        /// seconds.
        /// </summary>
        private int _countdown = 10;
        public CountdownWindow() {
            InitializeComponent();
        }

        void _loaded(object sender, RoutedEventArgs e) {
            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.IsEnabled = true;

            _attachEvents();
        }

        void _attachEvents() {
            confirmButton.Click += new RoutedEventHandler(_confirmClick);
            _timer.Tick += new EventHandler(_timerTick);
        }

        void _timerTick(object sender, EventArgs e) {
            _countdown--;

            if (_countdown < 1)
                confirmButton.IsEnabled = true;

            confirmButton.Content = (_countdown < 1 ? StringTable.dz(-1674172332) : StringTable.dz(-1674172384) + _countdown);
        }

        void _confirmClick(object sender, RoutedEventArgs e) {
            this.Close();
        }

        void _aboutClick(object sender, RoutedEventArgs e) {
            AboutWindow about = new AboutWindow();

            about.ShowDialog();
        }

        void _closing(object sender, CancelEventArgs e) {
            // At 2 the close is cancelled, but at 1 it goes through, one tick before the button
            // enables.
            e.Cancel = _countdown > 1;
        }


	}
}
