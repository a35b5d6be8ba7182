namespace App
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Seek slider whose integer Position is a dependency property. Every change to it re-runs the
    /// base panel's RefreshMedia, so a binding that updates it often triggers a refresh each time.
    /// </summary>
    public class SeekSlider : MediaPanel

    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeekSlider"/> class.
        /// </summary>
        public SeekSlider()
        {
            // The horizontal resize cursor signals that the slider is dragged left and right.
            this.Cursor = Cursors.SizeWE;
        }

        /// <summary>
        /// PositionProperty
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(int), typeof(SeekSlider), new UIPropertyMetadata(0, OnPositionChanged));

        /// <summary>
        /// GetOffset
        /// </summary>
        public virtual double GetOffset()
        {
            // The base class adds no offset. Subclasses may override this to supply one.
            return 0;
        }

        /// <summary>
        /// GetPadding
        /// </summary>
        public virtual Thickness GetPadding()
        {
            return Padding;
        }

        /// <summary>
        /// SetPadding
        /// </summary>
        public virtual void SetPadding(Thickness value)
        {
            Padding = value;
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Called when [position changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeekSlider)d).RefreshMedia();
        }
    }

}
