/*
 * Shows a dismissible banner with a message and, optionally, a clickable link. Assigning a message
 * makes the banner visible. Clicking the border or the action button collapses it. Clicking the
 * hyperlink passes Link to Process.Start, and any failure is reported through the UI service.
 * ShowLink builds on ShowMessage and then marks the link as present.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Ixnerix.Breezer.Services;

namespace App
{
    public sealed partial class MessageBanner : UserControl
    {
        public MessageBanner()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// All three properties have private setters, so only ShowMessage and ShowLink change them
        /// from outside the control.
        /// </summary>
        public static readonly DependencyProperty LinkProperty = DependencyProperty.Register("Link", typeof(string), typeof(MessageBanner), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty HasLinkProperty = DependencyProperty.Register("HasLink", typeof(bool), typeof(MessageBanner), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(MessageBanner), new UIPropertyMetadata(string.Empty, OnMessageDepPropChanged));

        public string Link
        {
            get => (string)GetValue(LinkProperty);
            private set => SetValue(LinkProperty, value);
        }

        public bool HasLink
        {
            get => (bool)GetValue(HasLinkProperty);
            private set => SetValue(HasLinkProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            private set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// WPF runs this callback only when Message actually changes value. Repeating the same
        /// message relies on ShowMessage setting Visibility itself.
        /// </summary>
        private static void OnMessageDepPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var messageBar = d as MessageBanner;
            if (messageBar != null)
                messageBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Detaches itself so the click and mouse-down handlers are attached only once.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            Initialize();
        }

        private void Initialize()
        {
            LinkHyperlink.Click += OnLinkOpen;
            ActionButton.Click += OnClose;
            BannerBorder.MouseDown += OnMouseDown;
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnLinkOpen(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from starting the link is caught and shown to the user through the
                // UI service, together with the link that failed.
                Process.Start(Link);
            }
            catch
            {
                ServiceLocator.GetUIService().ShowUIError("There are no network links or applications available to open the search results.", Link);
            }
        }

        private void OnMouseButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ShowMessage resets HasLink to false, so HasLink must be set to true after that call. An
        /// empty or null linkText falls back to "Click here to open".
        /// </summary>
        public void ShowLink(string message, string link, string linkText)
        {
            ShowMessage(message);
            Link = link;
            HasLink = true;
            if (!string.IsNullOrEmpty(linkText))
                MessageText.Text = linkText;
            else
                MessageText.Text = "Click here to open";
        }

        public void ShowMessage(string message)
        {
            Message = message;
            HasLink = false;
            // Makes the banner visible directly, because the Message callback does not fire when
            // the same text is shown again.
            Visibility = Visibility.Visible;
        }

        private void Close()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
