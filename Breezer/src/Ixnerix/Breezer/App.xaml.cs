/*
 * Sets up the application. The constructor fixes the main thread's culture to en-US, configures
 * MailDaemon from two settings values and initializes Engine. The Startup handler then prepares
 * the static exception reporter and chooses its report folder.
 */
using System;
using System.Deployment.Application;
using System.Globalization;
using System.Security;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Shell;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Timer = System.Windows.Forms.Timer;

namespace Ixnerix.Breezer
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		private static ExceptionReporter exceptionReporter = new ExceptionReporter();

		public static ExceptionReporter ExceptionReporter
		{
			get { return exceptionReporter; }
		}
		
		public App()
		{
			var culture = new CultureInfo("en-US");
			Thread.CurrentThread.CurrentCulture = culture;

			MailDaemon.Configure(ServiceBase.Settings.Selene,
								 ServiceBase.Settings.PayPalButtonId);
			Engine.Initialize();
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			exceptionReporter.Initialize();

			// IsNetworkDeployed is checked first because CurrentDeployment throws when the
			// application was not ClickOnce-deployed; otherwise reports go to the current
			// directory.
			if (ApplicationDeployment.IsNetworkDeployed)
				exceptionReporter.ReportFolder = ApplicationDeployment.CurrentDeployment.DataDirectory;
			else
				exceptionReporter.ReportFolder = Environment.CurrentDirectory;
		}

		private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
		}

		internal static void Crash()
		{
			// FailFast ends the process immediately, without running finally blocks or the Exit
			// handler.
			Environment.FailFast("Intentional crash.");
		}
	}
}
