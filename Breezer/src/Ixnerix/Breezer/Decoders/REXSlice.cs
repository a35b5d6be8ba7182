using NAudio.Wave;
using System;
using System.Linq;

namespace Ixnerix.Breezer.Decoders
{
  /// <summary>
  /// One cue per slice. Position is the slice's start frame in the decoded stream, and Duration is
  /// its length in frames at the file tempo.
  /// </summary>
  public sealed class REXSlice : Cue
  {
    private readonly REXProxy.REXInfo info;
    private readonly int index;
    private readonly REXProxy.REXSliceInfo slice;
    private int duration;

    public REXProxy.REXSliceInfo Slice
    {
      get
      {
        return this.slice;
      }
    }

    public int Duration
    {
      get
      {
        return duration;
      }
    }

    public int SampleLength
    {
      get
      {
        return slice.fSampleLength;
      }
    }

    public REXProxy.REXInfo Info
    {
      get
      {
        return info;
      }
    }

    public int Index
    {
      get
      {
        return this.index;
      }
    }

    /// <summary>
    /// The base cue starts at the slice's start frame, which ReadMetadata passes in. The
    /// handle must still be open, because GetDuration reads the next slice.
    /// </summary>
    public REXSlice(REXProxy.REXInfo info, REXProxy.REXSliceInfo slice, int index, uint handle, int position)
      : base(position, "Slice")
    {
      this.info = info;
      this.slice = slice;
      this.index = index;
      this.duration = this.GetDuration(handle);
    }

    /// <summary>
    /// Gets the sample position (NOT the bytes position!) of this particular slice
    /// </summary>
    private int GetSamplePosition(uint handle)
    {
      // convert tempo from integer scale to real number, i.e. 120000 to 120.00
      double tempo = (double)info.fTempo / (double)1000;

      // REX2 tempo is always calculated for 15360 resolution (ppq), SampleOne format
      double REX_PPQ_resolution_tempo = REXFileReader.PPQResolution;

      double sample_rate = (double)info.fSampleRate;
      double poscal1 = (double)(this.slice.fPPQPos * sample_rate) / REX_PPQ_resolution_tempo / tempo * 60d;
      return (int)System.Math.Round(poscal1);
    }

    /// <summary>
    /// Frames = ticks * sampleRate * 60 / (15360 * tempo). For example, one quarter (15360 ticks)
    /// at 120 BPM and 44100 Hz gives 22050 frames.
    /// </summary>
    private unsafe int GetDuration(uint handle)
    {
      double SuccLength;

      if (info.fSliceCount == this.Index + 1)
      { // last slice
        // from here to the end of the file
        SuccLength = info.fPPQLength - this.slice.fPPQPos;
      }
      else
      {
        REXProxy.REXSliceInfo SliceInfo = new REXProxy.REXSliceInfo();
        System.IntPtr sliceinfoptr = new System.IntPtr(&SliceInfo);
        // If the next slice cannot be read this throws, so the slice is never constructed.
        REXProxy.REXError error = REXProxy.REXGetSliceInfo(handle, this.Index + 1, sizeof(REXProxy.REXSliceInfo), sliceinfoptr);
        if (error != REXProxy.REXError.kREXError_NoError)
        {
          throw new ApplicationException("SampleLengthTillNext");
        }

        // get position delta from succeeding slice to get the length
        SuccLength = SliceInfo.fPPQPos - this.slice.fPPQPos;
      }
      // convert tempo from integer scale to real number, i.e. 120000 to 120.00
      double tempo = (double)info.fTempo / (double)1000;

      // REX2 tempo is always calculated for 15360 resolution (ppq), SampleOne format
      double REX_PPQ_resolution_tempo = REXFileReader.PPQResolution;

      double sample_rate = (double)info.fSampleRate;
      double calc1 = (SuccLength * sample_rate / REX_PPQ_resolution_tempo) / tempo;
      double calc1rounded = Math.Round(calc1 * 60d);
      return (int)calc1rounded;
    }
  }
}
