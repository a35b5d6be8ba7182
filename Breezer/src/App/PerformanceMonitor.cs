/*
 * Polls CPU usage, the hash queue and the scan queue on a DispatcherTimer and colours each readout
 * by how loaded it is. OnLoaded runs once, outside design mode. It creates ResourceUsage and the
 * timer, takes the interval from the saved setting, and hooks the tooltip and mouse-enter
 * handlers. After that, each tick rewrites the three text blocks. The update-interval command maps
 * its parameter to a period and writes it back to settings, so the next load starts at the same
 * rate. The scan-queue tooltip builds its list of file names only when it opens.
 */
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
namespace App
{
    public sealed partial class PerformanceMonitor : UserControl, IComponentConnector
    {
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick handler can set the text blocks
        /// directly.
        /// </summary>
        private DispatcherTimer timer;
        private ResourceUsage resourceUsage;
        public PerformanceMonitor()
        {
            InitializeComponent();
        }
        private void OnLoaded(object d, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
            {
                return;
            }
            Loaded -= OnLoaded;
            resourceUsage = new ResourceUsage();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(Context.Settings.PerformanceMonitorUpdateInterval);
            // Enabling before Tick is attached is harmless: both lines run on the UI thread, and
            // the first tick is dispatched only after one interval.
            timer.IsEnabled = true;
            timer.Tick += OnTimerTick;
            ScanQueueText.ToolTipOpening += OnScanQueueToolTipOpening;
            MouseEnter += OnMouseEnter;
        }
        private void OnMouseEnter(object d, System.Windows.Input.MouseEventArgs e)
        {
            FocusButton.Focus();
        }
        private void OnScanQueueToolTipOpening(object d, ToolTipEventArgs e)
        {
            // An empty queue shows a fixed message instead of an empty tooltip.
            if (MediaFile.QueuedScans.Count == 0)
            {
                QueueListing.Text = "No scans are queued.";
                return;
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            foreach (MediaFile current in MediaFile.QueuedScans)
            {
                stringBuilder.AppendFormat("{0}\n", current.Name);
            }
            QueueListing.Text = stringBuilder.ToString();
        }
        private void OnClearScanQueuesExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MediaFile.ClearScanQueue();
            Workspace.ShowStatusMessageUnsafe("All scan queues cleared");
        }
        private void OnUpdateIntervalExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter picks the period: 0 gives 5000 ms, 1 gives 1000, 2 gives 500,
            // 3 gives 250, and any other number gives 500; a value that Convert can't parse
            // throws.
            int num = Convert.ToInt32(e.Parameter);
            int num2 = num;
            switch (num2)
            {
            case 0:
                timer.Interval = TimeSpan.FromMilliseconds(5000.0);
                break;
            case 1:
                timer.Interval = TimeSpan.FromMilliseconds(1000.0);
                break;
            case 2:
                timer.Interval = TimeSpan.FromMilliseconds(500.0);
                break;
            case 3:
                timer.Interval = TimeSpan.FromMilliseconds(250.0);
                break;
            default:
                timer.Interval = TimeSpan.FromMilliseconds(500.0);
                break;
            }
            // The saved value is read back from the timer, so it always matches the period just
            // applied, e.g. parameter 3 stores 250.
            Context.Settings.PerformanceMonitorUpdateInterval = (int)timer.Interval.TotalMilliseconds;
        }
        private void OnTimerTick(object d, EventArgs e)
        {
            short cpuUsage = resourceUsage.GetCPUUsage();
            CpuText.Text = string.Format("CPU: {0}%", cpuUsage);
            // Bands are above 80 red, 51 to 80 yellow and 50 or below white; e.g. exactly 80 shows
            // yellow.
            if (cpuUsage > 80)
            {
                CpuText.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                if (cpuUsage > 50)
                {
                    CpuText.Foreground = System.Windows.Media.Brushes.Yellow;
                }
                else
                {
                    CpuText.Foreground = System.Windows.Media.Brushes.White;
                }
            }
            int hashQueueLength = ServiceLocator.GetDatabase().HashQueueLength;
            HashQueueText.Text = string.Format("Hash Queue: {0} items ({1})", ServiceLocator.GetDatabase().HashQueueLength, SharedMethods.SizeToString(ServiceLocator.GetDatabase().HashQueueSize));
            // Hash queue bands are above 20 red, 11 to 20 yellow, 1 to 10 light green and 0
            // whitesmoke.
            if (hashQueueLength > 20)
            {
                HashQueueText.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                if (hashQueueLength > 10)
                {
                    HashQueueText.Foreground = System.Windows.Media.Brushes.Yellow;
                }
                else
                {
                    if (hashQueueLength > 0)
                    {
                        HashQueueText.Foreground = System.Windows.Media.Brushes.LightGreen;
                    }
                    else
                    {
                        HashQueueText.Foreground = System.Windows.Media.Brushes.WhiteSmoke;
                    }
                }
            }
            int scanQueueLength = MediaFile.ScanQueueLength;
            ScanQueueText.Text = string.Format("Scan Queue: {0} items", scanQueueLength);
            // Scan queue bands match the hash queue; the early returns take the place of an else
            // chain, so only one colour is set per tick.
            if (scanQueueLength > 20)
            {
                ScanQueueText.Foreground = System.Windows.Media.Brushes.Red;
                return;
            }
            if (scanQueueLength > 10)
            {
                ScanQueueText.Foreground = System.Windows.Media.Brushes.Yellow;
                return;
            }
            if (scanQueueLength > 0)
            {
                ScanQueueText.Foreground = System.Windows.Media.Brushes.LightGreen;
                return;
            }
            ScanQueueText.Foreground = System.Windows.Media.Brushes.WhiteSmoke;
        }
    }
}
