/*
 * Makes each item of a Rating control react to mouse and keyboard by looking up the Rating that
 * generated it and calling that control's highlight, select and deselect methods. Hovering
 * highlights, a left click selects or clears, a double click or Escape deselects, and Space or
 * Return selects. Each handler marks its event handled and then still runs the ComboBoxItem base
 * handler. When the item is not inside a Rating, only the base handler runs.
 */
namespace Ixnerix.Breezer.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    [ContentProperty("Content")]
    public class RatingItem : ComboBoxItem
    {
        static RatingItem()
        {
            // Points the default style key at this type so that a theme style keyed by RatingItem
            // is used rather than the ComboBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
        }

        /// <summary>
        /// Called when [mouse enter].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            e.Handled = true;

            var rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;
            if (rating != null)
            {
                rating.HighlightItems(this);
            }
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// The on mouse left button down.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;

            var rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;
            if (rating != null)
            {
                // A click on the item whose one-based position equals the current value clears the
                // rating: with Value 3, clicking the item at index 2 sets Value to 0, while
                // clicking the item at index 4 passes it to SelectItems.
                if (rating.Value - 1f == rating.Items.IndexOf(this))
                {
                    rating.Value = 0f;
                }
                else
                {
                    rating.SelectItems(this);
                }
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// The on mouse double click.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            e.Handled = true;

            var rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;
            if (rating != null)
            {
                rating.DeselectItems(this);
            }

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// The on key down.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys pressed with any modifier such as Shift or Ctrl are left unhandled and go
            // straight to the base handler.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                bool isSelected = e.Key == Key.Space || e.Key == Key.Return || e.Key == Key.Return;
                bool isDeselected = e.Key == Key.Escape;
                // Only Space, Return and Escape are handled here; any other key falls through
                // unhandled.
                e.Handled = isSelected || isDeselected;

                if (e.Handled)
                {
                    var rating = ItemsControl.ItemsControlFromItemContainer(this) as Rating;
                    if (rating != null)
                    {
                        if (isSelected)
                        {
                            rating.SelectItems(this);
                        }
                        else
                        {
                            rating.DeselectItems(this);
                        }
                    }
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// The highlight.
        /// </summary>
        /// <param name="p">
        /// The p.
        /// </param>
        internal void Highlight(bool p)
        {
            // IsHighlighted has a protected setter on ComboBoxItem, so this internal method lets
            // the Rating set it.
            IsHighlighted = p;
        }
    }
}
