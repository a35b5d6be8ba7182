/*
 * Wraps one slice of a REX loop as a cue. It keeps the loop info, the slice info and the slice
 * index, and computes Duration once in the constructor. The span runs from this slice's PPQ
 * position to the next slice's, which is read through REXProxy.REXGetSliceInfo with the given
 * handle, or to the loop's PPQ length for the last slice. That span is scaled by the sample rate,
 * the blockLengthInPPQ constant and fTempo.
 */
using System;
using NAudio.Wave;

namespace Ixnerix.Breezer.Decoders
{
    public sealed class REXSlice : Cue
    {
        private readonly REXProxy.REXInfo info;
        private readonly int index;
        private readonly REXProxy.REXSliceInfo slice;
        /// <summary>
        /// Fixed at construction; the handle isn't kept, so it can't be recomputed later.
        /// </summary>
        private int duration;

        public REXProxy.REXSliceInfo Slice
        {
            get { return slice; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public int SampleLength
        {
            get { return slice.fSampleLength; }
        }

        public REXProxy.REXInfo Info
        {
            get { return info; }
        }

        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// The base cue starts at position 0; SetPosition places the slice afterwards.
        /// </summary>
        public REXSlice(REXProxy.REXInfo info, REXProxy.REXSliceInfo slice, int index, uint handle) : base(0, "Slice")
        {
            this.info = info;
            this.slice = slice;
            this.index = index;

            this.duration = this.GetDuration(handle);
        }

        internal void SetPosition(int position)
        {
            this.Position = position;
        }

        /// <summary>
        /// Uses the same conversion as GetDuration, applied to the slice's own PPQ position instead
        /// of a span.
        /// </summary>
        private int GetSamplePosition(uint handle)
        {
            var samplesPerMilliseconds = info.fTempo/1000d;
            double blockLengthInPPQ = 15360d;
            double sampleRate = info.fSampleRate;

            double positionInPPQ = slice.fPPQPos;

            var position = (int) Math.Round((positionInPPQ*sampleRate/blockLengthInPPQ)/samplesPerMilliseconds*60d);

            return position;
        }

        private unsafe int GetDuration(uint handle)
        {
            double tillPosition;
            // index is zero-based, so the slice whose index + 1 equals fSliceCount is the last
            // one.
            if (info.fSliceCount == index + 1)
            {
                tillPosition = info.fPPQLength - slice.fPPQPos;
            }
            else
            {
                REXProxy.REXSliceInfo nextSlice = new REXProxy.REXSliceInfo();
                // nextSlice is a stack local, so its address stays fixed without a fixed block
                // while the native call fills it.
                IntPtr nextSliceBuffer = new IntPtr(&nextSlice);
                if (REXProxy.REXGetSliceInfo(handle, index + 1, sizeof(REXProxy.REXSliceInfo), nextSliceBuffer) !=
                    REXProxy.REXError.kREXError_NoError)
                {
                    // Any error from reading the next slice aborts construction of this slice.
                    throw new ApplicationException("SampleLengthTillNext");
                }
                tillPosition = nextSlice.fPPQPos - slice.fPPQPos;
            }

            var samplesPerMilliseconds = info.fTempo/1000d;
            double blockLengthInPPQ = 15360d;
            double sampleRate = info.fSampleRate;

            // With a span of 15360, fSampleRate 44100 and fTempo 120000: 15360 × 44100 / 15360 =
            // 44100, divided by 120 gives 367.5, and times 60 gives 22050.
            return (int) Math.Round((tillPosition*sampleRate/blockLengthInPPQ)/samplesPerMilliseconds*60d);
        }
    }
}
