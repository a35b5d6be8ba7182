/*
 * Shows a message bar that becomes visible whenever its Message property changes and collapses
 * itself when its text is clicked. The bar never hides on its own, so a message stays on screen
 * until the user clicks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Ixnerix.Shared;

namespace Ixnerix.Breezer.Controls {
  /// <summary>
  /// Interaction logic for InfoBar.xaml
  /// </summary>
  public partial class InfoBar : UserControl {
    /// <summary>
    /// Defaults to an empty string. WPF calls the callback only when the value actually changes, so
    /// setting the same text again after the bar was dismissed does not bring it back.
    /// </summary>
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(InfoBar), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(MessageChangedCallback)));
    public string Message {
      get { return (string)GetValue(MessageProperty); }
      set { SetValue(MessageProperty, value); }
    }
    private static void MessageChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
      InfoBar ib = obj as InfoBar;
      ib.Visibility = Visibility.Visible;
    }

    public InfoBar() {
      InitializeComponent();
    }

    #region Event Handlers
    private void infoBar_Loaded(object sender, RoutedEventArgs e) {
      // Detaches at once so the body runs a single time, even if the control is loaded again.
      Loaded -= infoBar_Loaded;
      
      WireEvents();
    }

    private void WireEvents() { 
    
    }
    /// <summary>
    /// Collapsing frees the bar's layout space. It stays collapsed until Message gets a different
    /// value.
    /// </summary>
    private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e) {
      Visibility = Visibility.Collapsed;
    }
    
    #endregion // Event Handlers
    #region Methods
    #endregion // Methods
  }
}
