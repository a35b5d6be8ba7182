using System.Windows.Threading;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// The dispatcher of the user interface thread, which the audio kernel posts its events to.
    /// The Context sets it when the program starts; it stays null until then.
    /// </summary>
    public static class Synchronizer
    {
        public static Dispatcher Dispatcher { get; set; }
    }
}
