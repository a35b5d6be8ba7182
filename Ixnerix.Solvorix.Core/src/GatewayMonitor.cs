using System.Collections.Generic;

namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Counters of the gateway's work, raised with Interlocked by the code that does it.
    /// </summary>
    public static class GatewayMonitor
    {
        public static long OpenedConnections;
        public static long Transactions;
        public static long CommandIssued;
        public static long EntitiesInstatiated;
        public static long EntitiesRequested;
        public static long EntitiesFetchedFromCache;
        public static long CacheMissCounter;
        public static long EntitiesDeleted;
        public static long Exceptions;

        private static readonly Dictionary<string, long> entityCounters = new Dictionary<string, long>();

        /// <summary>
        /// Counts the entities built from the database, per entity type name.
        /// </summary>
        public static void IncreaseEntityCounter(Entity entity)
        {
            if (entity == null)
                return;
            string key = entity.GetType().Name;
            lock (entityCounters)
            {
                long count;
                entityCounters.TryGetValue(key, out count);
                entityCounters[key] = count + 1;
            }
        }
    }
}
