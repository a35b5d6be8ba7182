namespace Ixnerix.Breezer.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A row of RatingItem stars. Value is the 1-based count of selected stars, 0 for none.
    /// </summary>
    public class Rating : ItemsControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(float), typeof(Rating),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RatingItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RatingItem;
        }

        /// <summary>
        /// Highlights the stars up to and including the given one.
        /// </summary>
        internal void HighlightItems(RatingItem item)
        {
            int index = ItemContainerGenerator.IndexFromContainer(item);
            for (int i = 0; i < Items.Count; i++)
            {
                var container = ItemContainerGenerator.ContainerFromIndex(i) as RatingItem;
                if (container != null)
                {
                    container.Highlight(i <= index);
                }
            }
        }

        /// <summary>
        /// Selects the stars up to and including the given one.
        /// </summary>
        internal void SelectItems(RatingItem item)
        {
            Value = ItemContainerGenerator.IndexFromContainer(item) + 1;
        }

        internal void DeselectItems(RatingItem item)
        {
            Value = 0f;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rating = (Rating)d;
            for (int i = 0; i < rating.Items.Count; i++)
            {
                var container = rating.ItemContainerGenerator.ContainerFromIndex(i) as RatingItem;
                if (container != null)
                {
                    container.IsSelected = i < (float)e.NewValue;
                }
            }
        }
    }
}
