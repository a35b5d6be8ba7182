/*
 * P/Invoke declarations for the native REX library: cdecl entry points, the structs they fill and
 * the enums they return. REXCreate writes an instance handle through a pointer; the info, render
 * and preview calls take that handle as a uint value, and REXDelete takes the pointer. Info
 * structs are filled through an IntPtr along with their size, so their field order must match the
 * native layout, which a C# struct's default sequential layout keeps.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Breezer.Decoders
{
  public class REXProxy
  {
    // Constants
    private const int kREXStringSize = 255;
    private const string DLLName = "Ronzi.dll";

    public System.UIntPtr REXHandle;

    /// <summary>
    /// Must succeed before any other call; REXFileReader's static constructor calls it with 0.
    /// </summary>
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXLoadDLL(int checkDllVersion);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void REXUnloadDLL();

    /// <summary>
    /// Takes the whole file as a byte array plus its length; the callback gets progress percentages
    /// and returns Continue or Abort.
    /// </summary>
    [DllImport(DLLName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXCreate(System.UIntPtr handle, byte[] buffer, int size, REXCallback callbackFunc, System.IntPtr userData);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern void REXDelete(System.UIntPtr handle); // REXHandle* handle);

    /// <summary>
    /// Callers pass sizeof(REXInfo) as infoSize so that the library knows the layout it is writing
    /// into.
    /// </summary>
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXGetInfo(uint handle, int infoSize, System.IntPtr info); //REXInfo* info);

    [DllImport(DLLName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXGetInfoFromBuffer(int bufferSize, string filepath, int infoSize, System.IntPtr info); // IntPtr* info);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXGetCreatorInfo(uint handle, int creatorInfoSize, System.IntPtr creatorInfo); // REXCreatorInfo* creatorInfo);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXGetSliceInfo(uint handle, int sliceIndex, int sliceInfoSize, System.IntPtr sliceInfo); // REXSliceInfo* sliceInfo);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXSetOutputSampleRate(uint handle, int outputSampleRate);

    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXRenderSlice(uint handle, int sliceIndex, int bufferFrameLength, System.IntPtr outputBuffers); // float** outputBuffers
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXStartPreview(uint handle); // REXHandle* handle
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXStopPreview(uint handle); // REXHandle* handle
    /// <summary>
    /// outputBuffers points to an array of per-channel float pointers, and each plane must hold
    /// framesToRender floats.
    /// </summary>
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXRenderPreviewBatch(uint handle, int framesToRender, System.IntPtr outputBuffers); //float** outputBuffers
    /// <summary>
    /// Tempo is in thousandths of a BPM; REXSlice divides fTempo by 1000.
    /// </summary>
    [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
    public static extern REXError REXSetPreviewTempo(uint handle, int tempo); // REXHandle* handle

    /// <summary>
    /// fTempo is in thousandths of a BPM, and fPPQLength is in ticks at 15360 per quarter note, as
    /// REXSlice uses them.
    /// </summary>
    public struct REXInfo
    {
      public int fChannels;
      public int fSampleRate;
      public int fSliceCount;
      public int fTempo;
      public int fOriginalTempo;
      public int fPPQLength;
      public int fTimeSignNom;
      public int fTimeSignDenom;
      public int fBitDepth;
    }

    /// <summary>
    /// Five fixed arrays of 256 chars each, stored inline in the struct by ByValArray marshaling.
    /// </summary>
    public struct REXCreatorInfo
    {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=kREXStringSize + 1)]
      public char[] fName;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=kREXStringSize + 1)]
      public char[] fCopyright;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=kREXStringSize + 1)]
      public char[] fURL;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=kREXStringSize + 1)]
      public char[] fEmail;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=kREXStringSize + 1)]
      public char[] fFreeText;
    }

    /// <summary>
    /// fPPQPos is the slice start in PPQ ticks; fSampleLength is its length in frames.
    /// </summary>
    public struct REXSliceInfo
    {
      public int fPPQPos;
      public int fSampleLength;
    }

    /// <summary>
    /// Marked cdecl so that native code can call the delegate with the library's convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate REXCallbackResult REXCallback(int percentFinished, System.IntPtr userData); //REXCallbackResult(*REXCallback)(int percentFinished, void *pUserData)

    /// <summary>
    /// Success is 1, not 0, so results are compared with kREXError_NoError; the codes are grouped
    /// in ranges starting at 1, 100 and 200.
    /// </summary>
    public enum REXError
    {
      kREXError_NoError = 1,
      kREXError_OperationAbortedByUser = 2,
      kREXError_NoCreatorInfoAvailable = 3,

      kREXError_NotEnoughMemoryForDLL = 100,
      kREXError_UnableToLoadDLL = 101,
      kREXError_DLLTooOld = 102,
      kREXError_DLLNotFound = 103,
      kREXError_APITooOld = 104,
      kREXError_OutOfMemory = 105,
      kREXError_FileCorrupt = 106,
      kREXError_REX2FileTooNew = 107,
      kREXError_FileHasZeroLoopLength = 108,
      kREXError_OSVersionNotSupported = 109,

      kREXImplError_DLLNotLoaded = 200,
      kREXImplError_DLLAlreadyLoaded = 201,
      kREXImplError_InvalidHandle = 202,
      kREXImplError_InvalidSize = 203,
      kREXImplError_InvalidArgument = 204,
      kREXImplError_InvalidSlice = 205,
      kREXImplError_InvalidSampleRate = 206,
      kREXImplError_BufferTooSmall = 207,
      kREXImplError_IsBeingPreviewed = 208,
      kREXImplError_NotBeingPreviewed = 209,
      kREXImplError_InvalidTempo = 210,

      kREXError_Undefined = 666
    }
    public enum REXCallbackResult
    {
      kREXCallback_Abort = 1,
      kREXCallback_Continue = 2
    }
  }
}
