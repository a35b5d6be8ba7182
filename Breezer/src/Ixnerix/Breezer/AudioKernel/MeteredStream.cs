/*
 * Wraps a wave stream in NAudio's WaveChannel32 and exposes an AudioSamplesAggregator through a
 * read-only property.
 */
using Ixnerix.Breezer.AudioKernel.Pitch;
using NAudio.Wave;

namespace Ixnerix.Breezer.AudioKernel
{
    public class MeteredStream : WaveChannel32
    {
        private AudioSamplesAggregator audioSamplesAggregator;

        public MeteredStream(WaveStream stream, int channels, int frequency)
            : base(stream)
        {
            // Built from the passed channels and frequency, not from the stream's own format.
            this.audioSamplesAggregator = new AudioSamplesAggregator(channels, frequency);
        }

        public AudioSamplesAggregator AudioSamplesAggregator
        {
            get { return this.audioSamplesAggregator; }
        }
    }
}
