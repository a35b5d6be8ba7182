/*
 * Plays one audio file at a time through a selectable NAudio output device, and builds a waveform
 * summary of that file in the background. Load saves the old repeat range and stops playback, then
 * creates or reuses a device and opens the file. Opening picks a decoder by file extension, wraps
 * it in a LoopStream, hands that stream to the device and starts waveform generation. While audio
 * plays, volume notifications from the LoopStream are sent to the UI dispatcher, where looping,
 * end of file, the position text and extension updates are handled. A DispatcherTimer raises
 * Position changes for bindings while playback runs. A BackgroundWorker reads a second decoding
 * chain of the same file to fill WaveformData without moving the playback position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NAudio.Wave;
using NAudio.WindowsMediaFormat;
using Ixnerix.Breezer.Decoders;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.AudioKernel.Pitch;
using Ixnerix.Breezer;
using Ixnerix;
using NAudio.CoreAudioApi;
using WPFSoundVisualizationLib;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// Combines playback control, repeat-range looping, mute, extensions and waveform data behind
    /// the waveform, sound-player and property-change interfaces. Every file-dependent member reads
    /// the current LoopStream and returns a default such as 0 or false while no file is open.
    /// </summary>
    public class AudioPlayer : IDisposable, IWaveformPlayer, ISoundPlayer, INotifyPropertyChanged
    {
        private int fps = 25;
        private bool useWaspiEventSync = true;
        private string audioDriver = "WASPI";
        /// <summary>
        /// Latency in milliseconds, passed to the DirectSound and WASAPI devices. It is also the
        /// pause length when a DirectSound device is reused.
        /// </summary>
        private int requestedLatency = 40;
        /// <summary>
        /// Ticks every 25 ms to raise Position changes. It is started and stopped only through
        /// NotifyPropertyChanged("IsPlaying").
        /// </summary>
        private DispatcherTimer positionTimer = new DispatcherTimer();
        /// <summary>
        /// Guards changes to the repeat range and the looping flag. Play and Dispose lock on the
        /// instance itself instead.
        /// </summary>
        private readonly object threadLock = new object();
        private bool tryToKeepRepeatRangeOnFileLoad = true;
        /// <summary>
        /// Set for the duration of TryReset so that a nested call returns at once.
        /// </summary>
        bool inResetMethod = false;
        /// <summary>
        /// Volume saved by Mute and restored by Unmute.
        /// </summary>
        float oldVolume = 0;
        private string name;
        /// <summary>
        /// Copied into each new LoopStream when a file is opened.
        /// </summary>
        private int bufferBlocks = 16;
        private IWavePlayer device;
        private LoopStream loopStream;
        /// <summary>
        /// Looping state kept across files: Load applies it to the next LoopStream, and it decides
        /// whether the old repeat range survives the load.
        /// </summary>
        private bool lastLoopPlayerFlag;
        /// <summary>
        /// Volume to apply to the next stream. It is kept even while no stream exists, so a volume
        /// set before loading is not lost.
        /// </summary>
        private float lastVolume = 1;
        private string filename;
        private MediaFile mediaFile;
        /// <summary>
        /// Repeat bounds captured by Load from the previous stream, so they can be restored on the
        /// new one.
        /// </summary>
        private long oldRepeatStart;
        private long oldRepeatEnd;
        private string currentPositionAsString;
        private bool enableWaspiExclusiveMode;
        private string lastAsioDriverUsed;
        private bool reuseSoundDevice;

        #region Static properties
        public static string[] AsioDrivers
        {
            get
            {
                // Returns the names of the ASIO drivers that NAudio finds installed.
                // LastAsioDriverUsed must match one of these for the ASIO device to open.
                return AsioOut.GetDriverNames();
            }
        }

        public static Dictionary<string, string> WasapiDevices
        {
            get
            {
                // Lists only active render (output) endpoints. The key is the endpoint ID and the
                // value is a display name such as "Speakers (Realtek Audio)" built from both
                // friendly names.
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                Dictionary<string, string> dict = new Dictionary<string, string>();

                foreach (var k in devices)
                    dict.Add(k.ID, string.Format("{0} ({1})", k.FriendlyName, k.DeviceFriendlyName));

                return dict;
            }
        }
        #endregion

        public int BufferBlocks
        {
            get { return this.bufferBlocks; }
            set { this.bufferBlocks = value; }
        }

        public int Fps
        {
            get { return this.fps; }
            set { this.fps = value; }
        }


        // extensions go here 
        ExtensionManager extensionManager;

        public ExtensionManager ExtensionManager
        {
            get { return extensionManager; }
        }

        public bool UseWaspiEventSync
        {
            get { return this.useWaspiEventSync; }
            set { this.useWaspiEventSync = value; }
        }

        public bool EnableWaspiExclusiveMode
        {
            get { return this.enableWaspiExclusiveMode; }
            set { this.enableWaspiExclusiveMode = value; }
        }

        public string LastAsioDriverUsed
        {
            get { return this.lastAsioDriverUsed; }
            set { this.lastAsioDriverUsed = value; }
        }

        public string AudioDriver
        {
            get { return this.audioDriver; }
            set
            {
                // "WASPI" is the tag this class uses for WASAPI output. CreateDevice compares
                // against these same four strings.
                if (value != "DirectSound" && value != "ASIO" && value != "WaveOut" && value != "WASPI")
                    throw new ApplicationException("Invalid audio driver requested. Requested driver: " + value);

                // Only the WASAPI tag depends on the OS version; the other three tags are accepted
                // everywhere.
                if (!SharedMethods.IsVistaOrHigher && value == "WASPI")
                    throw new ApplicationException("WASAPI driver is supported in Vista and above. Driver tag: " + value);

                this.audioDriver = value;
            }
        }

        public int RequestedLatency
        {
            get { return this.requestedLatency; }
            set { this.requestedLatency = value; }
        }

        public bool TryToKeepRepeatRangeOnFileLoad
        {
            get { return this.tryToKeepRepeatRangeOnFileLoad; }
            set { this.tryToKeepRepeatRangeOnFileLoad = value; }
        }

        public bool ReuseSoundDevice
        {
            get { return this.reuseSoundDevice; }
            set { this.reuseSoundDevice = value; }
        }

        public IWavePlayer Device
        {
            get { return this.device; }
        }

        public LoopStream LoopStream
        {
            get { return this.loopStream; }
        }

        public string CurrentPositionAsString
        {
            get { return this.currentPositionAsString; }
        }

        public bool IsMuted
        {
            get
            {
                // Mute works by setting Volume to exactly 0, so any zero volume reads as muted.
                return this.Volume == 0;
            }
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool HasRepeatRange
        {
            get
            {
                if (this.loopStream == null)
                    return false;

                // A range counts only when the end is above 0 and the start is not negative.
                // ClearRepeatRegion sets both to -1, which makes this false.
                return this.loopStream.RepeatEnd > 0 && !(this.loopStream.RepeatStart < 0);
            }
        }

        public double RepeatStart
        {
            get
            {
                if (this.loopStream == null)
                    return 0;

                return this.loopStream.RepeatStart;
            }
            set
            {
                lock (this.threadLock)
                {
                    if (this.loopStream == null)
                        return;

                    // The double value is truncated to a long before it is stored, so values that
                    // differ only in their fraction part still compare unequal and raise the
                    // events again.
                    if (this.loopStream.RepeatStart != value)
                    {
                        this.loopStream.RepeatStart = (long)value;
                        this.NotifyPropertyChanged("RepeatStart");

                        // Each bound raises RepeatRangeChanged by itself, so setting both start
                        // and end produces two notifications.
                        if (this.RepeatRangeChanged != null)
                            this.RepeatRangeChanged(this, PlayerEventArgs.Empty);
                    }
                }
            }
        }
        public double RepeatEnd
        {
            get
            {
                if (this.loopStream == null)
                    return 0;

                return this.loopStream.RepeatEnd;
            }
            set
            {
                lock (this.threadLock)
                {
                    if (this.loopStream == null)
                        return;

                    // Works like RepeatStart: the value is truncated to a long, and both
                    // notifications are raised while the lock is held.
                    if (this.loopStream.RepeatEnd != value)
                    {
                        this.loopStream.RepeatEnd = (long)value;
                        this.NotifyPropertyChanged("RepeatEnd");

                        if (this.RepeatRangeChanged != null)
                            this.RepeatRangeChanged(this, PlayerEventArgs.Empty);
                    }
                }
            }
        }
        public string FileName
        {
            get { return this.filename; }
            set
            {
                this.filename = value;
            }
        }
        public float MinDb { get; set; }

        public float MaxDb { get; set; }

        private Dispatcher Dispatcher
        {
            // Always the application's dispatcher. Volume callbacks are marshalled here, so an
            // Application must exist.
            get { return Application.Current.Dispatcher; }
        }

        public bool IsPlaying
        {
            get
            {
                if (device == null)
                    return false;

                return device.PlaybackState == PlaybackState.Playing;
            }
        }

        public bool Loop
        {
            get
            {
                if (this.loopStream == null)
                    return false;

                return this.loopStream.EnableLooping;
            }
            set
            {
                // ToggleLooping already raises the Loop change when the value actually changes;
                // this setter raises it once more in every case.
                ToggleLooping(value, true);
                NotifyPropertyChanged("Loop");
            }
        }

        public float Volume
        {
            get
            {
                // Before any file is loaded, this returns the value that will be applied to the
                // next stream.
                if (loopStream == null)
                    return this.lastVolume;

                return loopStream.Volume;
            }
            set
            {
                // Stored first so that the next opened stream picks it up, even when no stream
                // exists yet.
                this.lastVolume = value;
                if (loopStream == null)
                    return;

                loopStream.Volume = value;
                NotifyPropertyChanged("Volume");
            }
        }

        public double Position
        {
            get
            {
                if (loopStream == null)
                    return 0;

                // Positions and durations in this class are in milliseconds.
                return loopStream.CurrentTime.TotalMilliseconds;
            }
            set
            {
                // Seeks are ignored silently when no stream is open or the stream cannot seek.
                if (loopStream == null || (!loopStream.CanSeek))
                    return;

                loopStream.CurrentTime = TimeSpan.FromMilliseconds(value);
            }
        }

        public double Duration
        {
            get
            {
                if (loopStream == null)
                    return 0;

                return loopStream.TotalTime.TotalMilliseconds;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Position changes fire every 25 ms, so one event-args instance is reused for them.
        /// </summary>
        private PropertyChangedEventArgs cachedPositionPropertyChangedEventArgs = new PropertyChangedEventArgs("Position");
        internal void NotifyPropertyChanged(string info)
        {
            // Nothing below runs when there are no subscribers, and that includes starting or
            // stopping the position timer.
            if (PropertyChanged != null)
            {
                if (info == "Position")
                {
                    PropertyChanged(this, cachedPositionPropertyChangedEventArgs);
                    return;
                }
                // "IsPlaying" is never raised to listeners. It only switches the position timer on
                // while the device is actually playing and off otherwise.
                if (info == "IsPlaying")
                {
                    if (IsPlaying)
                    {
                        this.positionTimer.Start();
                    }
                    else
                    {
                        this.positionTimer.Stop();
                    }

                    return;
                }

                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region events
        public event EventHandler<SampleEventArgs> OnSample;
        public event EventHandler<StreamVolumeEventArgs> OnVolumeChange;
        public event EventHandler<PlayerEventArgs> PlaybackStopped;
        public event EventHandler<PlayerEventArgs> RepeatRangeChanged;
        public event EventHandler<PlayerEventArgs> PlaybackStarted;
        public event EventHandler<PlayerEventArgs> LoopingStateChanged;
        public event EventHandler<PlayerEventArgs> Resetted;
        #endregion

        /// <summary>
        /// Registers the pitch tracker as the first extension and sets up the 25 ms position timer.
        /// It also ties cleanup to application exit, so it needs Application.Current to exist.
        /// </summary>
        public AudioPlayer(string name)
        {
            this.name = name;

            this.extensionManager = new ExtensionManager(this);
            this.extensionManager.AddExtension(new PitchTrackerExtension());

            this.positionTimer.Interval = TimeSpan.FromMilliseconds(25);
            this.positionTimer.Tick += new EventHandler(positionTimer_Tick);
            this.WireEvents();
        }

        void positionTimer_Tick(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Position");
        }

        public AudioPlayer(string name, int fps)
            : this(name)
        {
            // Only stored here; the timer interval stays at 25 ms no matter what this value is.
            this.fps = fps;
        }

        private void WireEvents()
        {
            Application.Current.Exit += new ExitEventHandler(Current_Exit);
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            // Releases the device playback and the open file when the application shuts down.
            Stop();
            CloseFile();
        }

        /// <summary>
        /// Raised by the LoopStream on the audio thread. All work is queued to the UI dispatcher,
        /// so properties and events here are touched on the UI thread only.
        /// </summary>
        private void OnVolumeChangeHandler(object sender, StreamVolumeEventArgs e)
        {
            StreamVolumeEventArgs args = e;
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Loop)
                    {
                        // Wraps playback back to the range start once it passes the range end. For
                        // example, with a range of 2,000 to 5,000 ms and a position of 5,030 ms,
                        // playback jumps to 2,000.
                        if (this.HasRepeatRange && Position > this.loopStream.RepeatEnd)
                        {
                            Position = RepeatStart;
                        }
                    }
                    else
                    {
                        // Without looping, playback is stopped once the position runs past the
                        // file's length.
                        if (Position > Duration)
                        {
                            Stop();
                        }
                    }

                    this.currentPositionAsString = SharedMethods.FormatTimeSpan(TimeSpan.FromMilliseconds(Position));

                    // Forwards the aggregated per-channel levels to every extension, such as the
                    // pitch tracker, before outside listeners see the event.
                    this.ExtensionManager.OnVolumeChanged(loopStream.AudioSamplesAggregator.ChannelData);

                    if (OnVolumeChange != null)
                       OnVolumeChange(this, args);

                }));
        }

        public void TryReset()
        {
            // A reset caused by a reset, for example from an event handler, does nothing.
            if (inResetMethod)
                return;
            try
            {
                this.inResetMethod = true;
                Stop(true);

                // The media is saved before UnloadFile, because CloseFile clears mediaFile.
                MediaFile media = mediaFile;
                UnloadFile();

                // The device is dropped completely, so the reload through Load builds a new one
                // from the current driver settings.
                if (device != null)
                {
                    GC.KeepAlive(device);
                    device.Dispose();
                    device = null;
                }

                if (media != null)
                {
                    // Reloads the same media, which rebuilds the input stream and the waveform.
                    this.Load(media);
                } 

                if (Resetted != null)
                    Resetted(this, PlayerEventArgs.Empty);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs even when the reload throws, so later resets are not blocked.
                this.inResetMethod = false;
            }
        }
        public void Play(bool fromUI = false)
        {
            lock (this)
            {
                // Does nothing when no file is loaded or the device is already playing. A loaded
                // file implies a device exists, because Load creates it first.
                if (mediaFile != null && device.PlaybackState != PlaybackState.Playing)
                {
                    // Discards any buffered audio so playback starts cleanly from the current
                    // position.
                    this.loopStream.FlushInternalBuffer();

                    // PlaybackStarted is raised before the device starts. The IsPlaying notice
                    // comes last, after the device reports Playing, so the position timer actually
                    // starts.
                    if (this.PlaybackStarted != null)
                        this.PlaybackStarted(this, new PlayerEventArgs(fromUI));

                    device.Play();

                    this.extensionManager.PlaybackStarted();

                    NotifyPropertyChanged("IsPlaying");
                }
                else
                    return;
            }
        }
        public void Stop(bool fromUI = false)
        {
            // Device work is skipped when the device is already stopped. PlaybackStopped is still
            // raised in every case, even with no device.
            if (device != null && device.PlaybackState != PlaybackState.Stopped)
            {
                device.Stop();

                this.extensionManager.PlaybackStopped();

                // Sends a zero level so that meters fall to silence instead of freezing on the
                // last value.
                if (OnVolumeChange != null)
                    OnVolumeChange(this, StreamVolumeEventArgs.Zero);

                NotifyPropertyChanged("IsPlaying");
            }

            if (this.PlaybackStopped != null)
                this.PlaybackStopped(this, new PlayerEventArgs(fromUI));
        }
        public void UnloadFile()
        {
            // Does nothing when no file is loaded, so Stop events are not raised needlessly.
            if (mediaFile == null)
                return;

            Stop();
            CloseFile();
        }
        public void ToggleMute(bool fromUI = false)
        {
            if (IsMuted == true)
                this.Unmute();
            else
                this.Mute();
        }
        public void Mute(bool fromUI = false)
        {
            // Only a positive volume is saved, so muting twice does not overwrite the saved value
            // with 0.
            if (Volume > 0)
            {
                oldVolume = Volume;
                Volume = 0;
            }

            NotifyPropertyChanged("IsMuted");
        }

        public void Unmute(bool fromUI = false)
        {
            // Restores the saved volume only while the volume is 0. Without an earlier Mute, the
            // saved value is 0, so the volume stays at 0.
            if (Volume == 0)
            {
                Volume = oldVolume;
            }

            NotifyPropertyChanged("IsMuted");
        }
        public void ToggleLooping(bool value, bool fromUI = false)
        {
            if (loopStream == null)
                return;

            // Returning early when nothing changes avoids both the jump to the range start and the
            // events.
            if (this.loopStream.EnableLooping == value)
                return;

            lock (this.threadLock)
            {
                if (loopStream != null)
                {
                    this.loopStream.EnableLooping = value;

                    // Turning looping on while a repeat range exists moves playback to the range
                    // start. Convert.ToInt32 rounds the value to whole milliseconds.
                    if (HasRepeatRange)
                    {
                        if (value == true)
                            Position = Convert.ToInt32(RepeatStart);
                    }
                }

                // Remembered so that Load applies the same looping state to the next file.
                this.lastLoopPlayerFlag = value;
            }

            NotifyPropertyChanged("Loop");

            if (this.LoopingStateChanged != null)
                this.LoopingStateChanged(this, PlayerEventArgs.Empty);
        }
        public void Pause(bool fromUI = false)
        {
            if (device == null)
                return;

            if (device.PlaybackState != PlaybackState.Paused)
            {
                device.Pause();
            }

            // Once paused, IsPlaying is false, so this notice stops the position timer.
            NotifyPropertyChanged("IsPlaying");
        }

        public void Dispose()
        {
            // Stops playback and releases the stream and then the device, in that order, under the
            // same lock that Play uses.
            lock (this)
            {
                Stop();
                CloseFile();
                if (device != null)
                {
                    device.Dispose();
                    device = null;
                }
            }

            // Removes the exit hook so that the application does not keep this player reachable.
            if (Application.Current != null)
                Application.Current.Exit -= Current_Exit;

            GC.SuppressFinalize(this);
        }

        public void Load(MediaFile media, bool enableAutoPlay = true)
        {
            if (loopStream != null)
            {
                // The old range is read before Stop and before the stream is replaced, because
                // OpenFile disposes the old stream.
                this.oldRepeatEnd = loopStream.RepeatEnd;
                this.oldRepeatStart = loopStream.RepeatStart;

                Stop();
            }

            // Must come before OpenFile, which calls device.Init with the new stream.
            EnsureDeviceCreated();

            try
            {
                this.filename = media.FileName;
                // Replaces loopStream, initializes the device with it and starts background
                // waveform generation.
                OpenFile(media.FileName);

                this.ExtensionManager.OnMediaLoad(media);

                // Set only after OpenFile, because OpenFile calls CloseFile, which clears
                // mediaFile.
                this.mediaFile = media;

                this.loopStream.EnableLooping = lastLoopPlayerFlag;

                // When keeping the range is turned off, the range is cleared. With keeping on but
                // looping off, the range is cleared too.
                if (this.TryToKeepRepeatRangeOnFileLoad == false)
                {
                    this.ClearRepeatRegion();
                }
                else if (this.lastLoopPlayerFlag == true)
                {
                    // The old range is kept only while looping is on. The end is clamped to the
                    // new stream's length, for example an old end of 90,000 ms with a 60,000 ms file
                    // gives 60,000. The start is not clamped.
                    this.RepeatEnd = oldRepeatEnd > this.Duration ? (long)this.Duration : oldRepeatEnd;
                    this.RepeatStart = oldRepeatStart;

                    // After the old range is restored, playback is moved to its start, rounded to
                    // whole milliseconds.
                    this.Position = Convert.ToInt32(this.RepeatStart);
                }
                else
                {
                    this.ClearRepeatRegion();
                }

                this.FileName = filename;
                NotifyPropertyChanged("Duration");

                // try to wait until the file has been loaded asynchronously.

                int cnt = 0;

                // Waits up to about 5 seconds (101 sleeps of 50 ms) for the media to report it has
                // loaded, then continues either way. This blocks the calling thread.
                while (!media.Loaded)
                {
                    Thread.Sleep(50);
                    cnt++;
                    if (cnt > 100)
                        break;
                }

            }
            catch (NAudio.MmException)
            {
                // Errors from the sound device are rethrown with FileName left as it is. Any other
                // failure clears FileName first.
                throw;
            }
            catch
            {
                this.FileName = string.Empty;
                throw;
            }

        }

        private void OpenFile(string filename)
        {
            this.filename = filename;
            // Releases the previous stream before building the new one, so only one LoopStream is
            // ever attached to the handler.
            CloseFile();
            CreateInputStream(filename);
            // Binds the device to the new stream. The device must already exist, which Load
            // ensures through EnsureDeviceCreated.
            device.Init(loopStream);
            GenerateWaveformData(filename);
        }

        private void CreateInputStream(string filename)
        {
            // The decoder is chosen only by the file extension, compared in lower case. An unknown
            // extension throws before any stream is assigned.
            string ext = Path.GetExtension(filename).ToLower();

            if (ext == ".wav")
                loopStream = OpenWavStream(filename);
            else if (ext == ".mp3")
                loopStream = OpenMp3Stream(filename);
            else if (ext == ".wma")
                loopStream = OpenWMAStream(filename);
            else if (ext == ".aif" || ext == ".aiff")
                loopStream = OpenAiffStream(filename);
            else if (ext == ".flac")
                loopStream = OpenFlacStream(filename);
            else if (ext == ".rex" || ext == ".rx2" || ext == ".rx1" || ext == ".rcy")
                loopStream = OpenRexStream(filename);
            else
                throw new InvalidOperationException("Unknown file extension");

            // Carries the remembered volume and buffer size over to the new stream.
            this.loopStream.Volume = lastVolume;
            this.loopStream.BufferBlocks = this.BufferBlocks;

            // This subscription drives looping, end-of-file handling, the position text and
            // extensions during playback.
            loopStream.StreamVolumeChanged += new EventHandler<StreamVolumeEventArgs>(OnVolumeChangeHandler);
        }

        private void CloseFile()
        {
            // Cleared even when no stream exists, so the player always counts as unloaded
            // afterward.
            this.mediaFile = null;
            if (loopStream == null)
                return;
            try
            {
                // Unsubscribes before disposing so that no late callback reaches a disposed
                // stream. Any error in this teardown is swallowed.
                this.loopStream.StreamVolumeChanged -= OnVolumeChangeHandler;
                GC.KeepAlive(loopStream);
                loopStream.Dispose();

                extensionManager.OnMediaUnloaded();
            }
            catch { }
        }

        private LoopStream OpenWMAStream(string fileName)
        {
            WaveStream inputStream = new WMAFileReader(fileName);

            try
            {
                // WMA input is converted to PCM, then block-aligned so that reads and seeks land
                // on whole sample frames.
                var mixer = WaveFormatConversionStream.CreatePcmStream(inputStream);

                var blockAlignedStream = new BlockAlignReductionStream(mixer);
                var s = new LoopStream(blockAlignedStream, blockAlignedStream.WaveFormat.Channels, blockAlignedStream.WaveFormat.SampleRate);

                return s;
            }
            catch
            {
                throw;
            }
        }

        private LoopStream OpenMp3Stream(string fileName)
        {
            WaveStream inputStream = new Mp3FileReader(fileName);

            try
            {
                // MP3 input is converted to PCM and block-aligned in the same way as WMA before it
                // is wrapped.
                var mixer = WaveFormatConversionStream.CreatePcmStream(inputStream);

                var blockAlignedStream = new BlockAlignReductionStream(mixer);
                return new LoopStream(blockAlignedStream, blockAlignedStream.WaveFormat.Channels, blockAlignedStream.WaveFormat.SampleRate);

            }
            catch
            {
                throw;
            }
        }

        private LoopStream OpenWavStream(string fileName)
        {
            WaveStream inputStream = new WaveFileReader(fileName);

            try
            {
                // WAV input is converted only when it is neither PCM nor IEEE float. Such files,
                // ADPCM for example, get the same PCM conversion and block alignment as MP3.
                if (inputStream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && inputStream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                {
                    inputStream = WaveFormatConversionStream.CreatePcmStream(inputStream);
                    inputStream = new BlockAlignReductionStream(inputStream);
                }
                return new LoopStream(inputStream, inputStream.WaveFormat.Channels, inputStream.WaveFormat.SampleRate);
            }
            catch
            {
                throw;
            }
        }

        
        private LoopStream OpenAiffStream(string fileName)
        {
            WaveStream inputStream = new AiffFileReader(fileName);

            try
            {
                // AIFF, FLAC and REX readers are wrapped directly, without format conversion.
                return new LoopStream(inputStream, inputStream.WaveFormat.Channels, inputStream.WaveFormat.SampleRate);
            }
            catch
            {
                throw;
            }
        }

        private LoopStream OpenFlacStream(string fileName)
        {
            WaveStream inputStream = new FLACFileReader(fileName);

            try
            {
                return new LoopStream(inputStream, inputStream.WaveFormat.Channels, inputStream.WaveFormat.SampleRate);
            }
            catch
            {
                throw;
            }
        }

        private LoopStream OpenRexStream(string fileName)
        {
            WaveStream inputStream = new REXFileReader(fileName);

            try
            {
                return new LoopStream(inputStream, inputStream.WaveFormat.Channels, inputStream.WaveFormat.SampleRate);
            }
            catch
            {
                throw;
            }
        }

        private void EnsureDeviceCreated()
        {
            // Only a DirectSound device is reused, and only when reuse is turned on; the thread
            // then waits one latency period. Every other case builds a new device.
            if (device == null)
                CreateDevice();
            else if (this.ReuseSoundDevice && device is DirectSoundOut)
                Thread.Sleep(this.RequestedLatency);
            else
                CreateDevice();
        }

        private void CreateDevice()
        {
            if (device != null)
            {
                GC.KeepAlive(device);
                // Unsubscribes before disposing so that the old device cannot report a stop to
                // this player.
                device.PlaybackStopped -= device_PlaybackStopped;
                device.Dispose();
                device = null;
            }

            if (AudioDriver == "DirectSound")
            {
                device = new DirectSoundOut(RequestedLatency);
            }
            else if (AudioDriver == "ASIO")
            {
                try
                {
                    // A missing driver name or the placeholder "Unknown" is treated as invalid, so
                    // it goes through the same fallback as a driver that fails to open.
                    if (LastAsioDriverUsed == "Unknown" || String.IsNullOrEmpty(LastAsioDriverUsed))
                        throw new ApplicationException("Invalid ASIO driver name.");

                    device = new AsioOut(LastAsioDriverUsed);
                }
                catch (Exception ex)
                {
                    string msg = string.Format(
                        "Can not create an ASIO device named '{0}'. Falling back to DirectX. Please check the program options to correct ASIO settings.\r\n\r\n{1}",
                        LastAsioDriverUsed, ex.Message);

                    // Changes the settings to DirectSound so that the next attempt succeeds, then
                    // throws the message. The device stays null after this failure.
                    AudioDriver = "DirectSound";
                    LastAsioDriverUsed = "Unknown";
                    throw new ApplicationException(msg);
                }
            }
            else if (AudioDriver == "WaveOut")
            {
                device = new WaveOut();
            }
            else if (AudioDriver == "WASPI")
            {
                // Exclusive or shared mode and event-driven sync come from the WASAPI options.
                // RequestedLatency is given in milliseconds.
                device = new WasapiOut(EnableWaspiExclusiveMode ? AudioClientShareMode.Exclusive : AudioClientShareMode.Shared,
                    UseWaspiEventSync, RequestedLatency);
            }

            // Every device created here reports its stops to this player.
            device.PlaybackStopped += new EventHandler<StoppedEventArgs>(device_PlaybackStopped);
        }

        void device_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Rewinds the stream to the start whenever the device stops, so the next Play starts
            // from the beginning. Errors during the rewind are ignored.
            if (this.LoopStream.Position > 0)
            {
                try
                {
                    this.LoopStream.Position = 0;
                    this.NotifyPropertyChanged("Position");
                }
                catch
                {
                }
            }

            if (this.PlaybackStopped != null)
                this.PlaybackStopped(this, PlayerEventArgs.Empty);
        }


        #region Waveform Generation

        /// <summary>
        /// Total floats in the compressed waveform, stored as left/right pairs, so 1000 gives 500
        /// points.
        /// </summary>
        int wavePoints = 1000;
        public int WaveformPrecision
        {
            get { return wavePoints; }
            set { wavePoints = value; }
        }

        private readonly BackgroundWorker waveGeneratorThread = new BackgroundWorker();
        /// <summary>
        /// Exists only while a waveform is being generated. The Sample handler writes levels into
        /// it during each read.
        /// </summary>
        AudioSamplesAggregator waveformAggregator;
        /// <summary>
        /// File waiting to be processed after the running generation has been cancelled.
        /// </summary>
        string pendingWaveformPath;

        /// <summary>
        /// Raw per-read levels, two floats (left, right) for every 256-byte read of the whole file.
        /// </summary>
        float[] fullLevelData;

        /// <summary>
        /// dataSize is the FFT size a spectrum display asks for; this player hands out no FFT
        /// data, so it is not kept.
        /// </summary>
        public void InitializeVisualizationEngine(int? dataSize = null)
        {
            // Rounds an odd count up so that values fit in left/right pairs, for example 999
            // becomes 1000. Must be called before loading a file, because generation needs the
            // worker handlers wired here.
            if (wavePoints % 2 == 1) wavePoints += 1;
            waveGeneratorThread.DoWork += waveformGenerateWorker_DoWork;
            waveGeneratorThread.RunWorkerCompleted += waveformGenerateWorker_RunWorkerCompleted;
            waveGeneratorThread.WorkerSupportsCancellation = true;

        }

        public void SetRepeatRange(double startTime, double endTime)
        {
            if (this.loopStream == null)
                return;

            try
            {
                // Start is set before end, and each setter raises its own change. Errors from
                // either setter are swallowed.
                this.RepeatStart = startTime;
                this.RepeatEnd = endTime;
            
            }
            catch
            {
                
            }
        }

        public void ClearRepeatRegion()
        {
            // -1 for both bounds makes HasRepeatRange false. When no stream is open, the setters
            // do nothing but the event below is still raised.
            this.RepeatStart = -1;
            this.RepeatEnd = -1;

            if (this.RepeatRangeChanged != null)
                this.RepeatRangeChanged(this, PlayerEventArgs.Empty);
        }

        float[] waveformData;
        public float[] WaveformData
        {
            get { return waveformData; }
            private set
            {
                var oldValue = waveformData;
                waveformData = value;
                // Notifies only when a different array is assigned. Callers always pass a fresh
                // clone, so every update is seen.
                if (oldValue != waveformData)
                    NotifyPropertyChanged("WaveformData");
            }
        }

        private void GenerateWaveformData(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            // A busy worker is asked to cancel, and the completed handler then starts it again for
            // the stored path. A WaveformPrecision of 0 turns generation off.
            if (waveGeneratorThread.IsBusy)
            {
                pendingWaveformPath = path;
                waveGeneratorThread.CancelAsync();
            }
            else if (!waveGeneratorThread.IsBusy && wavePoints != 0)
            {
                waveGeneratorThread.RunWorkerAsync(new WaveformGenerationParams(wavePoints, path));
            }

        }

        void waveformGenerateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restarts only after a cancelled run, using the path saved by GenerateWaveformData.
            if (e.Cancelled && !waveGeneratorThread.IsBusy && wavePoints != 0)
                waveGeneratorThread.RunWorkerAsync(new WaveformGenerationParams(wavePoints, pendingWaveformPath));
        }

        void waveformGenerateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads the player's current filename field, not the path passed in the parameters.
            // Nothing happens without a file name or a Synchronizer dispatcher.
            if (string.IsNullOrEmpty(filename) || Synchronizer.Dispatcher == null)
                return;

            var waveformGenerationParams = e.Argument as WaveformGenerationParams;

            WaveChannel32 waveStream = null;
            try
            {
                // A separate decoder for the same file, so reading it does not move the playback
                // position.
                waveStream = CreateWaveStream(filename);

                waveStream.Sample += waveStream_Sample;

                int frameLength = 256;
                // One iteration per 256-byte read. For example, 2,560,000 bytes gives 10,000 reads
                // and a samplesToRead of 20,000.
                int waveformLength = (int)waveStream.Length / frameLength;
                int samplesToRead = waveformLength * 2;
                var readBuffer = new byte[frameLength];

                // just for correct wave gen.
                this.waveformAggregator = new AudioSamplesAggregator(waveStream.WaveFormat.Channels, waveStream.WaveFormat.SampleRate);

                float maxLeftPointLevel = float.MinValue;
                float maxRightPointLevel = float.MinValue;


                int currentPointIndex = 0;

                float[] waveformCompressedPoints = new float[waveformGenerationParams.Points];
                List<float> waveformData = new List<float>(waveformGenerationParams.Points);
                List<int> waveMaxPointIndexes = new List<int>(waveformGenerationParams.Points);

                for (float i = 1; i <= waveformGenerationParams.Points; i++)
                {
                    // Read-count limit for each pair. With 20,000 and 1000 points the limits are
                    // 20, 40, 60 and so on, so each pair covers about 20 reads, and 500 pairs
                    // cover all 10,000 reads.
                    waveMaxPointIndexes.Add((int)Math.Round(samplesToRead * (i / waveformGenerationParams.Points), 0));
                }
                int readCount = 0;
                // Stops once all Points/2 pairs are filled. A read that throws, for example past
                // the end, also ends the loop.
                while (currentPointIndex * 2 < waveformGenerationParams.Points)
                {
                    try
                    {
                        // During this read, the Sample event passes each sample pair to the
                        // aggregator, which updates its peak levels.
                        waveStream.Read(readBuffer, 0, readBuffer.Length);
                    }
                    catch
                    {
                        if (Debugger.IsAttached)
                            Debugger.Break();
                        // catching a corruption while trying to read out-of-bound points. the cicle is not perfectly calculated.
                        break;
                    }

                    waveformData.Add(waveformAggregator.LeftMaxVolume);
                    waveformData.Add(waveformAggregator.RightMaxVolume);

                    if (waveformAggregator.LeftMaxVolume > maxLeftPointLevel)
                        maxLeftPointLevel = waveformAggregator.LeftMaxVolume;
                    if (waveformAggregator.RightMaxVolume > maxRightPointLevel)
                        maxRightPointLevel = waveformAggregator.RightMaxVolume;

                    if (readCount > waveMaxPointIndexes[currentPointIndex])
                    {
                        // When a boundary is passed, the peaks for that slice are stored as one
                        // pair, and the running maxima are reset for the next slice.
                        waveformCompressedPoints[currentPointIndex * 2] = maxLeftPointLevel;
                        waveformCompressedPoints[currentPointIndex * 2 + 1] = maxRightPointLevel;
                        maxLeftPointLevel = float.MinValue;
                        maxRightPointLevel = float.MinValue;
                        currentPointIndex++;
                    }

                    // After cancellation the loop ends, but the partial data below is still
                    // published before the completed handler restarts the worker.
                    if (waveGeneratorThread.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }



                    // Publishes partial results to the UI at background priority whenever
                    // currentPointIndex is a multiple of 256, and that includes 0.
                    if (currentPointIndex % 256 == 0)
                    {
                        Synchronizer.Dispatcher.Invoke(() => this.WaveformData = (float[])waveformCompressedPoints.Clone(), DispatcherPriority.Background);
                    }

                    readCount++;
                }

                // data for other parts of code
                var finalClonedData = (float[])waveformCompressedPoints.Clone();

                // Publishes the raw per-read levels and the final compressed waveform together on
                // the dispatcher thread.
                Synchronizer.Dispatcher.Invoke(() =>
                {
                    this.fullLevelData = waveformData.ToArray();
                    this.WaveformData = finalClonedData;
                });

            }
            finally
            {
                if (waveStream != null)
                {
                    // Unhooks and releases the reader in every case, even after errors or
                    // cancellation, and drops the aggregator.
                    waveStream.Sample -= waveStream_Sample;

                    waveStream.Close();
                    waveStream.Dispose();
                    waveStream = null;
                    this.waveformAggregator = null;
                }

            }
        }

        public WaveChannel32 CreateWaveStream(string filename)
        {
            // Uses the same extension rules as CreateInputStream. Only WAV gets a PCM conversion
            // here, and WaveChannel32 turns every input into 32-bit float stereo for the Sample
            // event.
            string ext = Path.GetExtension(filename).ToLower();
            WaveChannel32 ss = null;

            if (ext == ".wav")
            {
                WaveStream inputStream = new WaveFileReader(filename);
                
                if (inputStream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && inputStream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                {
                    inputStream = WaveFormatConversionStream.CreatePcmStream(inputStream);
                    inputStream = new BlockAlignReductionStream(inputStream);
                }
                ss = new WaveChannel32(inputStream);
            }
            else if (ext == ".mp3")
            {
                WaveStream inputStream = new Mp3FileReader(filename);
                ss = new WaveChannel32(inputStream);
            }
            else if (ext == ".wma")
            {
                WaveStream inputStream = new WMAFileReader(filename);
                ss = new WaveChannel32(inputStream);
            }
            else if (ext == ".aif" || ext == ".aiff")
            {
                WaveStream inputStream = new AiffFileReader(filename);
                ss = new WaveChannel32(inputStream);
            }
            else if (ext == ".flac")
            {
                WaveStream inputStream = new FLACFileReader(filename);
                ss = new WaveChannel32(inputStream);
            }
            else if (ext == ".rex" || ext == ".rx2" || ext == ".rx1" || ext == ".rcy")
            {
                WaveStream inputStream = new REXFileReader(filename);
                ss = new WaveChannel32(inputStream);
            }
            else
            {
                throw new ApplicationException("Unknown file extension. Can't create a wave stream for file '" + filename + "'");
            }
            return ss;
        }

        void waveStream_Sample(object sender, SampleEventArgs e)
        {
            // Collects every sample pair passed by WaveChannel32 during a read. It must only run
            // while waveformAggregator is set in DoWork.
            this.waveformAggregator.Add(e.Left, e.Right);
        }


        #region helper
        /// <summary>
        /// Arguments handed to the worker: the number of floats to produce and the file path.
        /// </summary>
        private class WaveformGenerationParams
        {
            public WaveformGenerationParams(int points, string path)
            {
                Points = points;
                Path = path;
            }
            public int Points { get; protected set; }
            public string Path { get; protected set; }
        }
        #endregion
        #endregion
    }
}
