/*
 * Event data telling handlers whether a player event came from the UI; Empty is one shared
 * instance with FromUI false.
 */
using System;

namespace Ixnerix.Breezer
{
	public class PlayerEventArgs : EventArgs
	{
		private readonly bool fromUI;
		private static readonly PlayerEventArgs empty;

		public static PlayerEventArgs Empty
		{
			get { return empty; }
		}

		public bool FromUI
		{
			get { return fromUI; }
		}

		static PlayerEventArgs()
		{
			empty = new PlayerEventArgs(false);
		}

		public PlayerEventArgs(bool fromUI)
		{
			this.fromUI = fromUI;
		}
	}
}
