/*
 * A WPF logo control whose text colour follows the Theme dependency property, which defaults to
 * Dark. When loaded, it sets its IsBeta flag to true and paints mainText white-smoke for Dark or
 * black for any other theme.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixnerix.Breezer.Controls
{
    public partial class BreezerLogo
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(BreezerLogoTheme), typeof(BreezerLogo), new UIPropertyMetadata(BreezerLogoTheme.Dark));

        public static readonly DependencyProperty IsBetaProperty = DependencyProperty.Register("IsBeta", typeof(bool), typeof(BreezerLogo), new UIPropertyMetadata(false));

        public BreezerLogoTheme Theme
        {
            get { return (BreezerLogoTheme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        public bool IsBeta
        {
            get { return (bool)GetValue(IsBetaProperty); }
            // The setter is private, so IsBeta cannot be set from markup or by callers; the load
            // handler sets it to true on every load.
            private set { SetValue(IsBetaProperty, value); }
        }

        public BreezerLogo()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsBeta = true;

            // Theme is read only here, so changing it after the control has loaded does not
            // repaint the text.
            mainText.Foreground = Theme == BreezerLogoTheme.Dark ? Brushes.WhiteSmoke : Brushes.Black;
        }
    }
}
