using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnerix.Shared.Controls
{
    /// <summary>
    /// A text box for search text. Enter raises <see cref="Search"/>; Escape clears the text and
    /// raises <see cref="CancelSearch"/>. While empty and without focus it shows
    /// <see cref="LabelText"/>.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        /// <summary>
        /// The event bubbles, so a parent can handle Search from any search box inside it.
        /// </summary>
        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public static readonly RoutedEvent CancelSearchEvent =
            EventManager.RegisterRoutedEvent("CancelSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        /// <summary>
        /// Changing LabelText refreshes the hint at once.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(SearchTextBox),
                new UIPropertyMetadata(string.Empty, (d, e) => ((SearchTextBox)d).UpdateLabel()));

        /// <summary>
        /// The hint is not a child control. This TextBlock is painted as the box's background
        /// through a VisualBrush.
        /// </summary>
        private readonly TextBlock label = new TextBlock { Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) };
        /// <summary>
        /// Holds the caller's background while the hint replaces it. Null means the hint is not
        /// showing.
        /// </summary>
        private Brush background;

        public SearchTextBox()
        {
            // Focus changes and loading change whether the hint shows even though the text stays
            // the same.
            this.GotKeyboardFocus += (sender, e) => this.UpdateLabel();
            this.LostKeyboardFocus += (sender, e) => this.UpdateLabel();
            this.Loaded += (sender, e) => this.UpdateLabel();
        }

        public event RoutedEventHandler Search
        {
            add { this.AddHandler(SearchEvent, value); }
            remove { this.RemoveHandler(SearchEvent, value); }
        }

        public event RoutedEventHandler CancelSearch
        {
            add { this.AddHandler(CancelSearchEvent, value); }
            remove { this.RemoveHandler(CancelSearchEvent, value); }
        }

        /// <summary>
        /// The hint shown in the empty box, such as what the search looks through.
        /// </summary>
        public string LabelText
        {
            get { return (string)this.GetValue(LabelTextProperty); }
            set { this.SetValue(LabelTextProperty, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marked handled so the key press does not reach the base TextBox.
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(SearchEvent, this));
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // Clearing the text raises TextChanged first, which updates the hint, before
                // CancelSearch fires.
                this.Text = string.Empty;
                this.RaiseEvent(new RoutedEventArgs(CancelSearchEvent, this));
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.UpdateLabel();
        }

        private void UpdateLabel()
        {
            // The hint needs empty text, no keyboard focus and a non-empty LabelText.
            bool showLabel = string.IsNullOrEmpty(this.Text) && !this.IsKeyboardFocused && !string.IsNullOrEmpty(this.LabelText);

            if (showLabel)
            {
                // Saved only the first time, so repeated refreshes while the hint shows never
                // overwrite the original with the hint brush.
                if (this.background == null)
                {
                    this.background = this.Background;
                }

                this.label.Text = this.LabelText;
                this.Background = new VisualBrush(this.label) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left };
            }
            else if (this.background != null)
            {
                this.Background = this.background;
                // Cleared so the next time the hint shows, the current background is saved again.
                this.background = null;
            }
        }
    }
}
