using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// Abstract base class for Player extensions.
    /// Extensions have the ability to respond to Player Events
    /// </summary>
    public abstract class PlayerExtension
    {
        private bool isEnabled;
        private ExtensionManager manager;

        /// <summary>
        /// The name of the extension
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the player this extension belongs to
        /// </summary>
        public AudioPlayer Player
        {
            // Throws NullReferenceException if read before OnAdd has assigned the manager.
            get { return manager.Player; }
        }

        /// <summary>
        /// Returns whether the extension is currently enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// Called when the Extension is added to the ExtensionManager,
        /// overrides should always call the <i>base</i> method before any other code
        /// </summary>
        /// <param name="manager"></param>
        public virtual void OnAdd(ExtensionManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Called when a new file is being loaded
        /// </summary>
        /// <param name="media"></param>
        public virtual void OnMediaLoad(MediaFile media)
        {
        }

        /// <summary>
        /// Called when the previously loaded file is being unloaded
        /// </summary>
        public virtual void OnMediaUnloaded()
        {
        }

        /// <summary>
        /// Called when the Volume has changed due to the playing audio stream
        /// </summary>
        /// <param name="buffer"></param>
        public virtual void OnVolumeChanged(float[] buffer)
        {
        }

        /// <summary>
        /// Called when playback is started
        /// </summary>
        public virtual void OnPlaybackStarted()
        {
        }

        /// <summary>
        /// Called when playback has stopped
        /// </summary>
        public virtual void OnPlaybackStopped()
        {
        }
    }

    /// <summary>
    /// ExtensionManager handles request for PlayerExtensions.
    /// It also keep track of extensions and groups them.
    /// </summary>
    public class ExtensionManager
    {
        private readonly AudioPlayer player;
        private readonly ObservableCollection<PlayerExtension> extensions;

        private MediaFile currentFile;
        private CancellationTokenSource tokenSource;
        private CancellationToken cancellationToken;
        private Task pendingInitialization;

        internal AudioPlayer Player
        {
            get { return player; }
        }

        /// <summary>
        /// Gets the extension with the passed name
        /// </summary>
        /// <param name="name">The name of the extension</param>
        public PlayerExtension this[string name]
        {
            get
            {
                // Matches by exact, case-sensitive name and returns the first match, or null if
                // none; duplicate names shadow later ones.
                foreach (var extension in extensions)
                {
                    if (extension.Name == name)
                        return extension;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the extensions in the container
        /// </summary>
        public ObservableCollection<PlayerExtension> Extensions
        {
            get { return extensions; }
        }

        public ExtensionManager(AudioPlayer player)
        {
            this.extensions = new ObservableCollection<PlayerExtension>();

            this.player = player;
            CreateCancellationToken();
        }

        /// <summary>
        /// Adds an extension to the container
        /// </summary>
        /// <param name="extension"></param>
        public void AddExtension(PlayerExtension extension)
        {
            // The extension is added before OnAdd runs, so collection observers may see it before
            // its manager is set.
            Extensions.Add(extension);
            extension.OnAdd(this);
        }

        /// <summary>
        /// Handles events when a new file is loaded
        /// </summary>
        /// <param name="file"></param>
        public void OnMediaLoad(MediaFile file)
        {
            currentFile = file;

            if (pendingInitialization != null)
            {
                if (!pendingInitialization.IsCompleted)
                {
                    //cancel and wait for the pending task to complete before continuing (with a limited timeout)
                    tokenSource.Cancel();

                    try
                    {
                        // Waits at most fileLoadCancellationTimeout (10 seconds); a handler that
                        // ignores the token may still be running when the next load starts.
                        pendingInitialization.Wait(fileLoadCancellationTimeout);
                    }
                    catch (AggregateException)
                    {

                    }

                    // A cancelled source cannot be reset, so a fresh one is made before the next
                    // task captures cancellationToken.
                    CreateCancellationToken();
                }
            }

            // The task is started on every call, even when no earlier task was pending.
            pendingInitialization = Task.Run(() =>
                {
                    //First wait for the file to load, this might take a while
                    while (!currentFile.Loaded)
                    {
                        // Polls every 250 ms; cancellation is only noticed after a sleep, so a
                        // cancel takes up to 250 ms to be seen.
                        Thread.Sleep(250);
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    // Extensions are told about the load on a pool thread, whether or not they are
                    // enabled, unlike the volume and playback events.
                    foreach (var extension in extensions)
                    {
                        extension.OnMediaLoad(file);
                    }
                }, cancellationToken);
        }

        private void CreateCancellationToken()
        {
            tokenSource = new CancellationTokenSource();
            cancellationToken = tokenSource.Token;
            // The token is from a source created on the line above, so this check never throws
            // here.
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Upper bound on how long OnMediaLoad blocks its caller while the previous load task winds
        /// down.
        /// </summary>
        private static TimeSpan fileLoadCancellationTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Handles events when the prevously played file is being unloaded,
        /// this happen before OnMediaLoad when switching files
        /// </summary>
        public void OnMediaUnloaded()
        {
            // Unload notices are dropped until a file has been set and has finished loading, and
            // they reach disabled extensions too.
            if (CanProcessRequest())
                foreach (var extension in extensions)
                    extension.OnMediaUnloaded();
        }

        /// <summary>
        /// Handles events when the Volume has changed due to the playing audio stream
        /// </summary>
        /// <param name="buffer"></param>
        public void OnVolumeChanged(float[] buffer)
        {
            // Volume updates are ignored while no file is loaded; only enabled extensions receive
            // the buffer.
            if (CanProcessRequest())
                foreach (var extension in extensions)
                    if (extension.IsEnabled)
                        extension.OnVolumeChanged(buffer);
        }

        public T GetExtension<T>() where T : PlayerExtension
        {
            foreach (var ext in extensions)
            {
                // Returns the first extension assignable to T, so a base type matches its
                // subclasses in the order they were added.
                if (ext is T)
                    return ext as T;
            }
            return null;
        }

        /// <summary>
        /// Handles events when playback starts
        /// </summary>
        public void PlaybackStarted()
        {
            foreach (var extension in extensions)
                if (extension.IsEnabled)
                    extension.OnPlaybackStarted();
        }

        /// <summary>
        /// Handles events when playback stops
        /// </summary>
        public void PlaybackStopped()
        {
            foreach (var extension in extensions)
                if (extension.IsEnabled)
                    extension.OnPlaybackStopped();
        }

        private bool CanProcessRequest()
        {
            return currentFile != null && currentFile.Loaded;
        }
    }
}
