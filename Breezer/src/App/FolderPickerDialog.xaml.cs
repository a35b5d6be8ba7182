using Ixnerix.Breezer.Services;
using Ixnerix.Shared.Controls;
using Ixnerix.Shared;
using System.IO;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace App
{
    /// <summary>
    /// Lets the user pick a folder.
    /// </summary>
    public sealed partial class FolderPickerDialog : Window
    {
        /// <summary>
        /// The path of your selection.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(FolderPickerDialog), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Creates a new instance of this window.
        /// </summary>
        public FolderPickerDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The path of your selection.
        /// </summary>
        public string Path
        {
            // Defaults to an empty string, not null, when nothing has been set.
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Takes the folder chosen in the browser as Path and closes with a true result.
        /// </summary>
        private void LocatePath(object sender, RoutedEventArgs e)
        {
            Path = FolderBrowser.SelectedPath;
            DialogResult = true;
        }
    }
}
