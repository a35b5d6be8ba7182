/*
 * Declares the native entry points of Ronzi.dll for platform invoke, all using the cdecl
 * convention, together with result codes, the structures they fill and the progress callback type.
 * The static methods hold no state; the only instance member is the REXHandle field. Most
 * functions return a REXError whose success value is kREXError_NoError. The info and slice queries
 * write into caller-supplied unmanaged memory given as a pointer and a byte size.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Breezer.Decoders
{
    public class REXProxy
    {
        private const int kREXStringSize = 255;
        private const string DLLName = "Ronzi.dll";

        public enum REXError
        {
            /// <summary>
            /// Success is 1, not 0, so results must be compared with kREXError_NoError rather than
            /// tested for zero. Codes fall in bands: 1 to 3, 100 to 109 and 200 to 210, plus
            /// kREXError_Undefined.
            /// </summary>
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
            /// <summary>
            /// Takes the next value, 2.
            /// </summary>
            kREXCallback_Continue
        }

        /// <summary>
        /// Nine ints in the default sequential layout, so Marshal.SizeOf gives 36 bytes for it.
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

        public struct REXCreatorInfo
        {
            /// <summary>
            /// Each field is marshaled inline as exactly 256 chars (kREXStringSize + 1), so the
            /// structure has a fixed size and holds no pointers.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = kREXStringSize + 1)] public char[] fName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = kREXStringSize + 1)] public char[] fCopyright;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = kREXStringSize + 1)] public char[] fURL;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = kREXStringSize + 1)] public char[] fEmail;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = kREXStringSize + 1)] public char[] fFreeText;
        }

        public struct REXSliceInfo
        {
            public int fPPQPos;
            public int fSampleLength;
        }

        [DllImport(DLLName, EntryPoint = "REXLoadDLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXLoadDLL();

        [DllImport(DLLName, EntryPoint = "REXUnloadDLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void REXUnloadDLL();

        /// <summary>
        /// Native code receives a function pointer for this delegate. The delegate object must stay
        /// referenced for as long as native code may call it, or the garbage collector can reclaim
        /// it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate REXCallbackResult REXCallback(int percentFinished, IntPtr userData);

        /// <summary>
        /// SizeParamIndex = 2 names the size argument (handle is 0, buffer 1) as the element count
        /// of buffer, and the byte array is passed as a pointer to its data.
        /// </summary>
        [DllImport(DLLName, EntryPoint = "REXCreate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXCreate(UIntPtr handle,
                                               [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] buffer,
                                               int size,
											   [MarshalAs(UnmanagedType.FunctionPtr)] REXCallback callbackFunc,
                                               IntPtr userData);

        [DllImport(DLLName, EntryPoint = "REXDelete", CallingConvention = CallingConvention.Cdecl)]
        public static extern void REXDelete(UIntPtr handle);

        /// <summary>
        /// The info pointer must reference at least infoSize bytes of unmanaged memory, e.g.
        /// allocated with Marshal.AllocHGlobal and read back with Marshal.PtrToStructure.
        /// GetCreatorInfo and GetSliceInfo follow the same pattern.
        /// </summary>
        [DllImport(DLLName, EntryPoint = "REXGetInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXGetInfo(uint handle, int infoSize, IntPtr info);

        /// <summary>
        /// CharSet.Ansi marshals filepath as a null-terminated ANSI string.
        /// </summary>
        [DllImport(DLLName, EntryPoint = "REXGetInfoFromBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXGetInfoFromBuffer(int bufferSize, string filepath, int infoSize, IntPtr info);

        [DllImport(DLLName, EntryPoint = "REXGetCreatorInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXGetCreatorInfo(uint handle, int creatorInfoSize, IntPtr creatorInfo);

        [DllImport(DLLName, EntryPoint = "REXGetSliceInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXGetSliceInfo(uint handle, int sliceIndex, int sliceInfoSize, IntPtr sliceInfo);

        [DllImport(DLLName, EntryPoint = "REXSetOutputSampleRate", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXSetOutputSampleRate(uint handle, int outputSampleRate);

        [DllImport(DLLName, EntryPoint = "REXRenderSlice", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXRenderSlice(uint handle, int sliceIndex, int bufferFrameLength, IntPtr outputBuffers);

        [DllImport(DLLName, EntryPoint = "REXStartPreview", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXStartPreview(uint handle);

        [DllImport(DLLName, EntryPoint = "REXStopPreview", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXStopPreview(uint handle);

        [DllImport(DLLName, EntryPoint = "REXRenderPreviewBatch", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXRenderPreviewBatch(uint handle, int framesToRender, IntPtr outputBuffers);

        [DllImport(DLLName, EntryPoint = "REXSetPreviewTempo", CallingConvention = CallingConvention.Cdecl)]
        public static extern REXError REXSetPreviewTempo(uint handle, int tempo);

        /// <summary>
        /// Starts as UIntPtr.Zero. It is per instance, while every entry point above is static.
        /// </summary>
        public UIntPtr REXHandle = UIntPtr.Zero;
    }
}
