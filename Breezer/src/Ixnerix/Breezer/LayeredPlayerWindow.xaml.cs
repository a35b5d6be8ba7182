/*
 * Manages a single layered player window for the whole process, owned by Workspace.Instance.
 * ShowWindow shows the window, restores its saved bounds and enables the LayeredPlayerStack.
 * HideWindow stops and disables the stack before hiding the window. Closing is cancelled and
 * turned into a hide, which saves the bounds and passes the stack's standard volume back to
 * Workspace.Player, so the one instance is never destroyed. ToggleVisibility picks between the two
 * and asks for confirmation first when the ASIO driver is selected.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Shell;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer
{
	public partial class LayeredPlayerWindow
	{
		/// <summary>
		/// Built during type initialization, after which the static constructor sets Owner, so
		/// Workspace.Instance must be usable whenever this class is first touched.
		/// </summary>
		private static LayeredPlayerWindow instance = new LayeredPlayerWindow();

		public static LayeredPlayerWindow Instance
		{
			get { return instance; }
		}

		internal static Controls.LayeredPlayerStack LayeredPlayerStack
		{
			get { return instance.layeredPlayer; }
		}

		internal bool EnableGlassWindow
		{
			get { return ServiceBase.Settings.EnableGlassWindow; }
		}

		private bool IsVistaOrHigher
		{
			// Vista reports major version 6, so this is true for Vista and any system reporting 6
			// or above.
			get { return (Environment.OSVersion.Version.Major >= 6); }
		}

		static LayeredPlayerWindow()
		{
			instance.Owner = Workspace.Instance;
		}

		private LayeredPlayerWindow()
		{
			InitializeComponent();
		}


		private void myself_Loaded(object sender, RoutedEventArgs e)
		{
			WireEvents();
		}

		private void WireEvents()
		{
			SizeChanged += LayeredPlayerWindow_SizeChanged;

			// The composition handler is attached only when both the OS check and the glass
			// setting pass; otherwise glass changes are ignored.
			if (IsVistaOrHigher && EnableGlassWindow)
			{
				AeroGlassCompositionChanged += Workspace_AeroGlassCompositionChanged;
			}
		}

		private void LayeredPlayerWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Resizing by hand switches SizeToContent to Manual, so it is set back after every
			// resize to keep the height following the content.
			SizeToContent = SizeToContent.Height;
		}

		private void Workspace_AeroGlassCompositionChanged(object sender, AeroGlassCompositionChangedEvenArgs e)
		{
			if (e.GlassAvailable)
			{
				SetAeroGlassTransparency();
				InvalidateVisual();
			}
			else
			{
				Background = Brushes.WhiteSmoke;
			}
		}


		protected override void OnClosing(CancelEventArgs e)
		{
			// Cancelling keeps the singleton alive, because a closed WPF window cannot be shown
			// again.
			e.Cancel = true;
			ServiceBase.Settings.ShowLayeredPlayerOnStartup = false;
			instance.SaveSettings();
			Workspace.Player.Volume = instance.layeredPlayer.StandardPlayerVolume;
			HideWindow();
		}

		public static void ToggleVisibility()
		{
			//If is visible allow to hide even if ASIO
			if (instance.Visibility == Visibility.Visible)
			{
				HideWindow();
				return;
			}

			//Notify that ASIO does not support layered player, but allow to make experiments
			if (ServiceBase.Settings.AudioDriver == "ASIO")
			{
				var result = MessageBox.Show("We're sorry layered player is not supported by many ASIO drivers." + "\r\n\r\n" +
											 "If possibile use WASPI driver which has performances comparable to ASIO on Windows 7/Vista." + "\r\n\r\n" +
											 "Anyway if you want you can try to use it with your hardware. Do you want to try?",
											 ServiceBase.Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Information);
				if (result == MessageBoxResult.No)
				{
					return;
				}
			}

			ShowWindow();
		}

		public static void ShowWindow()
		{
			// LoadSettings runs after Show, so the saved bounds are applied to the window once it
			// is already visible.
			instance.Show();
			instance.LoadSettings();
			ServiceBase.Settings.ShowLayeredPlayerOnStartup = false;
			LayeredPlayerStack.Enable();
		}

		public static void HideWindow()
		{
			// Playback is stopped before the stack is disabled and the window is hidden.
			LayeredPlayerStack.Stop();
			LayeredPlayerStack.Disable();
			instance.Hide();
		}

		private void LoadSettings()
		{
			var bounds = Properties.Settings.Default.LayeredPlayerBounds;
			// An unset setting equals default(Rect), and in that case the window keeps its initial
			// position and size.
			if (bounds != default(Rect))
			{
				Left = bounds.Left;
				Top = bounds.Top;
				Width = bounds.Width;
				Height = bounds.Height;
			}
		}

		private void SaveSettings()
		{
			// Bounds are saved only in the Normal state, so a maximized or minimized window leaves
			// the previously saved bounds untouched.
			if (instance.WindowState == WindowState.Normal)
			{
				Properties.Settings.Default.LayeredPlayerBounds = new Rect(instance.Left, instance.Top, instance.Width, instance.Height);
			}
		}
	}
}
