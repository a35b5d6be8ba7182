/*
 * Carries one item of any type as a read-only event payload.
 */
using System;

namespace Ixnerix.Breezer.Services
{
    public class FeedItemEventArgs<T> : EventArgs
    {
        public FeedItemEventArgs(T item) {
            this.Item = item;
        }

        public T Item { get; private set; }
    }
}
