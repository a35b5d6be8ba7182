namespace Ixnerix.Breezer
{
    /// <summary>
    /// An IPCCommands class which contains IPC keywords to be used between
    /// different user processes to establish an IPC connection.
    /// </summary>
    public static class IPCCommands
    {
        /// <summary>
        /// Each value equals its name. Both processes must use the exact same strings, so changing
        /// a value breaks commands between them.
        /// </summary>
        public const string StopBreezerPlayback = "StopBreezerPlayback";
        public const string StartBreezerPlayback = "StartBreezerPlayback";
        public const string MuteBreezer = "MuteBreezer";

        public const string Play = "Play";
        public const string Stop = "Stop";

        public const string CloseLayer = "CloseLayer";
        public const string HideLayer = "HideLayer";
        public const string ShowLayer = "ShowLayer";
        public const string LayerIsCurrentlyVisible = "LayerIsCurrentlyVisible";
    }
}
