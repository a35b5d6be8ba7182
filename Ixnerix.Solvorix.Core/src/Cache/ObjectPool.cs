using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixnerix.Solvorix.Core.Cache
{
    /// <summary>
    /// The identity cache of the entities: one instance per key while it is alive and its cache tag
    /// has not expired. Entries are held weakly.
    /// </summary>
    public class ObjectPool
    {
        private readonly string name;
        private readonly Dictionary<string, WeakReference<ICacheable>> items = new Dictionary<string, WeakReference<ICacheable>>();
        private bool enableAutoRefresh;
        /// <summary>
        /// Seconds between two cleaning cycles when auto refresh is enabled.
        /// </summary>
        private int healthingCyclePeriod = 60;
        /// <summary>
        /// Most entries kept; the oldest are released first. Zero means no limit.
        /// </summary>
        private int releaseObjectLimit;
        /// <summary>
        /// Seconds an entry is still served after its lifetime has passed.
        /// </summary>
        private int refreshTolerance;
        private Timer healthingTimer;

        public ObjectPool(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public bool EnableAutoRefresh
        {
            get { return enableAutoRefresh; }
            set
            {
                enableAutoRefresh = value;
                ScheduleHealthing();
            }
        }

        public int HealthingCyclePeriod
        {
            get { return healthingCyclePeriod; }
            set
            {
                healthingCyclePeriod = value;
                ScheduleHealthing();
            }
        }

        public int ReleaseObjectLimit
        {
            get { return releaseObjectLimit; }
            set { releaseObjectLimit = value; }
        }

        public int RefreshTolerance
        {
            get { return refreshTolerance; }
            set { refreshTolerance = value; }
        }

        /// <summary>
        /// Returns the live, unexpired object cached under the key, or null.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (items)
                {
                    WeakReference<ICacheable> reference;
                    if (key == null || !items.TryGetValue(key, out reference))
                        return null;
                    ICacheable target = reference.Target;
                    if (target == null || IsExpired(target))
                    {
                        items.Remove(key);
                        return null;
                    }
                    return target;
                }
            }
        }

        /// <summary>
        /// Caches the object under the key, replacing what the key held, and starts its lifetime.
        /// </summary>
        public void Add(string key, ICacheable item)
        {
            if (key == null || item == null)
                return;
            if (item.CacheTag != null)
                item.CacheTag.ResetTimeStamp();
            lock (items)
            {
                items[key] = new WeakReference<ICacheable>(item);
                if (releaseObjectLimit > 0 && items.Count > releaseObjectLimit)
                    Release();
            }
        }

        public void Remove(string key)
        {
            if (key == null)
                return;
            lock (items)
                items.Remove(key);
        }

        public void Flush()
        {
            lock (items)
                items.Clear();
        }

        private bool IsExpired(ICacheable item)
        {
            return item.CacheTag != null && item.CacheTag.IsExpired(TimeSpan.FromSeconds(refreshTolerance));
        }

        /// <summary>
        /// Drops the collected and expired entries.
        /// </summary>
        private void Heal(object state)
        {
            lock (items)
            {
                foreach (string key in items.Keys.ToList())
                {
                    ICacheable target = items[key].Target;
                    if (target == null || IsExpired(target))
                        items.Remove(key);
                }
            }
        }

        /// <summary>
        /// Drops the oldest entries until the limit is met.
        /// </summary>
        private void Release()
        {
            Heal(null);
            CacheComparer comparer = new CacheComparer();
            foreach (KeyValuePair<string, WeakReference<ICacheable>> entry in items.OrderBy(pair => pair.Value, comparer).Take(items.Count - releaseObjectLimit).ToList())
                items.Remove(entry.Key);
        }

        private void ScheduleHealthing()
        {
            if (healthingTimer != null)
            {
                healthingTimer.Dispose();
                healthingTimer = null;
            }
            if (enableAutoRefresh && healthingCyclePeriod > 0)
                healthingTimer = new Timer(Heal, null, healthingCyclePeriod * 1000, healthingCyclePeriod * 1000);
        }
    }
}
