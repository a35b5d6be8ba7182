/*
 * Exposes a REX loop file as an NAudio WaveStream of 32-bit IEEE float samples. The constructor
 * opens a short-lived native instance to read the file info, the creator info and each slice's
 * info, turns the slices into REXSlice cues and works out Length in bytes, then deletes that
 * instance. No audio is decoded until the first Read: under repositionLock it calls
 * DecodeWaveData, which reads the file again, renders the whole loop through the preview renderer
 * at the file's own rate and tempo, and keeps the result as interleaved float bytes. Later Reads
 * copy from that buffer at Position. The static constructor must load the native library first.
 */
using NAudio.Wave;
using Ixnerix.Breezer.Decoders;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Ixnerix.Breezer.Decoders
{
  public class REXFileReader : WaveStream, IDisposable
  {
    /// <summary>
    /// Ticks per quarter note that REXSlice uses to turn PPQ positions into frames, as ppq *
    /// sampleRate / 15360 / (tempo / 1000) * 60; for example, 15360 ticks at 44100 Hz and tempo
    /// 120000 give 44100 / 120 * 60 = 22050 frames.
    /// </summary>
    internal const float PPQResolution = 15360f;
    /// <summary>
    /// Filled by ReadMetadata; DecodeWaveData reuses its sample rate, tempo and channel count.
    /// </summary>
    private REXProxy.REXInfo rexInfo;
    /// <summary>
    /// Keeps its default value when the library reports no creator info or when the creator info
    /// call throws.
    /// </summary>
    private REXProxy.REXCreatorInfo rexCreatorInfo;
    private WaveFormat waveFormat;
    /// <summary>
    /// Byte length: total slice frames times 4 for mono or 8 for stereo.
    /// </summary>
    private long length;
    /// <summary>
    /// Set to true only by the static constructor, after REXLoadDLL succeeds.
    /// </summary>
    private static bool rexLibraryLoaded = false;
    /// <summary>
    /// One REXSlice per slice, in slice index order; DecodeWaveData sums their SampleLength to size
    /// its output.
    /// </summary>
    private CueList cues = new CueList();
    /// <summary>
    /// False until DecodeWaveData finishes; while it is false, Read decodes before copying.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// The whole decoded loop as interleaved float bytes; null until the first Read.
    /// </summary>
    private byte[] audioData;
    /// <summary>
    /// Byte offset into audioData.
    /// </summary>
    private long position = 0;
    private string filename;
    private bool generatingAudioData = false;

    /// <summary>
    /// Held for the whole of Read, so the lazy decode and the Position updates from two callers
    /// can't interleave.
    /// </summary>
    private object repositionLock = new object();
    private object creationLock = new object();
    private static string libraryLocation = ".\\REX Shared Library.dll";
    private bool useSliceDecoding = true;

    /// <summary>
    /// Gets or sets a value indicating whether the decoder will use slices or decode the file sequentially.
    /// This value can only be set on newly created objects.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance uses slices; otherwise, <c>false</c>.
    /// </value>
    public bool UseSliceDecoding
    {
      get
      {
        return useSliceDecoding;
      }
      set
      {
        useSliceDecoding = value;
      }
    }

    public static bool RexLibraryLoaded
    {
      get
      {
        return rexLibraryLoaded;
      }
    }

    public static string LibraryLocation
    {
      get
      {
        return libraryLocation;
      }
      set
      {
        libraryLocation = value;
      }
    }

    public REXProxy.REXCreatorInfo RexCreatorInfo
    {
      get
      {
        return rexCreatorInfo;
      }
    }

    public REXProxy.REXInfo RexInfo
    {
      get
      {
        return rexInfo;
      }
    }

    public CueList Cues
    {
      get
      {
        return this.cues;
      }
    }

    /// <summary>
    /// Runs once, before the type is first used; if it throws, the runtime wraps the exception in a
    /// TypeInitializationException and the type can't be used after that.
    /// </summary>
    static REXFileReader()
    {
      REXProxy.REXError result = REXProxy.REXLoadDLL(0);

      if (result != REXProxy.REXError.kREXError_NoError)
      {
        throw new ApplicationException("Can not load REX library! Rex file support will be disabled. Error returned: " + Enum.GetName(typeof(REXProxy.REXError), result));
      }

      rexLibraryLoaded = true;
    }

    /// <summary>
    /// Metadata is read at once, so file, parse and native errors surface here; audio decoding
    /// waits for the first Read.
    /// </summary>
    public REXFileReader(string filename)
    {
      if (string.IsNullOrEmpty(filename))
      {
        throw new ApplicationException("How can I create a REX file reader without a filename?");
      }

      if (!rexLibraryLoaded)
      {
        throw new ApplicationException("REX library not loaded. Can't continue with file scan.");
      }

      this.filename = filename;

      this.ReadMetadata();
    }

    /// <summary>
    /// Decodes every slice in one pass through the preview renderer, at the sample rate and tempo
    /// stored by ReadMetadata. Any failure leaves initialized false and is thrown on to the reader.
    /// </summary>
    private unsafe void DecodeWaveData()
    {
      // Read already holds repositionLock when it calls this, so this lock adds a second level of
      // serialization.
      lock (creationLock)
      {
        if (generatingAudioData)
        {
          // wait until decoding is completed
          while (generatingAudioData)
          {
            Thread.Sleep(200);
          }
          return;
        }

        try
        {
          this.generatingAudioData = true;
          REXProxy.REXCallback cb = new REXProxy.REXCallback(Callback);
		  // ReadMetadata deleted its native instance, so decoding creates a new one from a fresh
		  // copy of the file.
		  byte[] rexData = File.ReadAllBytes(filename);
		  uint nativeHandle = 0;
          // REXCreate writes the new instance handle into nativeHandle through this pointer; later
          // calls take the handle's value, and REXDelete takes the pointer again.
          System.UIntPtr handle = new System.UIntPtr(&nativeHandle);
		  REXProxy.REXError error;
		  error = REXProxy.REXCreate(handle, rexData, rexData.Length, cb, System.IntPtr.Zero);
          CheckREXAPIReturnValue(error, "REXCreate");
          // Rendering at the file's own rate and tempo keeps the frame count equal to the sum of
          // the slice lengths.
          error = REXProxy.REXSetOutputSampleRate(nativeHandle, rexInfo.fSampleRate);
		  CheckREXAPIReturnValue(error, "REXSetOutputSampleRate");
          error = REXProxy.REXSetPreviewTempo(nativeHandle, rexInfo.fTempo);
          CheckREXAPIReturnValue(error, "REXSetPreviewTempo");
          error = REXProxy.REXStartPreview(nativeHandle);
          CheckREXAPIReturnValue(error, "REXStartPreview");

          // For example, slices of 1000, 2000 and 500 frames give 3500 frames, so a stereo file
          // needs 7000 floats.
          int TotalFrames = 0;
          for (int x = 0; x < this.cues.Count; x++)
          {
            TotalFrames += ((REXSlice)cues[x]).SampleLength;
          }
          float[] Left = new float[TotalFrames*waveFormat.Channels];
          int FramesToConvert = TotalFrames;
          int ReadPosition = 0;
          // Renders in batches of at most 65536 frames; 150000 frames go out as 65536, 65536 and
          // then 18928.
          while (FramesToConvert > 0)
          {
            int BufferSizeInFrames = 0;

            if (FramesToConvert >= 65536)
            {
              BufferSizeInFrames = 65536;
            }
            else
            {
              BufferSizeInFrames = FramesToConvert;
            }

            // The renderer fills one plane per channel, not interleaved samples, so each channel
            // gets its own array.
            float[] _Left = new float[BufferSizeInFrames];
            float[] _Right = (rexInfo.fChannels==2)?new float[BufferSizeInFrames]:null;

            // The two pointers are copied into unmanaged memory so that the library gets the
            // float** array of channel planes it expects.
            BufferAddress buffer = new BufferAddress();
            // Pinning stops the garbage collector from moving the arrays while native code writes
            // into them.
            GCHandle leftPin = GCHandle.Alloc(_Left, GCHandleType.Pinned);
            GCHandle rightPin = (rexInfo.fChannels == 2) ? GCHandle.Alloc(_Right, GCHandleType.Pinned) : default(GCHandle);
            buffer.Left = (float*)leftPin.AddrOfPinnedObject().ToPointer();
            if (rexInfo.fChannels == 2)
            {
              buffer.Right = (float*)rightPin.AddrOfPinnedObject().ToPointer();
            }
            else
            {
              buffer.Right = null;
            }

            int bufferSize = BufferSizeInFrames * 4 * rexInfo.fChannels;
            IntPtr bufferPtr = Marshal.AllocHGlobal(bufferSize);

            Marshal.StructureToPtr(buffer, bufferPtr, true);

            error = REXProxy.REXRenderPreviewBatch(nativeHandle, BufferSizeInFrames, bufferPtr);
            // The pins are released before the error check, so a failed render does not leave the
            // arrays pinned.
            leftPin.Free();
            if (rightPin.IsAllocated)
            {
              rightPin.Free();
            }
            CheckREXAPIReturnValue(error, "REXRenderSlice");

            float[] arr;
            // Interleaves the stereo planes: left [a, b] and right [c, d] become [a, c, b, d];
            // mono uses the left plane as it is.
            if (rexInfo.fChannels == 2)
            {
              arr = new float[BufferSizeInFrames * rexInfo.fChannels];
              int n = 0;
              for (int i = 0; i < BufferSizeInFrames; i++)
              {
                arr[n] = _Left[i];
                arr[n + 1] = _Right[i];
                n += 2;
              }
            }
            else
            {
              arr = _Left;
            }
            // The destination offset is the frames already written times the channel count, so
            // each batch lands right after the one before it.
            Array.Copy(arr, 0, Left, ReadPosition * rexInfo.fChannels, arr.Length);
            Marshal.FreeHGlobal(bufferPtr);

            FramesToConvert = FramesToConvert - BufferSizeInFrames;
            ReadPosition += BufferSizeInFrames;
          }

		  error = REXProxy.REXStopPreview(nativeHandle);
          CheckREXAPIReturnValue(error, "REXStopPreview");

          REXProxy.REXDelete(handle);

          // Stored as bytes so that Read can copy byte ranges straight into NAudio buffers.
          this.audioData = REXFileReader.ToByteArray(Left);

          // Set only after every step succeeds; the catch resets it, so a later Read tries the
          // whole decode again.
          this.initialized = true;
          GC.Collect();
        }
        catch
        {
          this.initialized = false;
          throw;
        }
        finally
        {
          // Cleared on both success and failure.
          this.generatingAudioData = false;
        }
      }
    }

    /// <summary>
    /// Converts each float to its 4 bytes in platform byte order and writes them in sequence, so
    /// the output is four times as long as the input; empty input gives an empty array.
    /// </summary>
    public static byte[] ToByteArray(float[] floatArray)
    {
      int len = floatArray.Length * 4;
      byte[] byteArray = new byte[len];
      int pos = 0;
      foreach (float f in floatArray)
      {
        float f2s = (float)f;
        byte[] data = BitConverter.GetBytes(f2s);
        System.Array.Copy(data, 0, byteArray, pos, 4);
        pos += 4;
      }
      return byteArray;
    }

    /// <summary>
    /// Matches a native array of two float pointers, left then right; Right stays null for mono.
    /// </summary>
    private struct BufferAddress
    {
      public unsafe float* Left;
      public unsafe float* Right;
    }

    /// <summary>
    /// Reads the REX metadata - bpm, cues, name, copyright, creator, etc and stores them in the local vars
    /// </summary>
    private unsafe void ReadMetadata()
    {
      REXProxy.REXError error = REXProxy.REXError.kREXError_NoError;
      byte[] rexData = File.ReadAllBytes(filename);

      uint nativeHandle = 0;
      System.UIntPtr handle = new System.UIntPtr(&nativeHandle);

      REXProxy.REXCallback cb = new REXProxy.REXCallback(Callback);

      error = REXProxy.REXCreate(handle, rexData, rexData.Length, cb, System.IntPtr.Zero);
      CheckREXAPIReturnValue(error, "REXCreate");

      REXProxy.REXInfo info = new REXProxy.REXInfo();
      System.IntPtr infoptr = new System.IntPtr(&info);
      // The library writes straight into the stack struct; the size argument tells it which layout
      // the caller expects.
      error = REXProxy.REXGetInfo(nativeHandle, sizeof(REXProxy.REXInfo), infoptr);
      CheckREXAPIReturnValue(error, "REXGetInfo");

      error = REXProxy.REXSetOutputSampleRate(nativeHandle, info.fSampleRate);
      CheckREXAPIReturnValue(error, "REXSetOutputSampleRate");

      error = REXProxy.REXSetPreviewTempo(nativeHandle, info.fTempo);
      CheckREXAPIReturnValue(error, "REXSetPreviewTempo");

      // Stored before the optional creator info step, so the info is kept even if that step fails.
      this.rexInfo = info;

      // Creator info is optional: an ApplicationException from the check is swallowed, and
      // NoCreatorInfoAvailable passes the check but skips PtrToStructure, so in both cases the
      // default struct is kept.
      try
      {
        System.IntPtr creatorinfoptr;

        REXProxy.REXCreatorInfo creatorInfo = new REXProxy.REXCreatorInfo();
        creatorinfoptr = Marshal.AllocHGlobal(Marshal.SizeOf(creatorInfo));
        try
        {
          Marshal.StructureToPtr(creatorInfo, creatorinfoptr, false);
          error = REXProxy.REXGetCreatorInfo(nativeHandle, Marshal.SizeOf(creatorInfo), creatorinfoptr);
          CheckREXAPIReturnValue(error, "REXGetCreatorInfo");
          if (error == REXProxy.REXError.kREXError_NoError)
          {
            creatorInfo = (REXProxy.REXCreatorInfo)Marshal.PtrToStructure(creatorinfoptr, typeof(REXProxy.REXCreatorInfo));
          }
        }
        finally
        {
          // Freed in finally, so the unmanaged block is released even when the check throws.
          Marshal.FreeHGlobal(creatorinfoptr);
        }

        this.rexCreatorInfo = creatorInfo;
      }
      catch (ApplicationException e)
      {
        // that's okay
      }

      // The format matches what DecodeWaveData produces: 32-bit float at the file's rate and
      // channel count.
      this.waveFormat = NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(info.fSampleRate, info.fChannels);
      // A failure while reading slices is traced and swallowed, so the cues hold only the slices
      // read before it.
      try
      {
        // Running start frame of each slice; lengths 1000 and 2000 give starts of 0, 1000 and
        // 3000.
        int absoluteTotalLength = 0;
        for (int x = 0; x < info.fSliceCount; x++)
        {
          REXProxy.REXSliceInfo sliceInfo = new REXProxy.REXSliceInfo();
          System.IntPtr sliceinfoptr = new System.IntPtr(&sliceInfo);
          error = REXProxy.REXGetSliceInfo(nativeHandle, x, sizeof(REXProxy.REXSliceInfo), sliceinfoptr);
          CheckREXAPIReturnValue(error, "N/A");

          // The REXSlice constructor asks for the next slice's info through nativeHandle, so every
          // slice must be built before REXDelete runs in finally.
          REXSlice slice = new REXSlice(info, sliceInfo, x, nativeHandle, absoluteTotalLength);
          absoluteTotalLength += sliceInfo.fSampleLength;
          this.cues.Add(slice);

          this.length += slice.SampleLength;
        }
        // Frames to bytes at 4 bytes per float per channel; 3500 stereo frames give 28000 bytes.
        this.length = this.length * (info.fChannels == 1 ? 4 : 8); // irrespective of slicing, this is what we will return

      }
      catch (Exception e)
      {
        Trace.WriteLine(e);
      }
      finally
      {
        REXProxy.REXDelete(handle);
      }
    }

    /// <summary>
    /// NoCreatorInfoAvailable counts as success; any other value except NoError throws an
    /// ApplicationException that names the call and the error.
    /// </summary>
    private static void CheckREXAPIReturnValue(REXProxy.REXError value, string api = "N/A")
    {
      if (value == REXProxy.REXError.kREXError_NoCreatorInfoAvailable)
      {
        return;
      }

      if (value != REXProxy.REXError.kREXError_NoError)
      {
        throw new ApplicationException("REX API Call failed on function " + api + ". Error code " + Enum.GetName(typeof(REXProxy.REXError), value));
      }
    }

    /// <summary>
    /// Progress reports from the library are ignored, and loading always continues.
    /// </summary>
    private static REXProxy.REXCallbackResult Callback(int percentFinished, System.IntPtr userData)
    {
      return REXProxy.REXCallbackResult.kREXCallback_Continue;
    }

    public override Int32 Read(byte[] buffer, Int32 offset, Int32 count)
    {
      // just supply silence while not yet ready
      if (!rexLibraryLoaded)
      {
        return count;
      }

      lock (this.repositionLock)
      {
        // The first Read triggers the full decode; if the decode throws, the exception reaches the
        // caller and the next Read tries again.
        if (!this.initialized)
        {
          DecodeWaveData();
        }

        int BytesCopiedInThisPass = 0;
        int BytesObtainedInThisPass;
        int Remaining;

        BytesCopiedInThisPass = 0;
        // Nothing has been copied yet, so this equals count.
        BytesObtainedInThisPass = count - BytesCopiedInThisPass;

        // we get audio data as JUST the sample frames, no cue info. Cues just work to tweak sample indexing.
        Remaining = audioData.Length - (int)Position;
        // Only whole frames may be read: multiples of 4 bytes for mono and 8 for stereo float.
        if (count % WaveFormat.BlockAlign != 0)
        {
          throw new ArgumentException(String.Format("Must read complete blocks: requested {0}, block align is {1}",
               count, WaveFormat.BlockAlign));
        }

        // Copies the smaller of the remaining and requested bytes; with 28000 bytes, Position
        // 24000 and count 8000, it returns 4000, and the next call returns 0, which ends the
        // stream.
        if (Remaining <= BytesObtainedInThisPass)
        {
          Array.Copy(audioData, Position, buffer, offset + BytesCopiedInThisPass, Remaining);
          Position = Position + Remaining;
          BytesCopiedInThisPass += Remaining;
        }
        else
        {
          Array.Copy(audioData, Position, buffer, offset + BytesCopiedInThisPass, BytesObtainedInThisPass);
          Position = Position + BytesObtainedInThisPass;
          BytesCopiedInThisPass += BytesObtainedInThisPass;
        }

        return BytesCopiedInThisPass;
      }
    }

    public override WaveFormat WaveFormat
    {
      get { return this.waveFormat; }
    }

    public override long Length
    {
      get
      {
        return this.length;
      }
    }

    /// <summary>
    /// Not clamped or aligned here; Read copies from this exact byte offset.
    /// </summary>
    public override long Position
    {
      get
      {
        return position;
      }
      set
      {
        position = value;
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
  }
}
