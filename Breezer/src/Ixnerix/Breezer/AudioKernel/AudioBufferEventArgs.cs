/*
 * Carries a float sample buffer and a sample aggregator to event handlers; Rebuild replaces both
 * values and returns the same instance, so one object can be refilled for each event.
 */
using System;

namespace Ixnerix.Breezer.AudioKernel
{
    public class AudioBufferEventArgs : EventArgs
    {
        private float[] buffer;
        private AudioSamplesAggregator aggregator;

        public AudioSamplesAggregator Aggregator
        {
            get
            {
                return this.aggregator;
            }
        }

        public float[] Buffer
        {
            get
            {
                return this.buffer;
            }
        }

        /// <summary>
        /// Both properties return null until Rebuild runs; the array reference is stored without
        /// copying, so later writes to that array show through Buffer.
        /// </summary>
        internal AudioBufferEventArgs Rebuild(float[] buffer, AudioSamplesAggregator aggregator)
        {
            this.buffer = buffer;
            this.aggregator = aggregator;

            return this;
        }
    }
}
