/*
 * Lets the user pick and save the audio output driver and other settings held in
 * ServiceBase.Settings. The constructor fills the ASIO driver list, and the Loaded handler checks
 * the box that matches the stored AudioDriver string. The OK handler writes the chosen driver
 * back, resets the player when the driver changed, applies the WASPI and DirectSound rules, then
 * saves and closes. Cancel reloads the stored settings instead. The other buttons handle search
 * history, ClickOnce updates, the license and diagnostics.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Automation.Peers;
using NAudio.Wave;
using Ixnerix.Breezer.Services;



namespace Ixnerix.Breezer
{
	public partial class Options : Window
	{
		public Options()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			if (Context.AsioDrivers.Length == 0)
			{
				// With no ASIO driver installed, the combo gets a single text item instead of a
				// driver list, and the note about ASIO becomes visible.
				asioDriversCombo.Items.Add("No driver found");
				asioForAllNote.Visibility = Visibility.Visible;
			}
			else
			{
				asioDriversCombo.ItemsSource = Context.AsioDrivers;
				// The last used driver is selected again only if it is still installed; otherwise
				// the first driver is selected, so the combo never starts with no selection when
				// drivers exist.
				if (asioDriversCombo.Items.Contains(ServiceBase.Settings.LastAsioDriverUsed))
					asioDriversCombo.SelectedItem = (string)ServiceBase.Settings.LastAsioDriverUsed;
				else
					asioDriversCombo.SelectedIndex = 0;
			}
			useAsioCheck.IsEnabled = false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The ASIO and WASPI boxes are disabled, but a stored "ASIO" or "WASPI" value still
			// shows as checked below.
			useAsioCheck.IsEnabled = false;
			useWaspiCheck.IsEnabled = false;
			// The stored value must match one of these four exact strings; any other value leaves
			// every box as the markup sets it.
			switch (ServiceBase.Settings.AudioDriver)
			{
				case "ASIO": useAsioCheck.IsChecked = true; break;
				case "WaveOut": useWaveOutCheck.IsChecked = true; break;
				case "WASPI": useWaspiCheck.IsChecked = true; break;
				case "DirectSound": useDirectSoundCheck.IsChecked = true; break;
			}
		}

		private void OpenAsioControlPanel(object sender, RoutedEventArgs e)
		{
			try
			{
				// The driver is opened only for the control panel call and disposed by the using
				// block; any exception from opening it or showing the panel goes to an error box.
				using (AsioOut asioOut = new AsioOut(asioDriversCombo.SelectedItem as string))
					asioOut.ShowControlPanel();
			}
			catch (Exception ex) { SharedFunctions.ShowErrorBox("Can not open the ASIO driver control panel. " + ex.Message); }
		}

		/// <summary>
		/// I verify the performance settings and I save them.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// The previous driver is kept so the player is reset only when the stored value really
			// changes.
			string audioDriver = ServiceBase.Settings.AudioDriver;

			// The first checked box in the order ASIO, DirectSound, WaveOut, WASPI wins; if none
			// is checked, AudioDriver keeps its old value. LastAsioDriverUsed is written only when
			// ASIO is chosen.
			if (useAsioCheck.IsChecked == true && useAsioCheck.IsChecked == true)
			{
				ServiceBase.Settings.AudioDriver = "ASIO";
				ServiceBase.Settings.LastAsioDriverUsed = asioDriversCombo.SelectedItem as string;
			}
			else if (useDirectSoundCheck.IsChecked == true && useDirectSoundCheck.IsChecked == true)
				ServiceBase.Settings.AudioDriver = "DirectSound";
			else if (useWaveOutCheck.IsChecked == true && useWaveOutCheck.IsChecked == true)
				ServiceBase.Settings.AudioDriver = "WaveOut";
			else if (useWaspiCheck.IsChecked == true && useWaspiCheck.IsChecked == true)
				ServiceBase.Settings.AudioDriver = "WASPI";

			if (audioDriver != ServiceBase.Settings.AudioDriver)
			{
				MessageBox.Show("The changes you made to the audio stack requires a software driver reset which is not supported by every sound output device. If you experience any issue with playback try to restart Breezer.",
					ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Question);
				// The player reset runs after the user dismisses the message.
				Workspace.Player.TryReset();
			}
			// The driver has already been stored at this point. Answering Yes only unchecks the
			// exclusive box, and this happens before Save.
			if (useWaspiCheck.IsChecked == true && useWaspiCheck.IsChecked == true && takeWaspiExclusively.IsChecked == true && takeWaspiExclusively.IsChecked == true)
			{
				if (MessageBox.Show("Warning: using Waspi driver exclusively means that no other program can play or record sounds and is a scenario not supported by Ixnerix Software. Do you want to revert the driver to 'Shared Mode'?",
					ServiceBase.Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					takeWaspiExclusively.IsChecked = false;
				else
					takeWaspiExclusively.IsChecked = true;
			}

			// The check reads the stored driver, so it applies whenever DirectSound is in use. A
			// latency of 10 becomes 20, while exactly 20 is kept.
			if (ServiceBase.Settings.AudioDriver == "DirectSound" && ServiceBase.Settings.RequestedLatency < 20)
			{
				MessageBox.Show("When using direct sound output a latency < 20ms is not allowed", ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				ServiceBase.Settings.RequestedLatency = 20;
			}

			// Saving happens before closing; Cancel reloads the settings instead.
			ServiceBase.Settings.Save();
			Close();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			// Reload throws away any in-memory settings changes that were not saved, then the
			// window closes.
			ServiceBase.Settings.Reload();
			Close();
		}

		private void openExecutableFilePath_Click(object sender, RoutedEventArgs e)
		{
			// Opens the process's current working directory in the shell.
			System.Diagnostics.Process.Start(Environment.CurrentDirectory);
		}

		private void crashProgram_Click(object sender, RoutedEventArgs e)
		{
			MessageBox.Show("The application will now crash. Those function was designed to test the program error-reporting feature.", ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);

			// The exception is thrown on purpose, and the handler does not catch it, so it reaches
			// the application's error reporting.
			throw new ApplicationException("Simulated crash...");
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			// The history is cleared and saved at once, whether or not the window is later closed
			// with OK or Cancel.
			ServiceBase.Settings.RecentSearches.Clear();
			ServiceBase.Settings.Save();

			MessageBox.Show("Search history cleared.", ServiceBase.Settings.ProductName);
		}

		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			InstallUpdateSyncWithInfo();
		}

		// http://msdn.microsoft.com/en-us/library/ms752313.aspx#How_to__Check_to_See_if_an_Update_is_Required
		// http://msdn.microsoft.com/en-US/library/ms752313.aspx
		private void InstallUpdateSyncWithInfo()
		{
			System.Deployment.Application.UpdateCheckInfo info = null;

			// Only a network-deployed ClickOnce install can check for updates; any other install
			// gets an error box.
			if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
			{
				System.Deployment.Application.ApplicationDeployment ad =
					System.Deployment.Application.ApplicationDeployment.CurrentDeployment;

				// Each catch shows a message and returns, so info is never null after this block.
				try
				{
					info = ad.CheckForDetailedUpdate();

				}
				catch (System.Deployment.Application.DeploymentDownloadException dde)
				{
					MessageBox.Show(
						"The new version of Ixnerix Breezer cannot be downloaded at this time. Please check your network connection, or try again later. " + dde.Message, ServiceBase.Settings.ProductName);
					return;
				}
				catch (System.Deployment.Application.InvalidDeploymentException ide)
				{
					MessageBox.Show(
						"Cannot check for a new version of the application. The Breezer installation is corrupt. Please redeploy the application and try again. " + ide.Message, ServiceBase.Settings.ProductName);
					return;
				}
				catch (InvalidOperationException ioe)
				{
					MessageBox.Show(
						"This application cannot be updated. It is likely not a ClickOnce application. " + ioe.Message, ServiceBase.Settings.ProductName);
					return;
				}
				catch (Exception exception)
				{
					MessageBox.Show("Can not check for updates. " + exception.Message, ServiceBase.Settings.ProductName);
					return;
				}

				if (info.UpdateAvailable)
				{
					Boolean doUpdate = true;

					// An optional update asks the user first. A required update is announced and
					// then installed without asking.
					if (!info.IsUpdateRequired)
					{
						MessageBoxResult dr = MessageBox.Show(
							"An update is available. Would you like to update the application now?",
							ServiceBase.Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);

						if (dr == MessageBoxResult.No)
							doUpdate = false;
					}
					else
					{
						MessageBox.Show("This application has detected a mandatory update from your current " +
							"version to version " + info.MinimumRequiredVersion + ". The application will now install the update. After you need to restart MANUALLY the program.", ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}

					if (doUpdate)
					{
						try
						{
							// Update downloads and installs synchronously. The application then
							// shuts down and runs the new version at its next launch.
							ad.Update();
							MessageBox.Show("The application has been upgraded, and will now close. Next time you lauch Breezer you'll have the updated version.", ServiceBase.Settings.ProductName);
							// I close
							Application.Current.Shutdown();
						}
						catch (System.Deployment.Application.DeploymentDownloadException dde)
						{
							// Only download failures are caught here; other exceptions from Update
							// leave this handler.
							SharedFunctions.ShowErrorBox(
								"Cannot install the latest version of Ixnerix Breezer. Please check your network connection, or try again later. " + dde.Message);
						}
					}
				}
				else
				{
					MessageBox.Show("No update available.", ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
			else SharedFunctions.ShowErrorBox("Breezer can check for updates only if you installed it with the online installer.");
		}

		private void Button_Click_4(object sender, RoutedEventArgs e)
		{
			LicenseView lv = new LicenseView();
			lv.ShowDialog();
		}

		private void Button_Click_5(object sender, RoutedEventArgs e)
		{
			SharedFunctions.GenerateDebugStream();
		}

		private void Button_Click_6(object sender, RoutedEventArgs e)
		{
			// The options window is hidden while CheckLicense runs and shown again after it
			// returns.
			this.Hide();
			SharedFunctions.CheckLicense(true);
			this.Show();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(((Hyperlink)sender).NavigateUri.ToString());
		}

		private void useWaspiCheck_Checked(object sender, RoutedEventArgs e)
		{
			// A major version below 6 is older than Windows Vista. On such a system the WASPI
			// choice is replaced by checking DirectSound.
			if (Environment.OSVersion.Version.Major < 6)
			{
				SharedFunctions.ShowErrorBox("WASPI is supported only on Windows Vista and above. Now I fall back to DirectSound.");
				useDirectSoundCheck.IsChecked = true;
			}
		}
	}
}
