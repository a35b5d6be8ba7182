using System;

namespace Ixnerix.Solvorix.Core.Cache
{
    /// <summary>
    /// The cache state of an object: when it entered (or was last reloaded into) the cache and how
    /// long it stays valid there.
    /// </summary>
    [Serializable]
    public class CacheTag : IDisposable, IDisposableState
    {
        private TimeSpan lifeTime = TimeSpan.FromSeconds(30.0);
        private DateTime timestamp = DateTime.Now;
        private DisposableState state = DisposableState.Alive;

        public TimeSpan LifeTime
        {
            get { return lifeTime; }
            set { lifeTime = value; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public DisposableState State
        {
            get { return state; }
        }

        /// <summary>
        /// True once disposed, or when more than the lifetime plus the tolerance has passed since
        /// the time stamp.
        /// </summary>
        internal bool IsExpired(TimeSpan tolerance)
        {
            return state != DisposableState.Alive || DateTime.Now - timestamp > lifeTime + tolerance;
        }

        public void ResetTimeStamp()
        {
            timestamp = DateTime.Now;
        }

        public void Dispose()
        {
            state = DisposableState.Disposed;
        }
    }
}
