using System;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// Collects the samples of a stream: a block of 32-bit float bytes becomes ChannelData, and
    /// single left/right samples added one by one give the peak of each channel over a window of
    /// about a millisecond.
    /// </summary>
    public class AudioSamplesAggregator
    {
        private readonly int channels;
        private readonly int frequency;
        private readonly int samplesPerPeak;
        private float[] channelData = new float[0];
        private float leftMax = float.MinValue;
        private float rightMax = float.MinValue;
        private int count;

        public AudioSamplesAggregator(int channels, int frequency)
        {
            this.channels = channels;
            this.frequency = frequency;
            this.samplesPerPeak = Math.Max(1, frequency / 1000);
        }

        public int Channels
        {
            get { return channels; }
        }

        public int Frequency
        {
            get { return frequency; }
        }

        /// <summary>
        /// The interleaved samples of the last block given to UpdateChannelData.
        /// </summary>
        public float[] ChannelData
        {
            get { return channelData; }
        }

        /// <summary>
        /// The highest left sample of the last complete window.
        /// </summary>
        public float LeftMaxVolume { get; private set; }

        /// <summary>
        /// The highest right sample of the last complete window.
        /// </summary>
        public float RightMaxVolume { get; private set; }

        /// <summary>
        /// Reads a block of 32-bit float samples into ChannelData.
        /// </summary>
        public void UpdateChannelData(byte[] buffer)
        {
            int length = buffer.Length / 4;
            if (channelData.Length != length)
                channelData = new float[length];
            Buffer.BlockCopy(buffer, 0, channelData, 0, length * 4);
        }

        /// <summary>
        /// Adds one sample of each channel.
        /// </summary>
        public void Add(float left, float right)
        {
            leftMax = Math.Max(leftMax, left);
            rightMax = Math.Max(rightMax, right);
            if (++count >= samplesPerPeak)
            {
                LeftMaxVolume = leftMax;
                RightMaxVolume = rightMax;
                leftMax = rightMax = float.MinValue;
                count = 0;
            }
        }
    }
}
