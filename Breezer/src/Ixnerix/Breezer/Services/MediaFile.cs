using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Threading;
using NAudio.Wave;
using NAudio.WindowsMediaFormat;
using Ixnerix.Breezer.Decoders;
using Ixnerix.Solvorix.Core;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// Represents a media file such as *.mp3 or *.wav.
    /// Incluting properties about it's lenght, bitrate and the audiocontent itself.
    /// </summary>
    [Serializable]
    public class MediaFile : FileSystemItem
    {
        /// <summary>
        /// Indicated if scanning should be performed in the task factory.
        /// It's a lot faster to use this option on multicore machines.
        /// </summary>
        const bool useTaskFactory = true;

        /// <summary>
        /// String that tells us if a media media file holds unknown media type.
        /// </summary>
        const string unknown = "Unknown";

        /// <summary>
        /// Stack that holds all the queues MediaFiles
        /// </summary>
        static Stack<MediaFile> queuedScans = new Stack<MediaFile>();

        #region fields
        TimeSpan length;
        long size;
        string format;
        string chunkData;
        bool isScanning;
        string type;
        int bitsPerSecond, samplesPerSecond, channels, bitsPerSample;
        CuePointCollection cues;
        CuePointCollection tapPadCues;
        int tempo;
        bool hasAcidMetadata;
        bool hasMumaMetadata;
        Dictionary<string, string> tags;
        bool loaded = false;
        static bool decodeRiffChunks = false;
        static bool doDeepScan = false;
        static int scanQueueLength = 0;
        bool decodingError;
        #endregion

        /// <summary>
        /// If a file is not able to be decoded this will be true, and ofcourse the exception will be thrown too
        /// </summary>
        public bool DecodingError
        {
            get { return decodingError; }
            internal set
            {
                decodingError = value;
                NotifyPropertyChanged("DecodingError");
            }
        }

        /// <summary>
        /// Static Stack that holds all the MediaFiles scanning queued
        /// </summary>
        public static Stack<MediaFile> QueuedScans { get { return queuedScans; } }

        /// <summary>
        /// Returns the size of the scan queue
        /// </summary>
        public static int ScanQueueLength { get { return scanQueueLength; } }

        /// <summary>
        /// If set to true the media files will be scanned and added start and end cue points.
        /// </summary>
        public static bool AddStartAndEndCuePoints { get; set; }

        /// <summary>
        /// If set to true the scanning process will occure slower but all the details will be fetched from the files
        /// This includes cue points info, tempo and so on
        /// </summary>
        public static bool DoDeepScan
        {
            get { return doDeepScan; }
            set { doDeepScan = value; }
        }

        /// <summary>
        /// Gets and sets if RIFF chunk decoding is enabled
        /// </summary>
        public static bool DecodeRiffChunks
        {
            get { return decodeRiffChunks; }
            set { decodeRiffChunks = value; }
        }

        /// <summary>
        /// This property tells if the file is loaded and scanned. All fields information is valid when this is true.
        /// </summary>
        public bool Loaded
        {
            get { return loaded; }
            private set
            {
                loaded = value;
                NotifyPropertyChanged("Shadow");
                NotifyPropertyChanged("Rating");
                NotifyPropertyChanged("Loaded");
            }
        }

        /// <summary>
        /// Indicates if this instance really exists as a file on the disk
        /// </summary>
        public override bool Exists
        {
            get
            {
                return File.Exists(FullName);
            }
        }

        /// <summary>
        /// Gets the tags read from this file.
        /// </summary>
        public Dictionary<string, string> Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has mac osx metadata.
        /// </summary>
        /// <value>True if this instance has mac osx metadata; otherwise, false.</value>
        public bool HasMumaMetadata
        {
            get { return hasMumaMetadata; }
            set
            {
                hasMumaMetadata = value;
                NotifyPropertyChanged("HasMumaMetadata");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has acid metadata.
        /// </summary>
        /// <value>True if this instance has acid metadata; otherwise, false.</value>
        public bool HasAcidMetadata
        {
            get { return hasAcidMetadata; }
            set
            {
                hasAcidMetadata = value;
                NotifyPropertyChanged("HasAcidMetadata");
            }
        }

        /// <summary>
        /// Gets or sets the tempo.
        /// </summary>
        /// <value>The tempo.</value>
        public int Tempo
        {
            get { return tempo; }
            set
            {
                // Values above 250 are stored as 0, e.g. 300 becomes 0 while 250 is kept; zero and
                // negative values pass through.
                if (value > 250)
                    tempo = 0;
                else
                    tempo = value;
                NotifyPropertyChanged("Tempo");
            }
        }

        /// <summary>
        /// Gets the number of cue points in this file.
        /// </summary>
        /// <value>The number of cue points.</value>
        public int CuePointsCount
        {
            get
            {
                if (cues != null)
                    return cues.Points.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has cue points.
        /// </summary>
        /// <value>True if this instance has cue points; otherwise, false.</value>
        public bool HasCuePoints
        {
            // Needs at least two points; a file with a single cue point reports false.
            get { return cues.CuePointsCount > 1 ? true : false; }
        }

        /// <summary>
        /// Sets or Gets the Cue Points from this file
        /// </summary>
        public CuePointCollection Cues
        {
            get { return cues; }
            set
            {
                cues = value;
            }
        }

        /// <summary>
        /// Sets or Gets the Tap Pad Cue Points from this file.
        /// </summary>
        public CuePointCollection TapPadCues
        {
            get
            {
                return tapPadCues;
            }
            set
            {
                tapPadCues = value;
            }
        }

        /// <summary>
        /// Sets or Gets the decoded data from the riff chunks found in this file.
        /// </summary>
        public string ChunkData
        {
            get { return chunkData; }
            set
            {
                chunkData = value;
                NotifyPropertyChanged("ChunkData");
            }
        }

        /// <summary>
        /// Sets or Gets the length of this media file
        /// </summary>
        public TimeSpan Length
        {
            get { return length; }
            set
            {
                length = value;
                NotifyPropertyChanged("Length");
                NotifyPropertyChanged("LenghtAsString");
            }
        }

        /// <summary>
        /// Sets or Gets the size of the object in bytes (that means the file size)
        /// </summary>
        public long Size
        {
            get { return size; }
            set
            {
                size = value;
                NotifyPropertyChanged("Size");
                NotifyPropertyChanged("SizeAsString");
            }
        }

        /// <summary>
        /// Sets or Gets a string describing the media file format
        /// </summary>
        public string Format
        {
            get { return format; }
            set
            {
                format = value;
                NotifyPropertyChanged("Format");
            }
        }

        /// <summary>
        /// Sets or Gets a string describing the media file type
        /// </summary>
        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets or sets the samples per second.
        /// </summary>
        /// <value>The samples per second.</value>
        public int SamplesPerSecond
        {
            get { return samplesPerSecond; }
            set
            {
                samplesPerSecond = value;
                NotifyPropertyChanged("SamplesPerSecond");
            }
        }

        /// <summary>
        /// Gets the samples per millisecond.
        /// </summary>
        /// <value>The samples per millisecond.</value>
        public float SamplesPerMillisecond
        {
            get { return (float)SamplesPerSecond / 1000.0f; }
        }

        /// <summary>
        /// Sets or Gets a value desribing the bitrate of this media file object. (samples per second)
        /// </summary>
        public int BitsPerSecond
        {
            get { return bitsPerSecond; }
            set
            {
                bitsPerSecond = value;
                NotifyPropertyChanged("BitsPerSecond");
            }
        }

        /// <summary>
        /// Sets or Gets a value desribing the bitrate of this media file object. (samples per second)
        /// </summary>
        public int BitsPerSample
        {
            get { return bitsPerSample; }
            set
            {
                bitsPerSample = value;
                NotifyPropertyChanged("BitsPerSample");
            }
        }

        /// <summary>
        /// Sets or Gets a value indicating count of audio channels in the media file.
        /// </summary>
        public int Channels
        {
            get { return channels; }
            set
            {
                channels = value;
                NotifyPropertyChanged("Channels");
            }
        }

        /// <summary>
        /// Indicates if this instance is in scan mode
        /// </summary>
        public bool IsScanning
        {
            get { return isScanning; }
            set
            {
                isScanning = value;
                NotifyPropertyChanged("IsScanning");
            }
        }

        /// <summary>
        /// This property combines Path and Name which means that you get the full path to the file represented by this instance.
        /// </summary>
        public string FileName
        {
            get { return System.IO.Path.Combine(Path, Name); }
        }

        Brush color = Brushes.Black;

        /// <summary>
        /// Returns the lenght property as string.
        /// </summary>
        public string LenghtAsString
        {
            get { return SharedMethods.FormatTimeSpan(this.Length); }
        }

        /// <summary>
        /// Returns the size property as a formatted string.
        /// </summary>
        public string SizeAsString
        {
            get { return SharedMethods.SizeToString(Size); }
        }

        /// <summary>
        /// Overrided color property returning the correct transparent solid color brush 
        /// that corresponds to this track.
        /// </summary>
        public override Brush Color
        {
            get { return color; }
        }

        /// <summary>
        /// The object used for scanning tasks.
        /// </summary>
        static TaskFactory scanTaskFactory;

        /// <summary>
        /// The cancellation token source object.
        /// </summary>
        static CancellationTokenSource tokenSource;

        /// <summary>
        /// The cancellation token used for canceling pending scan tasks.
        /// </summary>
        static CancellationToken cancellationToken;

        /// <summary>
        /// Task that chains queued calls on the scan task factory.
        /// </summary>
        static Task latestScanTask;

        /// <summary>
        /// Internal default constructor.
        /// </summary>
        MediaFile() : base()
        {
            tags = new Dictionary<string, string>();
            cues = new CuePointCollection(this);
            tapPadCues = new CuePointCollection(this);

        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static MediaFile()
        {
            // Scans run on the default thread-pool scheduler. The factory itself is never
            // cancelled; cancellation goes through the token passed to each task.
            scanTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
            CreateCancellationToken();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFile"/> class.
        /// </summary>
        /// <param name="shadow">The shadow describing the file.</param>
        public MediaFile(FileSystemItemShadow shadow)
            : this()
        {
            this.Shadow = shadow;
            this.Path = shadow.Folder;
            this.Name = shadow.Filename;
            
            if (File.Exists(this.FileName))
            {
                FileInfo fi = new FileInfo(this.FileName);
                Size = fi.Length;
                Created = fi.CreationTime;
                Modified = fi.LastWriteTime;
            }

            ScanFile(shadow.FullPath);
        }

        public MediaFile(string path, string filename)
            : this()
        {
            this.Path = path;
            this.Name = filename;
            
            if (File.Exists(this.FileName))
            {
                FileInfo fi = new FileInfo(this.FileName);
                Size = fi.Length;
                Created = fi.CreationTime;
                Modified = fi.LastWriteTime;
            }

            Action action = delegate
            {
                try
                {
                    ScanFile(System.IO.Path.Combine(path, filename));
                }
                finally
                {
                    // The counters are checked before decrementing because ClearScanQueue may
                    // already have reset them to zero while this action was still running.
                    lock (queuedScans)
                    {
                        if (scanQueueLength > 0)
                            scanQueueLength--;
                        if (queuedScans.Count > 0)
                            queuedScans.Pop();
                    }
                }
            };

            lock (queuedScans)
            {
                scanQueueLength++;
                queuedScans.Push(this);
            }
            EnqueueScanAction(action);
        }

        /// <summary>
        /// Enqueues the scan action.
        /// </summary>
        /// <param name="action">The action.</param>
        private void EnqueueScanAction(Action action)
        {
            if (latestScanTask == null)
            {
                // if latestScanResultsTask is null this is the
                // first request so prime it with a new task
                latestScanTask =
                    scanTaskFactory.StartNew(action, cancellationToken);
            }
            else
            {
                // queue this request up after the most recently submitted one.
                latestScanTask = latestScanTask.ContinueWith(
                    (tsk) => action.Invoke(),
                    cancellationToken);
            }
        }

        /// <summary>
        /// Create a new cancellation token source so that we can cancel all the tasks in the scan task factory
        /// </summary>
        private static void CreateCancellationToken()
        {
            tokenSource = new CancellationTokenSource();
            cancellationToken = tokenSource.Token;
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Clears the scan queue.
        /// </summary>
        public static void ClearScanQueue()
        {
            // With nothing queued, the token is left alone and nothing is cancelled.
            if (queuedScans.Count == 0)
                return;

            // Cancelling the shared token cancels continuations that have not started yet. A scan
            // that is already running only sees it through the check at the start of ScanFile.
            tokenSource.Cancel();

            try
            {
                // Waiting on a cancelled or faulted chain throws AggregateException, which is
                // ignored here. The wait gives up after 10 seconds, so a long scan may still be
                // running when the queue is reset.
                latestScanTask.Wait(TimeSpan.FromSeconds(10));
            }
            catch (AggregateException)
            {
            }
            // A fresh source is needed afterwards: the old token stays cancelled, and every scan
            // enqueued later would otherwise be cancelled at once. It must come after the wait so
            // that the tasks being drained still see the cancelled token.
            CreateCancellationToken();
            lock (queuedScans)
            {
                scanQueueLength = 0;
                queuedScans.Clear();
            }
        }

        // Display the path.
        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// Rescans the file, forcing RIFF chunk decoding.
        /// </summary>
        /// <param name="decodeRiffChunk">if set to <c>true</c> [decode riff chunk].</param>
        public void Rescan(bool decodeRiffChunk)
        {
            tags.Clear();
            cues = new CuePointCollection(this);
            ScanFile(System.IO.Path.Combine(Path, FileName), true);
        }

        /// <summary>
        /// Scans the specified file and reads its format, length and metadata into this instance.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="forceRiffScan">If true the RIFF chunks are decoded regardless of the DecodeRiffChunks setting.</param>
        /// <exception cref="ApplicationException">Media file name is empty or the format block is null.</exception>
        private void ScanFile(string filename, bool forceRiffScan = false)
        {
            // Reads the static token at run time. A queued scan reaching this line after a cancel
            // throws OperationCanceledException and leaves this instance untouched. The same
            // applies to the synchronous scan in the shadow constructor.
            cancellationToken.ThrowIfCancellationRequested();

            if (!System.IO.File.Exists(filename))
            {
                // A missing file is only coloured DarkRed. Loaded and DecodingError stay false,
                // and no exception is thrown.
                color = Brushes.DarkRed;
                return;
            }

            // Lowers the priority of whatever thread runs the scan and does not restore it. For
            // the shadow constructor and Rescan, that is the caller's thread.
            System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Lowest;

            if (string.IsNullOrEmpty(filename))
                throw new ApplicationException("Media file name is empty, can't scan.");

            WaveStream readerStream = null;
            MediaFile mediaFile = this;
            WaveFormat waveFormat = null;

            // Here we go!!
            try
            {
                //Add general file infomation to the chunk decoding stringbuilder
                StringBuilder sb = new StringBuilder();

                string extension = System.IO.Path.GetExtension(filename).ToLower();

                #region Setting up the right decoder

                if (extension == ".mp3")
                    readerStream = new Mp3FileReader(filename);
                if (extension == ".wma")
                    readerStream = new WMAFileReader(filename);
                else if (extension == ".wav")
                    readerStream = new CueWaveFileReader(filename);
                else if (extension == ".aif" || extension == ".aiff")
                    readerStream = new AiffFileReader(filename);
                else if (extension == ".flac")
                    readerStream = new FLACFileReader(filename);
                else if (extension == ".rex" || extension == ".rx2" || extension == ".rx1" || extension == ".rcy")
                    readerStream = new REXFileReader(filename);

                #endregion

                // An extension not matched above leaves readerStream null, so this line throws.
                // The catch at the end then marks the file Unknown.
                waveFormat = readerStream.WaveFormat;
                sb.AppendFormat("WaveFormat: {0}\r\n", waveFormat);

                if (waveFormat == null)
                    throw new ApplicationException("Format block is null.");

                #region Handle NAudio CueWaveReader objects
                // Cue points, tags, tempo and chunk decoding are read only for WAV and REX files
                // with deep scan on. Other formats get just length and format data.
                if (readerStream is CueWaveFileReader && DoDeepScan)
                {
                    CueWaveFileReader cwfr = readerStream as CueWaveFileReader;
                    if (cwfr.Cues != null)
                    {
                        if (AddStartAndEndCuePoints)
                            mediaFile.Cues.AddCuePoint(0, "Start", "DarkRed");

                        for (int i = 0; i < cwfr.Cues.Count; i++)
                        {
                            mediaFile.Cues.AddCuePoint((int)cwfr.Cues[i].Position, cwfr.Cues[i].Label);
                        }

                        if (AddStartAndEndCuePoints)
                            mediaFile.Cues.AddCuePoint((int)((float)waveFormat.SampleRate / 1000.0f * readerStream.TotalTime.TotalMilliseconds), "End", "Red");
                    }

                    if (cwfr.Tags != null)
                    {
                        foreach (KeyValuePair<string, string> tag in cwfr.Tags)
                        {
                            // Dictionary.Add throws on a key that is already present. The
                            // exception reaches the outer catch and marks the file as a decoding
                            // error.
                            mediaFile.Tags.Add(tag.Key, tag.Value);
                        }
                    }

                    if (cwfr.HasAcidMetadata)
                    {
                        mediaFile.Tempo = Convert.ToInt32(cwfr.AcidMetadata["Tempo"]);
                        mediaFile.HasAcidMetadata = true;
                    }
                    // Checked after the ACID block, so when a file has both, the Muma tempo
                    // overwrites the ACID tempo. Either value is then limited by the Tempo setter.
                    if (cwfr.HasMumaMetadata)
                    {
                        mediaFile.Tempo = Convert.ToInt32(cwfr.MumaMetadata["Tempo"]);
                        mediaFile.HasMumaMetadata = true;
                    }

                    // Append chunk info to the stringbuilder for decoding it later
                    if (decodeRiffChunks || forceRiffScan)
                    {
                        foreach (RiffChunk chunk in cwfr.ExtraChunks)
                        {
                            sb.AppendFormat("Chunk: {0}, length {1}\r\n", chunk.IdentifierAsString, chunk.Length);

                            byte[] data = cwfr.GetChunkData(chunk);

                            DescribeChunk(chunk, sb, data);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("RIFF chunk decoding disabled.\r\n");
                    }
                    
                }
                #endregion

                #region Handle REX Files
                else if (readerStream is REXFileReader && DoDeepScan)
                {
                    REXFileReader rexReader = readerStream as REXFileReader;
                    // Integer division truncates, e.g. 120500 gives 120 and 999 gives 0.
                    mediaFile.Tempo = rexReader.RexInfo.fOriginalTempo / 1000;

                    // A failure partway through keeps the tags already added and skips the rest;
                    // the error is swallowed.
                    try
                    {
                        mediaFile.Tags.Add("Mail", new string(rexReader.RexCreatorInfo.fEmail));
                        mediaFile.Tags.Add("Copyright", new string(rexReader.RexCreatorInfo.fCopyright));
                        mediaFile.Tags.Add("Notes", new string(rexReader.RexCreatorInfo.fFreeText));
                        mediaFile.Tags.Add("Name", new string(rexReader.RexCreatorInfo.fName));
                        mediaFile.Tags.Add("Website", new string(rexReader.RexCreatorInfo.fURL));
                    }
                    catch 
                    {
                    }

                    for (int i = 0; i < rexReader.Cues.Count; i++)
                    {
                        mediaFile.Cues.AddCuePoint(rexReader.Cues[i].Position, rexReader.Cues[i].Label);
                    }
                }
                #endregion

                try
                {
                    mediaFile.Length = readerStream.TotalTime;
                    try
                    {
                        mediaFile.BitsPerSample = waveFormat.BitsPerSample;
                        // Stores the format's average bits per second, e.g. 1411200 for 44100 Hz,
                        // 16-bit, stereo PCM (44100 × 2 × 2 bytes × 8).
                        mediaFile.BitsPerSecond = waveFormat.AverageBytesPerSecond * 8;
                        mediaFile.SamplesPerSecond = waveFormat.SampleRate;
                        mediaFile.Channels = waveFormat.Channels;
                    }
                    catch(Exception e)
                    {
                        throw new ApplicationException("File format descriptor is null this might be an error in the decoding engine.", e);
                    }
                    mediaFile.ChunkData = sb.ToString();

                    // This local hides the type field. The short name goes into Format, and the
                    // Type property is written only in the catch below.
                    string type = "UNK";
                    if (extension == ".mp3") type = "MP3";
                    else if (extension == ".wav") type = "WAVE";
                    else if (extension == ".wma") type = "WMA";
                    else if (extension == ".aif" || extension == ".aiff") type = "AIFF";
                    else if (extension == ".rex" || extension == ".rx2" || extension == ".rx1" || extension == ".rcy") type = "REX";
                    else if (extension == ".flac") type = "FLAC";

                    mediaFile.Format = type;
                    // Set only after every field above has been written, so listeners to Loaded,
                    // Shadow and Rating see complete data.
                    Loaded = true;
                }
                finally
                {
                    // Disposes the reader on both success and failure, so the file handle is
                    // released before any exception leaves.
                    readerStream.Dispose();
                    readerStream = null;
                }
            }
            catch
            {
                if (readerStream != null)
                    readerStream.Dispose();
                // Marks the instance as failed, then rethrows the original exception. For queued
                // scans it ends up in the faulted task.
                mediaFile.Type = mediaFile.Format = MediaFile.unknown;
                mediaFile.DecodingError = true;
                throw;
            }
        }

        /// <summary>
        /// Decodes any known chunks that are handled by this program otherwise a hexdump of each chunk is generated.
        /// The result is appended to the decoding stringbuilder.
        /// </summary>
        /// <param name="chunk">RiffChunk</param>
        /// <param name="stringBuilder">Stringbuilder</param>
        /// <param name="data">byte[] chunk data</param>
        private static void DescribeChunk(RiffChunk chunk, StringBuilder stringBuilder, byte[] data)
        {
            string ai = string.Empty;
            switch (chunk.IdentifierAsString)
            {
                case "_PMX":
                case "iXML":
                case "bext": //This chunk can contain BEXT Timestamps!
                    ai = Encoding.UTF8.GetString(data);
                    // Every character outside 0x01–0x7F becomes a space, including NUL padding and
                    // any non-ASCII text.
                    ai = System.Text.RegularExpressions.Regex.Replace(ai, @"[^\x01-\x7F]", " ");
                    stringBuilder.AppendLine(ai);
                    break;
                case "strc":
                    try
                    {
                        DescribeStrc(stringBuilder, data);
                    }
                    catch
                    {
                        stringBuilder.AppendLine();
                        stringBuilder.AppendLine("Can not decode STRC riff chunk.");
                    }
                    break;
                default:
                    {
                        int i = 0;

                        stringBuilder.Append("\r\n");
                        // This is a poor-mans hexdump
                        foreach (byte ate in data)
                        {
                            stringBuilder.AppendFormat("{0:X2} ", ate);
                            // After every 8th byte, the same 8 bytes are added as text. A 20-byte
                            // chunk gives two lines with a text column and a last line of 4 hex
                            // bytes without one.
                            if (++i % 8 == 0)
                            {
                                try
                                {
                                    // i has already been incremented, so i - 8 is the first byte
                                    // of the group just printed. A UTF-8 sequence split across two
                                    // groups decodes to replacement characters, which the regex
                                    // turns into dots.
                                    ai = Encoding.UTF8.GetString(data, i - 8, 8);
                                    ai = System.Text.RegularExpressions.Regex.Replace(ai, @"[^\x01-\x7F]", ".");
                                    ai = ai.Replace("\t", ".");
                                    ai = ai.Replace("\b", ".");
                                    ai = ai.Replace("\n", ".");
                                    ai = ai.Replace("\r", ".");
                                    ai = ai.Replace("\f", ".");
                                    ai = ai.Replace("\v", ".");
                                    stringBuilder.Append(ai);
                                }
                                catch
                                {
                                } // http://msdn.microsoft.com/en-us/library/system.text.encoding.getstring.aspx

                                stringBuilder.Append("\r\n");
                            }
                        }

                        stringBuilder.Append("\r\n");
                        stringBuilder.Append("\r\n");
                        break;
                    }
            }
        }

        /// <summary>
        /// Header of seven little-endian Int32 values (on x86) at offsets 0–24, with the slice
        /// count at offset 4. Slice records of 32 bytes follow from offset 28. For example, the
        /// second slice starts at 60.
        /// </summary>
        private static void DescribeStrc(StringBuilder stringBuilder, byte[] data)
        {
            // These header reads are outside the try. Data shorter than 28 bytes throws to
            // DescribeChunk, which writes the "Can not decode" line.
            int unk1 = BitConverter.ToInt32(data, 0); // 0
            int slices = BitConverter.ToInt32(data, 4); // 2
            int unk2 = BitConverter.ToInt32(data, 8); // 0
            int unk3 = BitConverter.ToInt32(data, 12); // 0
            int unk4 = BitConverter.ToInt32(data, 16); // 0
            int unk5 = BitConverter.ToInt32(data, 20); // 0 2 8
            int unk6 = BitConverter.ToInt32(data, 24);

            stringBuilder.AppendFormat("{0} slices. unknown: {1},{2},{3},{4},{5},{6}\r\n", slices, unk1, unk2, unk3, unk4,
                                   unk5, unk6);
            int headerOffset = 28;
            // A record list cut short ends the loop silently, keeping the lines already written
            // for earlier slices.
            try
            {
                for (int i = 0; i < slices; i++)
                {
                    int sliceid = BitConverter.ToInt32(data, headerOffset);
                    int unknown1 = BitConverter.ToInt32(data, headerOffset + 4);
                    long position = BitConverter.ToInt64(data, headerOffset + 8);
                    long length = BitConverter.ToInt64(data, headerOffset + 16);
                    int unknown2 = BitConverter.ToInt32(data, headerOffset + 24);
                    int unknown3 = BitConverter.ToInt32(data, headerOffset + 28);
                    headerOffset += 32;

                    // Only position, length, slice id and the first trailing value are printed.
                    // unknown1 and unknown3 are read but not shown.
                    stringBuilder.AppendFormat("Pos: {2},{3} unknown: {0},{4}\r\n", sliceid, unknown1, position, length,
                                           unknown2, unknown3);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
