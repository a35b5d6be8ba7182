using System.Diagnostics;
using System.Reflection;

namespace Ixnerix.Breezer.Widgets
{
	/// <summary>
	/// The layered player's link to Breezer. The widgets are built into Breezer, so Breezer is
	/// active when its main window is open in this process.
	/// </summary>
	public static class LayerIPC
	{
		public static bool IsBreezerActive()
		{
			return Workspace.Instance != null && Workspace.Instance.IsVisible;
		}

		/// <summary>
		/// Brings Breezer's main window up, or starts Breezer when this process has none.
		/// </summary>
		public static void StartBreezer()
		{
			if (Workspace.Instance != null)
			{
				Workspace.Instance.Show();
				Workspace.Instance.Activate();
			}
			else
			{
				Process.Start(Assembly.GetEntryAssembly().Location);
			}
		}
	}
}
