/*
 * Gathers the application's user-facing feedback in one place: a single registered banner for
 * short messages, message boxes titled with the product name, the workspace title, cached widget
 * windows and tips that are shown once. Banner messages are queued to the dispatcher, and one
 * shared timer hides the banner afterwards. Until RegisterInfoBar has been called, every banner
 * message, and so every ShowUIError and ShowTip, is silently dropped.
 */
namespace Ixnerix.Breezer.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;
    using global::App;
    using Ixnerix.Breezer.Settings;
    using Ixnerix.Breezer.Widgets;
    using Ixnerix.Shared;
    using Ixnerix.Shared.Licensing;

    #region UIService

    public sealed class UIService : ServiceBase
    {
        public UIService(Context context)
            : base(context)
        {
            // Created but not started here; each banner message sets the interval and starts it.
            this.infoBarHideTimer = new DispatcherTimer();
            this.infoBarHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            this.infoBarHideTimer.Tick += new EventHandler(this.infoBarHideTimer_Tick);

            this.Initialized = true;
        }

        private MessageBanner infoBar;
        private DispatcherTimer infoBarHideTimer;
        /// <summary>
        /// Delay in milliseconds used by ShowUIError and ShowTip, longer than the 4000 ms default
        /// of ShowInfoBarMessage.
        /// </summary>
        private int defaultMessageDelay = 10000;
        /// <summary>
        /// One window per widget type, created on first request and reused afterwards.
        /// </summary>
        private Dictionary<Type, WidgetWindow> widgets = new Dictionary<Type, WidgetWindow>();

        public Ixnerix.Breezer.Workspace MainWindow
        {
            get { return Ixnerix.Breezer.Workspace.Instance; }
        }

        public void RegisterInfoBar(MessageBanner infoBar)
        {
            this.infoBar = infoBar;
        }

        private void infoBarHideTimer_Tick(object sender, EventArgs e)
        {
            // Hidden rather than Collapsed, so the banner keeps its layout space and the
            // surrounding layout does not shift.
            infoBar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Unless overrideDefaultTitle is set, the title is put into the branding format; with the
        /// default "{0} - Ixnerix Breezer", "clip.mp4" becomes "clip.mp4 - Ixnerix Breezer".
        /// </summary>
        public void SetWorkspaceTitleBar(string title, bool overrideDefaultTitle = false)
        {
            if (overrideDefaultTitle)
            {
                Ixnerix.Breezer.Workspace.Instance.Title = title;
                return;
            }

            Ixnerix.Breezer.Workspace.Instance.Title = string.Format(Context.BrandingOptions.MainWindowTitleString, title);
        }

        public void ShowInfoBarMessage(string message, int fadeOutMilliseconds = 4000)
        {
            if (infoBar == null) return;

            // Display is queued at Background priority, but the hide countdown starts right away,
            // so the banner can stay visible slightly less than the requested time.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
            {
                infoBar.ShowMessage(message);
            }));

            // Stopping before starting restarts the countdown, so the newest message decides when
            // the banner hides: a 4000 ms message shown 3 s after a 10000 ms one hides the banner
            // 4 s after the second call.
            infoBarHideTimer.Stop();
            infoBarHideTimer.Interval = TimeSpan.FromMilliseconds(fadeOutMilliseconds);
            infoBarHideTimer.Start();
        }

        public void ShowInfoBarLink(string message, string linkUri, int fadeOutMilliseconds = 8000, string linkText = null)
        {
            if (infoBar == null) return;

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
            {
                infoBar.ShowLink(message, linkUri, linkText);
            }));

            infoBarHideTimer.Stop();
            infoBarHideTimer.Interval = TimeSpan.FromMilliseconds(fadeOutMilliseconds);
            infoBarHideTimer.Start();
        }

        public bool AskForConfirmation(string message, params object[] args)
        {
            // The message is a composite format string, so literal braces must be doubled even
            // when no args are passed. Only an explicit No returns false.
            if (MessageBox.Show(string.Format(message, args), Context.BrandingOptions.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return false;
            }

            return true;
        }

        public void ShowInfoBox(string message, params object[] args)
        {
            var result = MessageBox.Show(string.Format(message, args), Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowWarningBox(string message, params object[] args)
        {
            var result = MessageBox.Show(string.Format(message, args), Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowErrorBox(string message)
        {
            var result = MessageBox.Show(message, Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowErrorBox(string message, Exception ex)
        {
            // License violations show only their own message, even when an inner exception is
            // present.
            if (ex is AppLicenseViolationException)
            {
                MessageBox.Show(message + "\r\nDetails: " + ex.Message, Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only one level of inner exception is reported. ex must not be null, since its
            // InnerException is read here.
            if (ex.InnerException != null)
            {
                MessageBox.Show(message + "\r\nDetails: " + ex.Message + "\r\nInner exception: " + ex.InnerException.Message,
                    Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(message + "\r\nDetails: " + ex.Message, Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void ShowUIError(string infoBarMessage, params object[] args)
        {
            // The text is formatted with args, then shown for defaultMessageDelay.
            ServiceLocator.GetUIService().ShowInfoBarMessage(string.Format(infoBarMessage, args), this.defaultMessageDelay);
        }

        public void ShowUIError(string infoBarMessage, int timeout, params object[] args)
        {
            ServiceLocator.GetUIService().ShowInfoBarMessage(string.Format(infoBarMessage, args), timeout);
        }

        public void ShowUIError(string infoBarMessage, string shortCaption = "An error has occurred")
        {
            // Unlike the other overloads, the text is not formatted, and the short caption also
            // goes to the workspace status bar.
            ServiceLocator.GetUIService().ShowInfoBarMessage(infoBarMessage, this.defaultMessageDelay);
            Workspace.ShowStatusMessage(shortCaption);
        }

        public T GetWidgetInstance<T>() where T : WidgetWindow
        {
            if (!widgets.ContainsKey(typeof(T)))
            {
                // The widget is built through a constructor that takes Context.Player, so every
                // widget type needs one; otherwise construction throws, and ToggleWidgetVisibility
                // turns that into a banner error.
                widgets.Add(typeof(T), Activator.CreateInstance(typeof(T), new object[] { Context.Player }) as WidgetWindow);

                // bound to current media file watcher
                Binding binding = new Binding();
                // Binds the widget's Media to the context's current file, so a cached widget
                // follows file changes.
                binding.Source = ServiceLocator.GetContext();
                binding.Path = new PropertyPath(Context.CurrentFileProperty);

                widgets[typeof(T)].SetBinding(WidgetWindow.MediaProperty, binding);
            }

            WidgetWindow widget = widgets[typeof(T)];
            // Owner is set again on every call, not only at creation.
            widget.Owner = MainWindow;
            return (T)widget;
        }

        public void ToggleWidgetVisibility<T>() where T : WidgetWindow
        {
            try
            {
                T widget = GetWidgetInstance<T>();

                // Showing also brings the widget up to the media that changed while it was hidden.
                widget.ToggleVisibility();
            }
            catch
            {
                // Passing two strings selects the caption overload, so the status bar also shows
                // the caption.
                ServiceLocator.GetUIService().ShowUIError("Cannot display the widget window right now.", "Widget loading problem");
            }
        }

        public void ShowTip(string message)
        {
            // Tips are remembered by the MD5 hash of their text, so identical text is shown only
            // once, while any change in wording counts as a new tip.
            string messageHash = AppHelpers.ComputeMd5Hash(message);
            if (Context.Settings.ShownTips.Contains(messageHash)) return;

            ServiceLocator.GetUIService().ShowInfoBarMessage("TIP: " + message, this.defaultMessageDelay);
            Context.Settings.ShownTips.Add(messageHash);
        }
    }

    #endregion
}
