using System;
using System.Windows.Threading;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// Runs an accessor on the thread that owns the object, so it can be called from any thread.
    /// </summary>
    public static class DispatcherObjectExtensions
    {
        public static T Dispatch<T>(this DispatcherObject source, Func<T> func)
        {
            if (source.CheckAccess())
                return func();
            return source.Dispatcher.Invoke(func);
        }

        public static void Dispatch<TSource>(this TSource source, Action<TSource> action) where TSource : DispatcherObject
        {
            if (source.CheckAccess())
                action(source);
            else
                source.Dispatcher.Invoke(action, source);
        }
    }
}
