/*
 * Marks a duplicate key violation and can carry the Entity involved. The base constructors count
 * each new exception and may send a report.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnerix.Solvorix.Core
{
    [Serializable]
    public class DuplicateKeyViolationException 
        : SolvorixException
    {
        public DuplicateKeyViolationException( ) { }
        
        public DuplicateKeyViolationException(string message) 
            : base(message) 
        { }
        
        public DuplicateKeyViolationException(string message, Exception inner) 
            : base(message, inner) 
        { }

        /// <summary>
        /// Entity is assigned after the base constructor has already run any report, so that report
        /// shows no Entity value.
        /// </summary>
        public DuplicateKeyViolationException(string message, Entity entity)
            : base( message )
        {
            this.Entity = entity;
        }

        protected DuplicateKeyViolationException(SerializationInfo info, StreamingContext context) 
            : base(info, context) 
        { }
    }
}
