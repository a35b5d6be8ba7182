/*
 * Checks a web gateway for a newer build of the product, shows its notes and size, and downloads
 * the installer into the user's Downloads folder. Every gateway conversation starts with GetAuth,
 * which receives an encrypted serial, owner, machine name and UTC time and returns a token kept in
 * a static field for later calls. CheckForUpdates runs InitiateUpdate on a single lazily built
 * form. An Update Now click then asks for the download address and fetches the file with
 * WebClient, reporting progress through UpdateStatus. Closing only hides the form, so the same
 * instance is reused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows.Forms;
using Ixnerix.Shared.Licensing.IxnerixWebGateway;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Public user interface for Updater
	/// </summary>
	public partial class Updater : Form
	{
		/// <summary>
		/// Guid for the Downloads folder
		/// </summary>
		static class KnownFolders
		{
			/// <summary>
			/// Downloads folder GUID
			/// </summary>
			public static readonly Guid KnownFolderId = new Guid("{374DE290-123F-4565-9164-39C4925E467B}");
		}
		/// <summary>
		/// Asks the shell for a known folder's path; flags 0 and a zero token request the current
		/// user's folder.
		/// </summary>
		[DllImport("shell32.dll", CharSet=CharSet.Unicode)]
        static extern int SHGetKnownFolderPath(
			[MarshalAs(UnmanagedType.LPStruct)]Guid rfid,
			uint dwFlags,
			IntPtr hToken,
			out string pszPath
		);
		/// <summary>
		/// Token from the most recent GetAuth call; HasUpdate, GetUpdateInfo and InitiateUpdate
		/// each overwrite it, and UpdateNowClick reads it, so a check must run before Update Now.
		/// </summary>
		private static string _tokenId;
		private static Updater _instance;
		/// <summary>
		/// Full path of the file being downloaded, shown to the user once the download completes.
		/// </summary>
		private static string _downloadPath;
		/// <summary>
		/// Guards CheckForUpdates against re-entry; cleared in InitiateUpdate's finally block and
		/// again when the form closes.
		/// </summary>
		private static bool _isInUse;
		private string _path = string.Empty;

		/// <summary>
		/// The static calls (HasUpdate, GetUpdateInfo) need no window; the single shared form is
		/// built by the first GetInstance call.
		/// </summary>
		static Updater()
		{
			_tokenId = string.Empty;
			_downloadPath = string.Empty;
			_isInUse = false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private Updater()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the form on first use and returns the same instance afterwards; ClosingForm
		/// cancels every close, so closing never disposes it.
		/// </summary>
		internal static Updater GetInstance()
		{
			if (_instance == null)
				_instance = new Updater();
			return _instance;
		}

		/// <summary>
		/// Checks the gateway for an update and, when the user agrees, shows the window that
		/// downloads it. A check already running is not started again.
		/// </summary>
		public static void CheckForUpdates(bool startMinimized)
		{
			if (_isInUse) return;
			_isInUse = true;
			Updater.GetInstance().InitiateUpdate(startMinimized);
		}

		private void LoadForm(object sender, EventArgs e)
		{
			// Removing the handler first means TrySetup runs once per form, so reopening the
			// hidden form never attaches the button and closing handlers twice.
			this.Load -= new EventHandler(this.LoadForm);
			this.TrySetup();
		}

		private void TrySetup()
		{
			this.FormClosing +=new FormClosingEventHandler(this.ClosingForm);
			this.Shown += new EventHandler(this.UpdaterShown);
			this._OkButton.Click += new EventHandler(this.UpdateNowClick);
			this._cancelButton.Click += new EventHandler(this.CancelClick);
		}

		/// <summary>
		/// BUTTON: closes the window, which ClosingForm only hides
		/// </summary>
		private void CancelClick(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// BUTTON: asks the gateway where the update is and downloads it
		/// </summary>
		private void UpdateNowClick(object sender, EventArgs e)
		{
			// Disabled so a second click cannot start another download. This client's binding
			// lacks the 8-second open timeout used by the check methods.
			_OkButton.Enabled = false;
			var gateway = new GatewaySoapClient(
				new BasicHttpBinding { Security = new BasicHttpSecurity { Mode = Settings.GatewaySecurityMode }, MaxReceivedMessageSize = 33554432 },
				new EndpointAddress(Settings.GatewayAddress)
			);
			// The token comes from the GetAuth call made during InitiateUpdate.
			this.DownloadUpdate(gateway.GetUpdateUri(_tokenId, License.ProductName));
		}

		private void UpdaterShown(object sender, EventArgs e)
		{
			// Forces a repaint so OnPaintBackground draws the gradient once the window is visible.
			this.Invalidate();
		}

		private void ClosingForm(object sender, FormClosingEventArgs e)
		{
			// Every close is cancelled and the form only hidden, keeping the shared instance alive
			// for the next check.
			e.Cancel = true;

			if (_worker.IsBusy)
			{
				// Answering No leaves the form open with the close still cancelled; Yes asks the
				// worker to cancel and hides the form.
				if (MessageBox.Show(
					"The update is still in progress.\nAre you sure you want to quit?",
					"Ixnerix Software Update",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
				) == DialogResult.No) return;

				_worker.CancelAsync();
			}

			_isInUse = false;
			this.Hide();
			return;
		}

		/// <summary>
		/// Indicates if there is an update for the product
		/// </summary>
		/// <returns>bool</returns>
		public static bool HasUpdate()
		{
			bool update = false;

			// 33554432 bytes is 32 × 1024 × 1024, a 32 MiB reply limit. The security mode follows
			// the address: Transport for https, none for http.
			BasicHttpBinding gatewayBinding = new BasicHttpBinding
			{
				Name = "GatewaySoap",
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				Security = new BasicHttpSecurity { Mode = Settings.GatewaySecurityMode },
				OpenTimeout = TimeSpan.FromSeconds(8),
				MaxReceivedMessageSize = 33554432
			};

			var gateway = new GatewaySoapClient(
				gatewayBinding,
				new EndpointAddress(Settings.GatewayAddress)
			);
			// The timestamp uses the invariant culture and seven fractional-second digits, so its
			// text does not depend on the user's locale.
			_tokenId = gateway.GetAuth(
				E(License.Serial),
				E(License.Owner),
				E(Environment.MachineName),
				E(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture))
			);
			// The gateway compares this build's compilation timestamp against the product family's
			// releases.
			update = gateway.HasUpdate(_tokenId, Shared.Licensing.LicenseManager.AssemblyCompilationTimestamp, License.ProductFamily);
			return update;
		}

		/// <summary>
		/// Gets the information about an available update for the product
		/// </summary>
		/// <returns>UpdateInfo, or null if there is no update</returns>
		public static UpdateInfo GetUpdateInfo()
		{
			bool update = false;

			BasicHttpBinding gatewayBinding = new BasicHttpBinding
			{
				Name = "GatewaySoap",
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				Security = new BasicHttpSecurity { Mode = Settings.GatewaySecurityMode },
				OpenTimeout = TimeSpan.FromSeconds(8),
				MaxReceivedMessageSize = 33554432
			};

			var gateway = new GatewaySoapClient(
				gatewayBinding,
				new EndpointAddress(Settings.GatewayAddress)
			);
			_tokenId = gateway.GetAuth(
				E(License.Serial),
				E(License.Owner),
				E(Environment.MachineName),
				E(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture))
			);
			update = gateway.HasUpdate(_tokenId, Shared.Licensing.LicenseManager.AssemblyCompilationTimestamp, License.ProductFamily);

			// Stays null when there is no update; the three detail calls run only when HasUpdate
			// returns true.
			UpdateInfo info = null;
			if (update)
			{
				string readme = gateway.GetUpdateReadme(License.ProductFamily);
				DateTime date  = gateway.GetUpdateReleaseDate(_tokenId, License.ProductFamily);
				int size  = gateway.GetUpdateSize(_tokenId, License.ProductFamily);
				info = new UpdateInfo(date, size, readme);
			}
			return info;
		}

		/// <summary>
		/// Initiates the application update process
		/// </summary>
		/// <returns>void</returns>
		private void InitiateUpdate(bool startMinimized)
		{
			try
			{
				BasicHttpBinding gatewayBinding = new BasicHttpBinding
			{
				Name = "GatewaySoap",
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				Security = new BasicHttpSecurity { Mode = Settings.GatewaySecurityMode },
				OpenTimeout = TimeSpan.FromSeconds(8),
				MaxReceivedMessageSize = 33554432
			};
				var gateway = new GatewaySoapClient(
					gatewayBinding,
					new EndpointAddress(Settings.GatewayAddress)
				);

				_tokenId = gateway.GetAuth(
					E(License.Serial),
					E(License.Owner),
					E(Environment.MachineName),
					E(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture))
				);
				bool update = gateway.HasUpdate(_tokenId, Shared.Licensing.LicenseManager.AssemblyCompilationTimestamp, License.ProductFamily);
				if (update)
				{

					// Choosing No returns at once; the finally block still clears _isInUse.
					if (MessageBox.Show(
						"There is a new version of this\nsoftware available. To update now,\nclick Yes on the next prompt.",
						"New version available",
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question
					) == DialogResult.No) return;

					// The designer starts the form minimized, so the next line restores it; with
					// startMinimized the form is not shown here, only its state changes.
					if (!startMinimized) Updater.GetInstance().Show();
					Updater.GetInstance().WindowState = FormWindowState.Normal;
					Updater.GetInstance().UpdateStatus("Downloading the new version..." + Updater.GetDownloadsFolder(), null);

					// Splitting on CRLF turns each readme line into one TextBox line.
					string[] parts = gateway.GetUpdateReadme(License.ProductName).Split(new[] { "\r\n" }, StringSplitOptions.None);
					_readme.Lines = parts;
					// The date goes into _labelVersion and the formatted size into _releaseDate,
					// the labels placed beside the "Version Release Date:" and "Size:" captions.
					_labelVersion.Text = gateway.GetUpdateReleaseDate(_tokenId, License.ProductName).ToShortDateString();
					_releaseDate.Text = Updater.ConvertToByteString(gateway.GetUpdateSize(_tokenId, License.ProductName));
				}
				else
				{
					Updater.GetInstance().UpdateStatus("This product is up to date.", null);
				}
			}
			catch (Exception ex)
			{
				// Restores the window before passing the error on to the caller of
				// CheckForUpdates.
				Updater.GetInstance().WindowState = FormWindowState.Normal;
				throw ex;
			}
			finally
			{
				// Runs on every exit path, so the re-entry guard covers only this method, not the
				// time the window stays open.
				_isInUse = false;
			}
		}

		/// <summary>
		/// Simplified call for the cryptographer
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private static string E(string str)
		{
			// Every value sent to GetAuth is encrypted with this one fixed pass phrase.
			return SSTCryptographer.Encrypt(str, @"\qr2s`04!23@8]8$f+Rfwrmfth");
		}

		private void DownloadUpdate(string url)
		{
			Uri uri = new Uri(url);
			// Takes the last segment of the URI's local path, e.g. /files/setup.exe gives
			// setup.exe, and saves under that name in the Downloads folder.
			string fileName = Path.GetFileName(uri.LocalPath);
			_downloadPath = Path.Combine(Updater.GetDownloadsFolder(), fileName);
			this.UpdateStatus("Downloading the update...", "From: " + Path.GetFileName(uri.LocalPath));
			WebClient client = new WebClient();
			client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleted);
			client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);
			// Switches from the marquee shown while searching to a continuous bar so
			// DownloadProgress can show percentages.
			_progress.Style = ProgressBarStyle.Continuous;
			client.DownloadFileAsync(uri, _downloadPath);
		}

		private void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
		{
			// ProgressPercentage runs from 0 to 100, matching the bar's default range.
			_progress.Value = e.ProgressPercentage;
			this.UpdateStatus("Downloading the update...", string.Format("Downloaded {0} of {1}", Updater.ConvertToByteString(e.BytesReceived), Updater.ConvertToByteString(e.TotalBytesToReceive)));
		}

		private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Close only hides the form through ClosingForm, which also clears _isInUse; the
			// message then tells the user where the installer was saved.
			this.UpdateStatus("Ready to install...", null);
			this.Close();
			MessageBox.Show(
				"Your new version is stored in:\r\n" + _downloadPath + "\r\n\r\nInstall this at any time to update your software.",
				"Update downloaded",
				MessageBoxButtons.OK,
				MessageBoxIcon.Information
			);
			return;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle r = new Rectangle(0, 0, this.Width, this.Height);

			using(LinearGradientBrush b = new LinearGradientBrush(
				r, Color.White, Color.WhiteSmoke, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(b, r);
			}
		}

		/// <summary>
		/// Update UI status
		/// </summary>
		/// <param name="action">Primary message</param>
		/// <param name="status">Secondary message</param>
		private void UpdateStatus(string action, string status)
		{
			// Both labels are set together; a null status clears the secondary line.
			UpdateDelegate del = delegate
			{
				_status.Text = action;
				_secondaryStatus.Text = status;
			};

			// Invoke runs the update on the label's UI thread when called from another thread, and
			// waits for it to finish.
			if (_status.InvokeRequired)
				_status.Invoke(del);
			else
				del();
		}

		private static string GetDownloadsFolder()
		{
			string path = string.Empty;
			// A major version above 5 means Vista or later, where the known-folder call exists;
			// earlier systems fall back to the Desktop.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major > 5)
				SHGetKnownFolderPath(KnownFolders.KnownFolderId, 0, IntPtr.Zero, out path);
			else
				path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

			return path;
		}

		/// <summary>
		/// Convert a size in bytes to a readable format
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		private static string ConvertToByteString(long size)
		{
			// Walks units from largest to smallest, with max starting at 1024³ = 1073741824. For
			// 1536: not above a GB or MB but above 1024, so 1536 / 1024 gives 1.5 KB. Comparisons
			// are strict, so 1024 gives 1024 B, and sizes of 1 or below reach the end and return 0
			// B.
			string[] sizes = {"GB","MB","KB","B"};
			long max = (long)Math.Pow(1024, sizes.Length - 1);
			foreach (string str in sizes) {
				if (size > max)
					return string.Format("{0:0.##} {1}", decimal.Divide(size, max), str);
				max /= 1024;
			}
			return "0 B";
		}

		/// <summary>
		/// Delegate for updating the UI status
		/// </summary>
		public delegate void UpdateDelegate();
	}
}
