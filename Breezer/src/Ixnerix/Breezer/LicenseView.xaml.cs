/*
 * Shows the text of CommercialLicense.txt, resolved against the current directory, in a window
 * with a close button.
 */
using System.IO;
using System.Windows;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer
{
	public partial class LicenseView
	{
		public LicenseView()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WireEvents();

			try
			{
				// Any read failure, such as a missing file, shows a message and leaves the text
				// box empty.
				textBox.Text = File.ReadAllText("CommercialLicense.txt");
			}
			catch
			{
				MessageBox.Show("Can not read the license file. An error has occurred.", ServiceBase.Settings.ProductName);
			}
		}

		private void WireEvents()
		{
			closeButton.Click += closeButton_Click;
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
