namespace Ixnerix.Breezer
{
	/// <summary>
	/// Module level constants
	/// </summary>
	public static class Constants 
	{
		/// <summary>
		/// This is the mutex name for Breezer. We need this to make sure that only one instance of Breezer
		/// is running.
		/// </summary>
		public const string BreezerMutexName = @"Global\Ixnerix_Breezer_Mutex_V15";

        /// <summary>
		/// This is the mutex name for Breezer. We need this to make sure that only one instance of LayeredPlayer
		/// is running.
		/// </summary>
		public const string LayeredPlayerMutexName = @"Global\Ixnerix_Breezer_Layered_Mutex_V15";
		
        /// <summary>
		/// This is the server name
		/// </summary>
		public const string ServerName = @"ipc://Ixnerix/Server/Breezer@RemotingServer";

        /// <summary>
		/// This is the server instance for the remoting server
		/// </summary>
		public const string BreezerServerInstanceName = "Breezer.rem";

        /// <summary>
		/// This is the server instance for the remoting server
		/// </summary>
		public const string LayerServerInstanceName = "LayeredPlayer.rem";

		/// <summary>
		/// This is the channel name to be used for creating an Ipc Channel
		/// </summary>
		public const string ChannelName = "IxnerixBreezer";

		/// <summary>
		/// The audio driver names, as AudioPlayer.AudioDriver takes them.
		/// </summary>
		public const string IxnerixAsio = "ASIO";
		public const string IxnerixNAudioDirectSound = "DirectSound";
		public const string IxnerixNAudioWasapi = "WASPI";
		public const string IxnerixNAudioWaveOut = "WaveOut";

		/// <summary>
		/// The database file the program falls back to.
		/// </summary>
		public const string ApplicationTempDatabase = "HashBackup.sqlite";

		/// <summary>
		/// The view modes of the browser (Settings.ViewMode), by the names BrowserLayout lays its
		/// panes out by: folder tree, tag list, both, or neither.
		/// </summary>
		public const string Icons = "TreePreview";
		public const string List = "ListPreview";
		public const string Column = "TreeNListPreview";
		public const string Tile = "DefaultView";
	}
}
