using System;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// Helper stream that allows easy sample level manipulation 
    /// </summary>
    public class LoopStream : MeteredStream
    {
        /// <summary>
        /// Is looping enabled
        /// </summary>
        private bool enableLooping;

        /// <summary>
        /// Repeat start in milliseconds
        /// </summary>
        private long repeatStart = -1;

        /// <summary>
        /// Repeat end in milliseconds
        /// </summary>
        private long repeatEnd = -1;

        private float[] maxVolumeValue;
        private NAudio.Wave.WaveStream innerStream;

        /// <summary>
        /// The dispatcher is captured once for the type, so every instance raises BufferReady on
        /// that same dispatcher.
        /// </summary>
        private static Dispatcher cachedDispatcher;

        private long oldPosition;
        private readonly int vstBlockSize;
        private ByteBuffer audioBuffer;
        private int requestedBlockBytes;

        private StreamVolumeEventArgs cachedStreamVolumeEventArgs = new StreamVolumeEventArgs();
        private AudioBufferEventArgs cachedAudioBufferReadyEventArgs = new AudioBufferEventArgs();

        static LoopStream() {
            cachedDispatcher = Synchronizer.Dispatcher;
        }

        #region Конструктор LoopStream(stream)

        /// <summary>
        /// Creates a new Stream helper
        /// </summary>
        /// <param name="stream">The stream to be used as a source</param>
        public LoopStream(NAudio.Wave.WaveStream stream, int channels, int frequency)
            : base(stream, channels, frequency) {
            innerStream = stream;
            PadWithZeroes = true;
            // The rest of the class reads the data as 4-byte floats.
            if (WaveFormat.BitsPerSample != 32) {
                throw new ArgumentException("Metering Stream expects 32 bit floating point audio", "stream");
            }
            maxVolumeValue = new float[WaveFormat.Channels];

            var sampleRate = innerStream.WaveFormat.SampleRate;

            // One block is a thirtieth of a second: 8 bytes is a frame of two 32-bit float
            // channels. At 44100 Hz, 44100 / 30 = 1470 frames, and 1470 * 8 = 11760 bytes.
            vstBlockSize = 8 * (innerStream.WaveFormat.SampleRate / 30);
            // bufferBlocks still holds its initializer value here, because field initializers run
            // before the constructor body.
            int vstBufferSize = vstBlockSize * bufferBlocks;
            audioBuffer = new ByteBuffer(vstBufferSize);
        }


        #region Properties
        /// <summary>
        /// The value is read only in the constructor, so setting it afterwards does not resize the
        /// buffer.
        /// </summary>
        public int BufferBlocks {
            get { return bufferBlocks; }
            set { bufferBlocks = value; }
        }
        private int bufferBlocks = 16;

        public int VstBlockSize {
            get {
                return vstBlockSize;
            }
        }

        protected NAudio.Wave.WaveStream InnerStream {
            get { return innerStream; }
        }

        #endregion
        #endregion

        #region overrides

        /// <summary>
        /// Reads bytes from this stream
        /// </summary>
        /// <param name="buffer">Buffer to read into</param>
        /// <param name="offset">Offset in buffer to read into</param>
        /// <param name="numBytes">Number of bytes to read</param>
        /// <returns>Number of bytes read.</returns>
        public override int Read(byte[] buffer, int offset, int numBytes) {
            if (numBytes == 0) {
                return 0;
            }

            // Whole blocks are pulled until the buffer holds more than this request.
            requestedBlockBytes = numBytes;

            int c = 0;

            while (requestedBlockBytes > audioBuffer.Count) {
                byte[] temp = new byte[vstBlockSize];
                ReadInternal(temp, 0, vstBlockSize);
                ProcessData(temp);
                audioBuffer.Write(temp);
                if (requestedBlockBytes < audioBuffer.Count) {
                    requestedBlockBytes = 0;
                }

                c++;
                // Bounds the fill loop when the source keeps producing no data.
                if (c > 4096) {
                    break;
                }
            }

            Buffer.BlockCopy(audioBuffer.Read(numBytes, false), 0, buffer, 0, numBytes);

            return numBytes;
        }

        private int ReadInternal(byte[] buffer, int offset, int numBytes) {
            var bytesRead = 0;

            // Keeps reading until the block is full, wrapping around as needed.
            if (enableLooping) {
                while (bytesRead < numBytes) {
                    int bytesRequired = numBytes - bytesRead;
                    int readFromChildStream = base.Read(buffer, offset + bytesRead, bytesRequired);

                    //if looping is active using the specified start and end positions
                    //read the data from the start again if the end position is reached
                    if ((RepeatEnd != -1) && (RepeatStart != -1)) {
                        if (innerStream != null) {
                            // A short read means the stream ended before the range end, so it
                            // rewinds to the range start too.
                            if (innerStream.CurrentTime.TotalMilliseconds >= RepeatEnd || readFromChildStream < bytesRequired) {
                                CurrentTime = TimeSpan.FromMilliseconds(repeatStart);
                            }
                        }
                    }
                    else {
                        //if no start and end positions were given just read from the start
                        //if the end of the filestream was reached.
                        if (readFromChildStream < bytesRequired) {//Внимание! Не убрать. Для трека с множеством каналов мы до сих пор используем NAudio WaveFileReader, жоторый читает только определенное количество данных. (DirectoryReader.PadWithZeroes) Остатки дополняются нулями. Conditional: FORCE_NAUDIO_WAVE_FILE_READER
                            Position = 0;
                        }

                        // Wraps at the end of the stream even when the last read filled the
                        // request.
                        if (Position >= Length) {
                            Position = 0;
                        } 
                    }
                    bytesRead += readFromChildStream;
                }
            }
            else {
                bytesRead = base.Read(buffer, offset, numBytes);
            }
            return bytesRead;
        }

        #endregion


        /// <summary>
        /// Runs once per block on the reading thread. BufferReady is queued to the UI dispatcher,
        /// while StreamVolumeChanged is raised synchronously. Both args objects are reused for
        /// every block, so handlers should copy what they keep.
        /// </summary>
        private void ProcessData(byte[] buffer) {
            {
                // The local copy keeps the handler from becoming null between the check and the
                // invoke.
                var temp = BufferReady;
                AudioSamplesAggregator.UpdateChannelData(buffer);

                float[] floatBuffer = AudioSamplesAggregator.ChannelData;
                if (temp != null) {
                    cachedDispatcher.BeginInvoke(new Action(() => temp(this,
                        cachedAudioBufferReadyEventArgs.Rebuild(floatBuffer, AudioSamplesAggregator)))
                        );
                }
                Buffer.BlockCopy(floatBuffer, 0, buffer, 0, buffer.Length);
                try {
                    // Samples are treated as interleaved stereo: even indices are left and odd are
                    // right. With an odd length or a single channel the index goes out of range,
                    // and the exception is swallowed.
                    for (int i = 0; i < floatBuffer.Length; i++) {
                        maxVolumeValue[0] = Math.Max(maxVolumeValue[0], floatBuffer[i]);
                        i++;
                        maxVolumeValue[1] = Math.Max(maxVolumeValue[1], floatBuffer[i]);
                    }
                }
                catch (Exception) {
                }
            }

            // If the position has not moved since the last block, the peaks are discarded and no
            // event is raised.
            if (Position == oldPosition) {
                Array.Clear(maxVolumeValue, 0, 2);
                return;
            }

            oldPosition = Position;

            // The clone gives subscribers a snapshot that the clear below does not wipe.
            cachedStreamVolumeEventArgs.MaxSampleValues = (float[])maxVolumeValue.Clone();
            cachedStreamVolumeEventArgs.Left = maxVolumeValue[0];
            cachedStreamVolumeEventArgs.Right = maxVolumeValue[1];

            if (StreamVolumeChanged != null) {
                StreamVolumeChanged(this, cachedStreamVolumeEventArgs);
            }
            Array.Clear(maxVolumeValue, 0, 2);
        }

        /// <summary>
        /// Drops buffered blocks so the next Read refills from the current source position.
        /// </summary>
        internal void FlushInternalBuffer() {
            if (audioBuffer.Count > 0) {
                audioBuffer.Clear();
            }
        }

        public event EventHandler<StreamVolumeEventArgs> StreamVolumeChanged;
        public event EventHandler<AudioBufferEventArgs> BufferReady;

        /// <summary>
        /// A looping stream never runs out, so it always reports data.
        /// </summary>
        public override bool HasData(int count) {
            if (EnableLooping) {
                return true;
            }
            return base.HasData(count);
        }
        /// <summary>
        /// Repeat start
        /// </summary>
        public long RepeatStart {
            get { return repeatStart; }
            set { repeatStart = value; }
        }

        /// <summary>
        /// Repeat end
        /// </summary>
        public long RepeatEnd {
            get { return repeatEnd; }
            set { repeatEnd = value; }
        }

        /// <summary>
        /// Enable looping
        /// </summary>
        public bool EnableLooping {
            get { return enableLooping; }
            set { enableLooping = value; }
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
    }
}
