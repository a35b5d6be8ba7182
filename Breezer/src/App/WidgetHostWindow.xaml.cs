/*
 * A WidgetWindow subclass whose _loaded handler calls _initialize, which has no body, so beyond
 * the markup loaded by InitializeComponent it adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

using Ixnerix.Breezer;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Widgets;
using System.Windows.Media.Effects;
namespace App
{
    /// <summary>
    /// Interaction logic for WidgetHostWindow.xaml
    /// </summary>
    public sealed partial class WidgetHostWindow : WidgetWindow
    {
        public WidgetHostWindow()
        {
            this.InitializeComponent();
        }
        void _loaded(object sender, RoutedEventArgs e)
        {
            _initialize();
        }

        void _initialize()
        {
        }

      
    }
}
