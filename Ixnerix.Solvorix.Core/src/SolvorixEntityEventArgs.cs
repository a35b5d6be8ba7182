using System;

namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Event payload carrying the entity the event is about.
    /// </summary>
    [Serializable]
    public class SolvorixEntityEventArgs<T> : EventArgs where T : Entity
    {
        private readonly T entity;

        public T Entity
        {
            get { return entity; }
        }

        public SolvorixEntityEventArgs(T entity)
        {
            this.entity = entity;
        }
    }
}
