/*
 * Carries one read-only value of type T in event arguments, set once through the constructor.
 */
#region

using System;
using System.ComponentModel;

#endregion

namespace Ixnerix.Solvorix.Core
{
    [ImmutableObject(true)]
    [Serializable]
    public class SolvorixEventArgs<T> : EventArgs
    {
        private readonly T value;

        public T Value
        {
            get { return value; }
        }

        public SolvorixEventArgs(T value)
        {
            this.value = value;
        }
    }
}
