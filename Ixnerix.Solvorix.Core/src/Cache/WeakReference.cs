using System;

namespace Ixnerix.Solvorix.Core.Cache
{
    /// <summary>
    /// A weak reference with a typed target.
    /// </summary>
    public class WeakReference<T> : WeakReference where T : class
    {
        public WeakReference(T target)
            : base(target)
        {
        }

        public new T Target
        {
            get { return base.Target as T; }
        }
    }
}
