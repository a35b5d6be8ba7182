// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell), which no registry
// serves: only the members that Breezer calls. The Windows taskbar button's progress can't be
// shown here, so the state is only kept.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// Progress states of the taskbar button.
    /// </summary>
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 0x1,
        Normal = 0x2,
        Error = 0x4,
        Paused = 0x8
    }

    /// <summary>
    /// The application's taskbar button.
    /// </summary>
    public sealed class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();

        private TaskbarManager()
        {
        }

        public static TaskbarManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The state last set.
        /// </summary>
        public TaskbarProgressBarState ProgressState { get; private set; }

        public void SetProgressState(TaskbarProgressBarState state)
        {
            ProgressState = state;
        }
    }
}
