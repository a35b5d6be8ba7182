namespace Ixnerix.Breezer.Widgets
{
    #region [ Using Derectives ]
    using System;
    using System.Windows;

    using Ixnerix.Shared;
    using Ixnerix.Breezer.AudioKernel;
    using Ixnerix.Breezer.Services;
    #endregion

    /// <summary>
    /// A base window for widgets which sticks to the screen and to other windows
    /// and hides itself instead of closing.
    /// </summary>
    public class WidgetWindow : Window
    {
        #region 
        private StickyWindow stickyWindow;

        #region [ Data members ]
        private bool overrideClosingStrategy = true;

        /// <summary>
        /// It specifies whether this window should override the default closing strategy or not.
        /// </summary>
        public bool OverrideClosingStrategy
        {
            get { return this.overrideClosingStrategy; }
            protected set { this.overrideClosingStrategy = value; }
        }

        /// <summary>
        /// Static, so every widget shares one player; constructing any widget with a player
        /// replaces it for all of them.
        /// </summary>
        private static AudioPlayer player = null;
        /// <summary>
        /// data member used to hold the audio player
        /// </summary>
        protected AudioPlayer Player
        {
            get
            {
                return WidgetWindow.player;
            }
            private set
            {
                WidgetWindow.player = value;
            }
        }

        #endregion

        #region [ Dependency properties ]

        public static readonly DependencyProperty MediaProperty = DependencyProperty.Register("Media",
                      typeof(MediaFile),
                      typeof(WidgetWindow),
                      new UIPropertyMetadata(null, WidgetWindow.MediaChangedCallback)
                                                                        );
        public MediaFile Media
        {
            get { return (MediaFile)this.GetValue(MediaProperty); }
            set { this.SetValue(MediaProperty, value); }
        }

        /// <summary>
        /// Hidden windows skip the refresh here and catch up in ToggleVisibility after Show. Any
        /// exception thrown by SyncUI is swallowed.
        /// </summary>
        private static void MediaChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                WidgetWindow w = (WidgetWindow)obj;

                if (w.IsVisible)
                {
                    w.SyncUI();
                }
            }

            catch (Exception)
            { }
        }
        #endregion
        #endregion

        #region [ Constructors ]
        public WidgetWindow(AudioPlayer player)
            : this()
        {
            this.Player = player;
        }
        public WidgetWindow()
        {
            this.Loaded += new RoutedEventHandler(this.WidgetWindow_Loaded);

            this.ShowInTaskbar = false;
            this.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.UseLayoutRounding = true;

            this.Topmost = false;
            this.MaxWidth = 2000;
            this.MaxHeight = 2000;
        }

        void WidgetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the sticky behaviour and the visibility handler from being
            // attached more than once.
            this.Loaded -= new RoutedEventHandler(this.WidgetWindow_Loaded);
            base.OnSourceInitialized(EventArgs.Empty);

            stickyWindow = new StickyWindow(this);
            stickyWindow.StickOnMove = true;
            stickyWindow.StickOnResize = true;
            stickyWindow.StickToOther = true;
            stickyWindow.StickToScreen = true;

            IsVisibleChanged += WidgetWindow_IsVisibleChanged;
        }

        void WidgetWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any show or hide puts the window back to Normal, so a widget hidden while minimized
            // or maximized reappears at its normal size.
            if(WindowState != System.Windows.WindowState.Normal)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }
        #endregion

        #region [ Public member methods ]
        /// <summary>
        /// Toggles visibility status of the window.
        /// </summary>
        public void ToggleVisibility()
        {
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                this.Hide();
            }

            else
            {
                this.Show();
                // Must follow Show, because media changes made while hidden were not applied.
                this.SyncUI();
            }
        }

        /// <summary>
        /// Overridden to hide the window instead of closing it.
        /// </summary>
        /// <param name="e">A <see cref="System.ComponentModel.CancelEventArgs"/> containing the event data.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // With the override on, closing only hides the window, so the same instance can be
            // shown again and the window is never closed this way. Settings are saved only on this
            // path. A subclass must turn the override off before the window can really close.
            if (this.OverrideClosingStrategy)
            {
                e.Cancel = true;
                this.Hide();
                this.SaveSettings();
            }

            // Runs after Cancel is set, so Closing handlers already see the close as cancelled.
            base.OnClosing(e);
        }

        /// <summary>
        /// Load and set the UI settings.
        /// </summary>
        protected virtual void LoadSettings()
        {
        }

        /// <summary>
        /// Save the given UI settings.
        /// </summary>
        protected virtual void SaveSettings()
        {
        }

        /// <summary>
        /// Sync the UI with the present audio
        /// </summary>
        protected virtual void SyncUI()
        {
        }
        #endregion
    }
}
