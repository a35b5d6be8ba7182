using System;

namespace Ixnerix.Breezer
{
	/// <summary>
	/// I signal the volume level of the audio
	/// </summary>
	public class StreamVolumeEventArgs : EventArgs
	{
		/// <summary>
		/// An array of values representing the maximum value
		/// measured for one or more channels
		/// </summary>
		public float[] MaxSampleValues
		{
			get; internal set;
		}

		public float MinDb
		{
			get;
			internal set;
		}
		public float MaxDb
		{
			get;
			internal set;
		}
		public float Left
		{
			get;
			internal set;
		}
		public float Right
		{
			get;
			internal set;
		}

		public string LevelAsString
		{
			// Converts peak amplitude to dB with 20·log10(x), clamped to the range -60 to +18. For
			// example, 0.5 gives about -6.02 dB.
			get
			{
				MinDb = -60f;
				MaxDb = 18f;

				// Log10 of 0 is negative infinity, which the clamp turns into -60. A negative
				// sample gives NaN, which is printed as 0.
				Single lDb = (Single)(20 * Math.Log10(MaxSampleValues[0]));
				if (lDb < MinDb) lDb = MinDb;
				if (lDb > MaxDb) lDb = MaxDb;

				// Needs at least two channels, otherwise the index throws.
				var rDb = (Single)(20 * Math.Log10(MaxSampleValues[1]));
				if (rDb < MinDb) rDb = MinDb;
				if (rDb > MaxDb) rDb = MaxDb;

				return string.Format("L {0:00.00}dB R {1:00.00}dB ",
					float.IsNaN(lDb) ? 0 : lDb,
					float.IsNaN(rDb) ? 0 : rDb);
			}
		}
	}
}
