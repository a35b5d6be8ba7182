using System.Windows;
using Ixnerix.Breezer;

namespace App
{
    /// <summary>
    /// The window that FolderTreeView's analyze command opens for a folder.
    /// </summary>
    public sealed class FolderAnalysisWindow : Window
    {
        public static readonly DependencyProperty FolderProperty = DependencyProperty.Register("Folder", typeof(string), typeof(FolderAnalysisWindow), new PropertyMetadata(null, OnFolderChanged));

        public FolderAnalysisWindow()
        {
            Width = 400;
            Height = 300;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The licence state as an int (0 trial, 1 activated); 3 when it can't be determined, and
        /// then no analysis runs.
        /// </summary>
        internal static int os()
        {
            return SharedMethods.GetLicenseStatus();
        }

        /// <summary>
        /// The path of the folder to analyze; the title shows it.
        /// </summary>
        public string Folder
        {
            get { return (string)GetValue(FolderProperty); }
            set { SetValue(FolderProperty, value); }
        }

        private static void OnFolderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((FolderAnalysisWindow)sender).Title = (string)e.NewValue;
        }
    }
}
