using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Threading;

[assembly: BootstrapperApplication(typeof(BootstrapperUI.InstallerHostApplication))]
namespace BootstrapperUI
{
    /// <summary>
    /// The class the Burn engine creates (named by the assembly attribute above); it shows
    /// InstallerHostWindow and quits the engine with the window's result.
    /// </summary>
    public class InstallerHostApplication : BootstrapperApplication
    {
        /// <summary>
        /// Called by the engine on its own STA thread, which becomes the window's UI thread.
        /// </summary>
        protected override void Run()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            InstallerHostWindow window = new InstallerHostWindow();
            window.Engine = Engine;
            window.BootstrapperApplication = this;
            window.Closed += (sender, e) => dispatcher.InvokeShutdown();
            window.Show();
            Dispatcher.Run();
            // 1602 is Windows Installer's "user cancelled installation", 1603 its "fatal error
            // during installation".
            Engine.Quit(window.Cancelled ? 1602 : window.Successful ? 0 : 1603);
        }
    }
}
