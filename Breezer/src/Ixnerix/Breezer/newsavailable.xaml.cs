/*
 * Window that exposes a news item's title, content and date as dependency properties for its
 * markup to bind to. The title defaults to an empty string, while the content and date default to
 * null. The date is held as a string, so any formatting is the caller's choice.
 */
using System.Windows;
using System.Windows.Controls;
using Ixnerix.Shared;

namespace Ixnerix.Breezer {
  /// <summary>
  /// Interaction logic for NewsAvailable.xaml
  /// </summary>
  public partial class NewsAvailable : Window {
    public static readonly DependencyProperty NewsTitleProperty = DependencyProperty.Register("NewsTitle", typeof(string), typeof(NewsAvailable), new UIPropertyMetadata(string.Empty));
    public string NewsTitle {
      get { return (string)GetValue(NewsTitleProperty); }
      set { SetValue(NewsTitleProperty, value); }
    }

    /// <summary>
    /// Defaults to null rather than an empty string, unlike NewsTitle, so bindings see no value
    /// until one is set.
    /// </summary>
    public static readonly DependencyProperty NewsContentProperty = DependencyProperty.Register("NewsContent", typeof(string), typeof(NewsAvailable), new UIPropertyMetadata(null));
    public string NewsContent {
      get { return (string)GetValue(NewsContentProperty); }
      set { SetValue(NewsContentProperty, value); }
    }

    public static readonly DependencyProperty NewsDateProperty = DependencyProperty.Register("NewsDate", typeof(string), typeof(NewsAvailable), new UIPropertyMetadata(null));
    public string NewsDate {
      get { return (string)GetValue(NewsDateProperty); }
      set { SetValue(NewsDateProperty, value); }
    }

    public NewsAvailable() {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
    }
  }
}
