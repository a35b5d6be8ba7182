#region

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NAudio.Wave;
using Ixnerix.Breezer.Services;

#endregion

namespace Ixnerix.Breezer.Decoders
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Allows for the reading of Rex files.
    /// </summary>
    public class REXFileReader : WaveStream
    {
        #region Constructor

        /// <summary>
        /// Static ctor
        /// </summary>
        static REXFileReader()
        {
            // Make sure we can load the DLL.
            REXProxy.REXError result = REXProxy.REXLoadDLL();
            
            // The static constructor runs once per AppDomain. If loading fails, rexLibraryLoaded
            // stays false, every instance skips metadata reading, and Read returns early.
            if (result != REXProxy.REXError.kREXError_NoError)
            {
                SharedFunctions.ShowErrorBox("Can not load REX library! Rex file support will be disabled. Error returned: " + Enum.GetName(typeof(REXProxy.REXError), result));
                return;
            }

            // This is the only place the flag is set. The instance constructor and Read both check
            // it before touching the native library.
            rexLibraryLoaded = true;
        }
        
        // Used to store the cue (slice) list.
        private CueList cues = new CueList();
        
        // Used to synchronize the read operation and the position property operation.
        private object repositionLock = new object();

        // Used to synchronize the audio data creation.
        private object creationLock = new object();
        
        /// <summary>
        /// Instantiates a new instance of the reader class.
        /// </summary>
        /// <param name="filename">The filename of the REX file to read.</param>
        public REXFileReader(string filename)
        {
            // A null or empty filename throws even when the library failed to load, because this
            // check runs before the library check.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ApplicationException("How can I create a reader without a filename?");
            }

            // Abort if we could not load library.
            if (!rexLibraryLoaded)
            {
                // Returning here leaves filename and waveFormat null and length at zero, since no
                // metadata is read.
                return;
            }

            // Store filename.
            this.filename = filename;

            // Try to read some data from the file.
            ReadMetadata();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the creator info.
        /// </summary>
        public REXProxy.REXCreatorInfo RexCreatorInfo
        {
            get
            {
                return rexCreatorInfo;
            }
        }

        /// <summary>
        /// Gets the REX info.
        /// </summary>
        public REXProxy.REXInfo RexInfo
        {
            get
            {
                return rexInfo;
            }
        }

        /// <summary>
        /// Gets the cues for the REX file, aka the slices. These are not actually CueSamples by default, but
        /// can be converted.
        /// </summary>
        public CueList Cues
        {
            get
            {
                return cues;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Decodes the actual wave data from the rex file, reading the file data and rendering it out.
        /// </summary>
        private unsafe void DecodeWaveData()
        {
            // creationLock makes decoding one-at-a-time. generatingAudioData is set inside the try
            // below and always cleared in its finally.
            lock (creationLock)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // A caller that finds a decode in progress waits for the flag to clear and returns
                // without decoding a second time.
                if (generatingAudioData)
                {
                    while (generatingAudioData)
                    {
                        // wait while the other thread is finishing up then just let the users
                        // go ahead, no sense waiting around for another to finish up
                        Thread.Sleep(200);
                    }

                    return;
                }                
                    
                // Every failure, including the exceptions thrown by CheckREXAPIReturnValue, lands
                // in the catch. That leaves initialized false, so the next Read tries the decode
                // again.
                try
                {
                    generatingAudioData = true;

                    // Create API call back.
                    REXProxy.REXCallback apiCallBack = new REXProxy.REXCallback(Callback);

                    // Read bytes from RX2 file.
                    var rexBytes = File.ReadAllBytes(this.filename);

                    // This will hold the handle.    
                    uint rexHandle = 0;

                    // Pointer to handle.
                    UIntPtr handleLocation = new UIntPtr(&rexHandle);
                    // Each native call result goes through CheckREXAPIReturnValue, which throws on
                    // any error except missing creator info.
                    REXProxy.REXError error;

                    // Create handle.
                    error = REXProxy.REXCreate(handleLocation, rexBytes, rexBytes.Length, apiCallBack, IntPtr.Zero);
                    
                    CheckREXAPIReturnValue(error, "REXCreate");

                    // Set output sample rate.
                    error = REXProxy.REXSetOutputSampleRate(rexHandle, rexInfo.fSampleRate);
                    // The sample rate and tempo come from the rexInfo stored by ReadMetadata, so
                    // the rendered audio matches the waveFormat built from the same info.
                    CheckREXAPIReturnValue(error, "REXSetOutputSampleRate");

                    // Set preview tempo.
                    error = REXProxy.REXSetPreviewTempo(rexHandle, rexInfo.fTempo);
                    CheckREXAPIReturnValue(error, "REXSetPreviewTempo");

                    // Set the preview flag
                    error = REXProxy.REXStartPreview(rexHandle);
                    // Slices are rendered only between REXStartPreview and REXStopPreview on the
                    // same handle.
                    CheckREXAPIReturnValue(error, "REXStartPreview");

                    // Now for the gritty part.
                    float[] audioDataFloats = new float[this.waveFormat.Channels];
                    // index counts floats written so far. For stereo it advances two per sample
                    // frame, because the channels are interleaved.
                    var index = 0;

                    // go look at the slices.
                    for (int slice = 0; slice < cues.Count; slice++)
                    {
                        // determine how many samples this slice covers.
                        int numberOfSamplesInThisSlice = ((REXSlice)cues[slice]).SampleLength;

                        // A negative slice length is rejected before it can be used as an array
                        // size.
                        if (numberOfSamplesInThisSlice < 0)
                        {
                            throw new InvalidDataException("Invalid slice length in REX file.");
                        }

                        // a slice without samples adds nothing to the rendered audio.
                        if (numberOfSamplesInThisSlice == 0)
                        {
                            continue;
                        }

                        // create a buffer address.
                        float[] left = new float[numberOfSamplesInThisSlice];

                        // if the REX file is mono, we'll create a null right buffer
                        // or else we'll set it up in case the REX package is in stereo
                        float[] right = rexInfo.fChannels == 2 ? new float[numberOfSamplesInThisSlice] : null;

                        // This struct is copied into unmanaged memory, and the decoder reads the
                        // left and right buffer pointers from there.
                        BufferAddress bufferAddres = new BufferAddress();

                        // Alloc some memory for the decoder's buffer address structure.  We do this each time
                        // because there isn't really a big performance hit by doing so - close enough for this use.
                        IntPtr bufferAddress = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BufferAddress)));

                        // The finally frees the unmanaged block even when REXRenderSlice fails and
                        // the check throws.
                        try
                        {
                            // keep the buffers pinned while the decoder writes into them;
                            // we only have a right channel if REX is stereo,
                            // otherwise this pointer up in the native world is null
                            fixed (float* pLeft = left, pRight = right)
                            {
                                // These pointers are valid only inside the fixed block, so the
                                // render call must stay inside it. For mono, Right is a null
                                // pointer.
                                bufferAddres.Left = pLeft;
                                bufferAddres.Right = pRight;

                                // fDeleteOld is false because the block was just allocated and
                                // holds no earlier structure.
                                Marshal.StructureToPtr(bufferAddres, bufferAddress, false);

                                // Render a slice.
                                error = REXProxy.REXRenderSlice(rexHandle, slice, numberOfSamplesInThisSlice, bufferAddress);
                                CheckREXAPIReturnValue(error, "REXRenderSlice");
                            }
                        }
                        finally
                        {
                            // release this chunk of memory
                            Marshal.FreeHGlobal(bufferAddress);
                        }

                        float[] subset;

                        // Stereo is interleaved left then right. For a 3-sample slice the result
                        // is L0 R0 L1 R1 L2 R2, which is 6 floats.
                        if (rexInfo.fChannels == 2)
                        {
                            // create the range from the 2 channels.
                            subset = new float[numberOfSamplesInThisSlice * rexInfo.fChannels];

                            int subsetIndex = 0;

                            for (int i = 0; i < numberOfSamplesInThisSlice; i++)
                            {
                                subset[subsetIndex] = left[i];
                                subset[subsetIndex + 1] = right[i];
                                subsetIndex += 2;
                            }
                        }
                        else
                        {
                            // Mono needs no interleaving, so the left buffer is used directly.
                            subset = left;
                        }

                        // resize and copy in the new data.
                        Array.Resize<float>(ref audioDataFloats, index + subset.Length);
                        // Each slice is appended after the previous ones, so slices end up in the
                        // decoded audio in slice-index order.
                        Array.Copy(subset, 0, audioDataFloats, index, subset.Length);
                        // With stereo slices of 100 and 200 frames, index goes from 0 to 200 and
                        // then to 600.
                        index += subset.Length;
                    }

                    // Stop preview
                    error = REXProxy.REXStopPreview(rexHandle);
                    CheckREXAPIReturnValue(error, "REXStopPreview");

                    // Delete handle
                    REXProxy.REXDelete(handleLocation);

                    // Set the audio data array and set the initialized flag to true.
                    this.audioData = ToByteArray(audioDataFloats);
                    // initialized is set only after audioData is assigned, so Read never sees
                    // initialized true with no data.
                    initialized = true;

                    // force a collection, floats take up a LOT of space given some REX packages are big and many
                    // may be used over the life of an app.
                    GC.Collect();
                }
                catch
                {
                    // something has gone very wrong
                    this.initialized = false;
                    throw;
                }
                finally
                {
                    // The flag is cleared on both success and failure, so a waiting caller is
                    // always released.
                    this.generatingAudioData = false;
                }

                // stop the clock.
                Workspace.ShowStatusMessage("REX DEC-OK");
                // The stopwatch result is not read anywhere.
                sw.Stop();
            }
        }

        /// <summary>
        /// Converts a float array to a byte array.
        /// </summary>
        /// <param name="floatArray"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(float[] floatArray)
        {
            // Each float takes 4 bytes, so 10 floats give a 40-byte array.
            int len = floatArray.Length * 4;
            byte[] byteArray = new byte[len];
            int pos = 0;
            foreach (float f in floatArray)
            {
                var val = (float) f;
                // BitConverter uses the machine byte order, which is little-endian on Windows and
                // matches the IEEE float wave format.
                byte[] data = BitConverter.GetBytes(val);
                Array.Copy(data, 0, byteArray, pos, 4);
                pos += 4;
            }
            return byteArray;
        }

        /// <summary>
        /// Reads various bit of information from the file.
        /// </summary>
        private unsafe void ReadMetadata()
        {
            // Placeholder for return values.
            REXProxy.REXError error;

            // This will hold the handle.    
            UInt32 rexHandle;

            // Pointer to handle.
            UIntPtr handleLocation = new UIntPtr(&rexHandle);

            // Create API call back.
            REXProxy.REXCallback apiCallBack = new REXProxy.REXCallback(Callback);

            // Read bytes from RX2 file.
            var rexBytes = File.ReadAllBytes(filename);

            // Create handle.
            error = REXProxy.REXCreate(handleLocation, rexBytes, rexBytes.Length, apiCallBack, IntPtr.Zero);
            // Errors here throw out of ReadMetadata and therefore out of the constructor.
            CheckREXAPIReturnValue(error, "REXCreate");

            // Allocate REXInfo structure.
            REXProxy.REXInfo newInfo = new REXProxy.REXInfo();

            // Pointer to REXInfo
            IntPtr infoLocation = new IntPtr(&newInfo);

            // Get info.
            error = REXProxy.REXGetInfo(rexHandle, sizeof(REXProxy.REXInfo), infoLocation);
            // The structure size is passed so the library knows how much it may write at
            // infoLocation.
            CheckREXAPIReturnValue(error, "REXGetInfo");

            // Set output sample rate.
            error = REXProxy.REXSetOutputSampleRate(rexHandle, newInfo.fSampleRate);
            CheckREXAPIReturnValue(error, "REXSetOutputSampleRate");

            // Set preview tempo.
            error = REXProxy.REXSetPreviewTempo(rexHandle, newInfo.fTempo);
            CheckREXAPIReturnValue(error, "REXSetPreviewTempo");

            // Store info.
            this.rexInfo = newInfo;
            
            // Allocate REXCreatorInfo structure.
            REXProxy.REXCreatorInfo newCreatorInfo = new REXProxy.REXCreatorInfo();

            // Pointer to it.
            var creatorInfoLocation = Marshal.AllocHGlobal(Marshal.SizeOf(newCreatorInfo));

            // Blit the structure into unmanaged memory so we provide it for the call.
            Marshal.StructureToPtr(newCreatorInfo, creatorInfoLocation, false);

            // Get creator info.
            error = REXProxy.REXGetCreatorInfo(rexHandle, Marshal.SizeOf(newCreatorInfo), creatorInfoLocation);

            // All REX packages will not contain Creator Info, so don't bug out if it's not there
            CheckREXAPIReturnValue(error, "REXGetCreatorInfo");

            // Read the filled structure back and release the unmanaged memory.
            newCreatorInfo = (REXProxy.REXCreatorInfo)Marshal.PtrToStructure(creatorInfoLocation, typeof(REXProxy.REXCreatorInfo));
            // The unmanaged block is freed only after the filled structure has been copied back.
            Marshal.FreeHGlobal(creatorInfoLocation);

            // Store creator info.
            this.rexCreatorInfo = newCreatorInfo;

            // Create wave format.
            waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(newInfo.fSampleRate, newInfo.fChannels);

            // Data length tracking.
            var dataLength = 0;

            // Get cue points and calc total file length.
            for (var i = 0; i < newInfo.fSliceCount; i++)
            {
                // Slice structure.
                REXProxy.REXSliceInfo sliceInfo = new REXProxy.REXSliceInfo();

                // Get pointer to it.
                IntPtr sliceLocation = new IntPtr(&sliceInfo);

                // Slice info is fetched by index from 0 to fSliceCount - 1, the same indexes
                // REXRenderSlice later uses.
                error = REXProxy.REXGetSliceInfo(rexHandle, i, sizeof(REXProxy.REXSliceInfo), sliceLocation);
                CheckREXAPIReturnValue(error);

                // Add new REX slice to the Cues collection
                REXSlice newSlice = new REXSlice(newInfo, sliceInfo, i, rexHandle);

                // The slice position is the sum of the sample lengths of all earlier slices.
                // Slices of 100 and 200 samples start at 0 and 100.
                newSlice.SetPosition(dataLength);
                dataLength += sliceInfo.fSampleLength;

                // Add cue point.
                cues.Add(newSlice);

                // Add to file length.
                length += newSlice.SampleLength;
            }

            // Calc length.
            length = length * (newInfo.fChannels == 1 ? 4 : 8);

            // Delete handle
            REXProxy.REXDelete(handleLocation);

            // note completion of reading the data
            Workspace.ShowStatusMessage("REX OK");
        }
        
        /// <summary>
        /// Checks the error codes from the API calls.
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <param name="api">The API method last called</param>
        private static void CheckREXAPIReturnValue(REXProxy.REXError value, string api = "N/A")
        {
            // Missing creator info is tolerated and only reported on the status bar, because not
            // every file carries it.
            if (value == REXProxy.REXError.kREXError_NoCreatorInfoAvailable)
            {
                Workspace.ShowStatusMessage("REX no creator info");
                return;
            }

            if (value == REXProxy.REXError.kREXError_NoError)
            {
                return;
            }

            // Every other error code becomes an exception that names the API call and the enum
            // member.
            throw new ApplicationException("REX API Call failed on function " + api + ". Error code " +
                                           Enum.GetName(typeof(REXProxy.REXError), value));            
        }

        /// <summary>
        /// CallBack from the REX API.
        /// </summary>
        /// <param name="percentFinished">Percent finished.</param>
        /// <param name="userData">Data.</param>
        private static REXProxy.REXCallbackResult Callback(int percentFinished, IntPtr userData)
        {
            // The library invokes this during REXCreate with its progress, and the value is shown
            // as a whole percentage. Loading always continues.
            Workspace.ShowStatusMessage(String.Format("Rex {0:N0}% read", percentFinished));
            return REXProxy.REXCallbackResult.kREXCallback_Continue;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads from the wave data from the REX file.
        /// </summary>
        /// <param name="buffer">The buffer to read into</param>
        /// <param name="offset">Buffer offset</param>
        /// <param name="count">Bytes to read</param>
        /// <returns>The number of bytes copied into the buffer</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Without the library, this reports count bytes as read without writing to the buffer.
            if (!rexLibraryLoaded)
            {
                return count;
            }

            // target / destination
            int destOffset = 0;

            // read bytes remaining
            int bytesRead = 0;

            // bytes departed on a particular train in case we go over the limit.
            int inTransit = 0;

            // The same lock covers the first-time decode and the copy, so two readers cannot both
            // start decoding.
            lock (this.repositionLock)
            {
                // if first try, go ahead and decode the wav data.
                if (!this.initialized)
                {
                    // Decoding happens lazily on the first Read. Construction only reads metadata.
                    DecodeWaveData();
                }
                
                // start at the beginning of the requested region.
                destOffset = 0;

                // make sure that we do not drive beyond the data's requested limit.
                inTransit = count - destOffset;
                
                // calc the neither regions
                bytesRead = this.audioData.Length - (int)this.Position;
                                
                // Wrap check / ensure we have a multiple.
                if (count % this.WaveFormat.BlockAlign != 0)
                {
                    // count must be a whole number of blocks. For stereo float, BlockAlign is 8,
                    // so a count of 4096 passes and 4095 throws.
                    throw new ArgumentException(string.Format("Must read complete blocks: requested {0}, block align is {1}", count, this.WaveFormat.BlockAlign));
                }

                // if there are less bytes to get that was requested, we need to do some math.
                if (bytesRead <= inTransit)
                {
                    // copy as many bytes as are available.
                    Array.Copy(this.audioData, this.Position, buffer, offset + destOffset, bytesRead);

                    // move the position
                    this.Position += bytesRead;

                    // one more destination position.
                    destOffset += bytesRead;
                }
                else
                {
                    // there is more enough data to supply the requested request so we just copy the bytes.
                    Array.Copy(this.audioData, this.Position, buffer, offset + destOffset, inTransit);
                    
                    // move the position
                    this.Position += inTransit;

                    // move the destination
                    destOffset += inTransit;
                }
            }

            // Near the end this is less than count, and it is 0 once Position reaches the end of
            // the data.
            return destOffset;
        }

        /// <summary>
        /// Releases managed resources.
        /// </summary>
        /// <param name="disposing">Is disposing?</param>
        protected override void Dispose(bool disposing)
        {
            // do nothing for now, we don't have a whole lot of managed resources to dispose, GC should do what it needs to
            // and given the length of time any reader will be used inside Breezer
            // well, not really worth writing all the code afterwards to play nice with GC.
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the wave format.
        /// </summary>
        public override WaveFormat WaveFormat
        {
            get
            {
                return waveFormat;
            }
        }

        /// <summary>
        /// Wave data length in bytes.
        /// </summary>
        public override long Length
        {
            get
            {
                // Length is computed in ReadMetadata from the slice lengths, as frames × 4 bytes
                // (mono) or × 8 bytes (stereo).
                return length;
            }
        }

        /// <summary>
        /// Gets or sets the position of where we are reading from in the wave format in bytes.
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

        #endregion

        /// <summary>
        /// Simple struct to the channel left/right addresses.
        /// </summary>
        struct BufferAddress
        {
            /// <summary>
            /// The layout is two float pointers, the form the decoder reads through bufferAddress.
            /// </summary>
            public unsafe float* Left;
            public unsafe float* Right;
        }

        #region Private constants
        
        /// <summary>
        /// What we want to convert ppq values to use
        /// </summary>
        internal const float PPQResolution = 15360f;

        #endregion
        #region Private fields

        // Struct which holds the REX info.
        private REXProxy.REXInfo rexInfo;

        // Struct that holds creator info.
        private REXProxy.REXCreatorInfo rexCreatorInfo;

        // Wave format for file.
        private NAudio.Wave.WaveFormat waveFormat;

        // Length in bytes of file, uncompressed.
        private long length;

        // Is the library loaded?
        private static bool rexLibraryLoaded;

        // Has this reader sucessfully intialized itself?
        private bool initialized = false;

        // Actual audio data in float.
        private byte[] audioData = null;

        // Track our location.
        private long position = 0;

        // Track the filename we are reading.
        private string filename;

        // track whether we need to generate audio data
        // which only happens once per REX file per session
        private bool generatingAudioData = false;

        #endregion
    }

    // ReSharper restore InconsistentNaming
}
