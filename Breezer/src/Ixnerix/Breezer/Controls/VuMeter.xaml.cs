/*
 * Two-channel level meter control whose left and right readings are float dependency properties,
 * so they can be bound or styled; both default to 0.
 */
namespace Ixnerix.Breezer.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Shared;

    public partial class VuMeter : UserControl
    {
        /// <summary>
        /// Registered as float, so a boxed double or int passed to SetValue is rejected at runtime.
        /// </summary>
        public static readonly DependencyProperty RightValueProperty = DependencyProperty.Register(
            "RightValue", typeof(float), typeof(VuMeter), new UIPropertyMetadata(0.0f));

        public static readonly DependencyProperty LeftValueProperty = DependencyProperty.Register(
            "LeftValue", typeof(float), typeof(VuMeter), new UIPropertyMetadata(0.0f));

        public float RightValue
        {
            get { return (float)GetValue(RightValueProperty); }
            set { SetValue(RightValueProperty, value); }
        }

        public float LeftValue
        {
            get { return (float)GetValue(LeftValueProperty); }
            set { SetValue(LeftValueProperty, value); }
        }

        public VuMeter()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(
            object sender,
            RoutedEventArgs e)
        {
            // In design mode it returns before unsubscribing, so only at runtime does the handler
            // detach after its first run.
            if (DesignerDetector.IsDesignMode) return;

            Loaded -= UserControl_Loaded;
        }
    }
}
