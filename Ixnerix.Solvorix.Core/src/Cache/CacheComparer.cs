/*
 * Orders weak references to cacheable items so that references with a null target sort before live
 * ones, and live ones sort by their cache tag's timestamp.
 */
using System;
using System.Collections.Generic;

namespace Ixnerix.Solvorix.Core.Cache
{
    /// <summary>
    /// Order weak references by time of insertion/access.
    /// </summary>
    public class CacheComparer : IComparer<WeakReference<ICacheable>>
    {
        public int Compare(WeakReference<ICacheable> x, WeakReference<ICacheable> y)
        {
            
            if (x.Target == null)
            {
                if (y.Target == null)
                {
                    return 0;
                }
                else
                {
                    // A dead x ranks below a live y, so collected references sort ahead of every
                    // live one.
                    return -1;

                }
            }
            else
            {
                if (y.Target == null)
                {
                    return 1;
                }
                else
                {
                    CacheTag tagX = x.Target.CacheTag;
                    CacheTag tagY = y.Target.CacheTag;
                    // An earlier timestamp gives a negative result, so an ascending sort puts the
                    // oldest live entry first.
                    return tagX.Timestamp.CompareTo(tagY.Timestamp);
                }
        
            }
            
        }
    }
}
