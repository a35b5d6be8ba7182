/*
 * Loads the about window's two text boxes from files and wires its two buttons. A failure to read
 * either file is shown as a warning instead of being thrown. The same two looked-up strings are
 * used as file paths for reading and as targets passed to Process.Start by the links button.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public sealed partial class AboutWindow 
    {

        #region Constructors

        public AboutWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void  OnLoaded(object d, RoutedEventArgs e)
        {
            // Detaches itself so the files are read and the buttons hooked only on the first
            // Loaded.
            Loaded -= OnLoaded;
            HookButtons();

            // If the first read throws, the second is skipped and neither text box is set.
            try
            {
                InfoText.Text = File.ReadAllText(StringTable.dz(-1674156460));
                LicenseText.Text = File.ReadAllText(StringTable.dz(-1674156466));

            }
            catch
            {
                ServiceLocator.GetUIService().ShowWarningBox(StringTable.dz(-1674156420));
            }
        }

        #endregion

        #region Private Methods

        private void HookButtons()
        {
            OpenLinksButton.Click += OnOpenLinksClick;
            CloseButton.Click += OnCloseClick;
           
        }

        private void OnOpenLinksClick(object d, RoutedEventArgs e)
        {
            Process.Start(StringTable.dz(-1674156460));
            Process.Start(StringTable.dz(-1674156466));
        }

        private void OnCloseClick(object d, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
