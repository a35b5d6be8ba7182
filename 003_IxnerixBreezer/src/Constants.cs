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
	}
}
