namespace Ixnerix.Breezer.AudioKernel
{
    using System;

    /// <summary>
    /// Stream volume notification
    /// </summary>
    [Serializable]
    public sealed class StreamVolumeEventArgs : EventArgs
    {
        /// <summary>
        /// Shared instance with both channel peaks at zero, so it reads as the -60 dB floor on both
        /// sides.
        /// </summary>
        public static StreamVolumeEventArgs Zero;

        static StreamVolumeEventArgs()
        {
            Zero = new StreamVolumeEventArgs();
            // LevelAsString reads indexes 0 and 1, so every instance needs at least two channel
            // entries.
            Zero.MaxSampleValues = new float[2];
        }

        /// <summary>
        /// Max sample values array (one for each channel)
        /// </summary>
        public float[] MaxSampleValues { get; internal set; }

        /// <summary>The min db.</summary>
        public float MinDb { get; internal set; }

        /// <summary>The max db.</summary>
        public float MaxDb { get; internal set; }

        /// <summary>The left.</summary>
        public float Left { get; internal set; }

        /// <summary>The right.</summary>
        public float Right { get; internal set; }

        /// <summary>
        /// Gets the level as string.
        /// </summary>
        /// <value>The level as string.</value>
        public string LevelAsString
        {
            get
            {
                // The getter resets the range on every read, so the text always lies within -60 to
                // 18 dB.
                MinDb = -60;
                MaxDb = 18;

                // calculating the left level meter
                var lLevelDb = (float)(20 * Math.Log10(MaxSampleValues[0]));
                if (lLevelDb < MinDb)
                {
                    lLevelDb = MinDb;
                }

                if (lLevelDb > MaxDb)
                {
                    lLevelDb = MaxDb;
                }

                // calculating the right level meter
                var rLevelDb = (float)(20 * Math.Log10(MaxSampleValues[1]));
                if (rLevelDb < MinDb)
                {
                    rLevelDb = MinDb;
                }

                if (rLevelDb > MaxDb)
                {
                    rLevelDb = MaxDb;
                }

                // A NaN level, for example from a negative peak, fails both range comparisons, so
                // it is printed as "0".
                return string.Format(
                    "L {0}dB R {1}dB ", 
                    float.IsNaN(lLevelDb) ? "0" : lLevelDb.ToString("00.00"), 
                    float.IsNaN(rLevelDb) ? "0" : rLevelDb.ToString("00.00"));
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public StreamVolumeEventArgs Clone()
        {
            return new StreamVolumeEventArgs() { MaxSampleValues = this.MaxSampleValues };
        }
    }
}
