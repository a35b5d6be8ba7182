/*
 * Shows one Annotation as a marker on a seek slider. The annotation is stored both as a dependency
 * property and as the DataContext. The marker reports its own width as its offset and its border
 * margin as its padding. Clicking the marker opens a modal editor for that annotation.
 */
namespace App {
    using Ixnerix.Breezer.AudioKernel;
    using Ixnerix.Breezer.Services;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public sealed partial class AnnotationMarker : SeekSlider {
        public static readonly DependencyProperty AnnotationProperty = DependencyProperty.Register(StringTable.dz(-1674181934), typeof(Annotation), typeof(AnnotationMarker), new UIPropertyMetadata(null));

        /// <summary>
        /// Setting the annotation as DataContext lets bindings inside the marker's markup resolve
        /// against it directly.
        /// </summary>
        public AnnotationMarker(Annotation d) {
            InitializeComponent();
            Annotation = d;
            DataContext = d;
        }

        public override double GetOffset() {
            return ActualWidth;
        }

        public override Thickness GetPadding() {
            return AnnotationBorder.Margin;
        }

        public override void SetPadding(Thickness d) {
            AnnotationBorder.Margin = d;
        }

        public Annotation Annotation {
            get {
                return (Annotation)GetValue(AnnotationProperty);
            }
            set {
                SetValue(AnnotationProperty, value);
            }
        }

        private void OnLoaded(object d, RoutedEventArgs e) {
            // Removing the handler first means the mouse hook is added only once, even if Loaded
            // fires again after the control is re-parented.
            Loaded -= OnLoaded;
            HookEvents();
        }

        private void HookEvents() {
            AnnotationBorder.MouseUp += OnBorderMouseUp;
        }

        private void OnBorderMouseUp(object d, MouseButtonEventArgs e) {
            // The editor instance comes from the UI service and gets this marker's annotation
            // before ShowDialog blocks until the editor is closed.
            AnnotationEditor instance = ServiceLocator.GetUIService().GetWidgetInstance<AnnotationEditor>();
            instance.Annotation = Annotation;
            instance.ShowDialog();
        }

        protected override void RefreshMedia() {
        }
    }
}
