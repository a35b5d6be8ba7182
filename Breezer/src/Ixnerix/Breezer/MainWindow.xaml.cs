namespace Ixnerix.Breezer
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using global::App;
    using Ixnerix.Breezer.AudioKernel;
    using Ixnerix.Breezer.Services;

    /// <summary>
    /// The main window. It holds the views, the info bar, the status line and the working status,
    /// and gives the services static access to them. Every static member may be called from any
    /// thread; the ones that touch the window run on its dispatcher. Before the window exists they
    /// do nothing.
    /// </summary>
    public partial class Workspace : Window
    {
        private static Workspace instance;

        /// <summary>
        /// Called by the cancel button of the working status; null when the task can't be
        /// cancelled.
        /// </summary>
        private Action cancelWorkingTask;

        public Workspace()
        {
            instance = this;
            InitializeComponent();

            // The bounds the setup chose for the main window.
            Rect bounds = Context.Settings.WorkspaceWindowBounds;
            if (!bounds.IsEmpty && bounds.Width > 0 && bounds.Height > 0)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = bounds.Left;
                Top = bounds.Top;
                Width = bounds.Width;
                Height = bounds.Height;
            }
        }

        /// <summary>
        /// The open main window, or null before it is created.
        /// </summary>
        public static Workspace Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The shared player.
        /// </summary>
        public static AudioPlayer Player
        {
            get { return Context.Player; }
        }

        public Dispatcher WpfDispatcher
        {
            get { return Dispatcher; }
        }

        /// <summary>
        /// Runs work for the window's thread.
        /// </summary>
        public static class Tasks
        {
            /// <summary>
            /// Queues the action on the window's dispatcher; without a window it runs at once.
            /// </summary>
            public static void ProcessItemInUIThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
            {
                if (instance == null)
                {
                    action();
                    return;
                }

                instance.Dispatcher.BeginInvoke(priority, action);
            }
        }

        /// <summary>
        /// Runs the action at once on the window's thread, else queues it there in call order.
        /// </summary>
        private static void OnWindowThread(Action action)
        {
            if (instance == null) return;

            if (instance.Dispatcher.CheckAccess())
                action();
            else
                instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        private static string Format(string message, object[] args)
        {
            return args == null || args.Length == 0 ? message : string.Format(message, args);
        }

        /// <summary>
        /// Shows the message, formatted with the arguments, in the status line.
        /// </summary>
        public static void ShowStatusMessage(string message, params object[] args)
        {
            string text = Format(message, args);
            OnWindowThread(() => instance.statusText.Text = text);
        }

        /// <summary>
        /// Sets the status line at once; the caller must be on the window's thread.
        /// </summary>
        public static void ShowStatusMessageUnsafe(string message, params object[] args)
        {
            if (instance == null) return;
            instance.statusText.Text = Format(message, args);
        }

        /// <summary>
        /// Shows the message in the info bar, which hides again after the given time.
        /// </summary>
        public static void ShowInfoBarMessage(string message, int fadeOutMilliseconds)
        {
            OnWindowThread(() => ServiceLocator.GetUIService().ShowInfoBarMessage(message, fadeOutMilliseconds));
        }

        /// <summary>
        /// Shows the working status; the cancel button calls cancel, and is disabled when it is
        /// null.
        /// </summary>
        public static void EnterWorkingStatus(Action cancel)
        {
            OnWindowThread(() =>
            {
                instance.cancelWorkingTask = cancel;
                instance.cancelWorkingButton.IsEnabled = cancel != null;
                instance.workingText.Text = string.Empty;
                instance.workingProgress.IsIndeterminate = true;
                instance.workingPanel.Visibility = Visibility.Visible;
            });
        }

        public static void UpdateWorkingStatusMessage(string message, params object[] args)
        {
            string text = Format(message, args);
            OnWindowThread(() => instance.workingText.Text = text);
        }

        /// <summary>
        /// Shows how much of the work is done, from 0 to 100.
        /// </summary>
        public static void UpdateWorkingStatusPercent(double percent)
        {
            OnWindowThread(() =>
            {
                instance.workingProgress.IsIndeterminate = false;
                instance.workingProgress.Value = percent;
            });
        }

        public static void ExitWorkingStatus()
        {
            OnWindowThread(() =>
            {
                instance.cancelWorkingTask = null;
                instance.workingPanel.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Tiles the background image chosen in the options behind the window, or takes it away
        /// when there is none.
        /// </summary>
        public void UpdateWindowBackground()
        {
            string image = Context.Settings.WindowBackgroundImage;
            if (string.IsNullOrEmpty(image) || !File.Exists(image))
            {
                Resources.Remove("BackgroundImageUri");
                return;
            }

            var imageBrush = new ImageBrush(new BitmapImage(new Uri(image)));
            imageBrush.Stretch = Stretch.None;
            imageBrush.TileMode = TileMode.Tile;
            imageBrush.ViewportUnits = BrushMappingMode.Absolute;
            imageBrush.Viewport = new Rect(0, 0, imageBrush.ImageSource.Width, imageBrush.ImageSource.Height);
            Resources["BackgroundImageUri"] = imageBrush;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;

            var splashScreen = MainApplication.GetSplashScreen();
            if (splashScreen != null)
                splashScreen.Close(TimeSpan.Zero);

            ServiceLocator.GetUIService().RegisterInfoBar(infoBar);

            // The panels show the current file.
            BindToCurrentFile(searchBar, MediaPanel.MediaProperty);
            BindToCurrentFile(transport, MediaPanel.MediaProperty);
            BindToCurrentFile(scrubber, MediaPanel.MediaProperty);
            // The timeline hooks the file's cue collections in its Media setter, which a binding skips.
            Context context = ServiceLocator.GetContext();
            timeline.Media = context.CurrentFile;
            context.CurrentFileChanged += (s, args) => timeline.Media = context.CurrentFile;

            UpdateWindowBackground();

            NewsService newsService = ServiceLocator.GetNewsService();
            newsService.CheckForNews();
            newsService.CheckForUpdates();
            newsService.CheckLicenseServicingTime();
        }

        private static void BindToCurrentFile(DependencyObject target, DependencyProperty property)
        {
            var binding = new Binding();
            binding.Source = ServiceLocator.GetContext();
            binding.Path = new PropertyPath(Context.CurrentFileProperty);
            BindingOperations.SetBinding(target, property, binding);
        }

        /// <summary>
        /// Closing the main window ends the program; the widget windows only hide.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Current.Shutdown();
        }

        private void OnCancelWorkingClick(object sender, RoutedEventArgs e)
        {
            if (cancelWorkingTask != null)
                cancelWorkingTask();
        }

        private void OnShowOptionsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            new OptionsWindow() { Owner = this }.ShowDialog();
        }

        private void OnShowAboutBox(object sender, ExecutedRoutedEventArgs e)
        {
            new AboutWindow() { Owner = this }.ShowDialog();
        }

        private void OnBuyMe(object sender, ExecutedRoutedEventArgs e)
        {
            new CountdownWindow() { Owner = this }.ShowDialog();
        }

        private void OnToggleTapPadWindowVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetUIService().ToggleWidgetVisibility<TapPadWindow>();
        }

        private void OnToggleLayeredPlayerWindowVisibility(object sender, ExecutedRoutedEventArgs e)
        {
            (Widgets.LayeredPlayerWindow.Instance ?? new Widgets.LayeredPlayerWindow()).ToggleVisibility();
        }

        private void OnOpenDatabaseManagementTools(object sender, ExecutedRoutedEventArgs e)
        {
            SharedMethods.OpenDatabaseTools();
        }

        private void OnDebugMonitor(object sender, ExecutedRoutedEventArgs e)
        {
            performanceMonitor.Visibility = performanceMonitor.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
