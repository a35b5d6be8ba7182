using System;
using System.Diagnostics;

namespace App
{
    /// <summary>
    /// Measures the processor time this process used between two calls, as a percentage of the
    /// wall-clock time that passed over all processors.
    /// </summary>
    public sealed class ResourceUsage
    {
        private TimeSpan lastProcessorTime;
        private DateTime lastCheck;

        public ResourceUsage()
        {
            lastProcessorTime = Process.GetCurrentProcess().TotalProcessorTime;
            lastCheck = DateTime.UtcNow;
        }

        /// <summary>
        /// The share of the processors used since the previous call (or since construction), from 0
        /// to 100.
        /// </summary>
        public short GetCPUUsage()
        {
            TimeSpan processorTime = Process.GetCurrentProcess().TotalProcessorTime;
            DateTime now = DateTime.UtcNow;
            double elapsed = (now - lastCheck).TotalMilliseconds * Environment.ProcessorCount;
            double used = (processorTime - lastProcessorTime).TotalMilliseconds;

            lastProcessorTime = processorTime;
            lastCheck = now;

            if (elapsed <= 0) return 0;
            return (short)Math.Max(0, Math.Min(100, Math.Round(used * 100 / elapsed)));
        }
    }
}
