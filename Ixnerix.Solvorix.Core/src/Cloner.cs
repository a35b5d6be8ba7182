using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;


namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Provides static methods for cloning an entity by serialization.
    /// </summary>
    public static class Cloner
    {
        /// <summary>
        /// This method guarantees that the cloned objects will be new entirely independent entities. The graph so created 
        /// will not have any relation with the old tree, thus all the entities in the cloned graph will have false for the 
        /// Persisted flag. Since the fields are copied as new, the field value will be copied on a newly created instance of
        /// type SolvorixObservableCollection
        /// </summary>
        public static T Clone<T>(T source)
        {
            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                // A null source returns null or default(T) without serializing anything.
                return default(T);
            }
            // Locking the source blocks other code that locks the same object while the graph is
            // serialized.
            lock (source)
            {
                // Only the static type T is checked. Non-serializable objects deeper in the graph
                // make BinaryFormatter throw instead.
                if (!typeof(T).IsSerializable)
                {
                    throw new ArgumentException("The type must be serializable.", "source");
                }

                IFormatter formatter = new BinaryFormatter();
                Stream stream = new MemoryStream();
                using (stream)
                {
                    formatter.Serialize(stream, source);
                    // The stream must be rewound to the start before deserializing, or Deserialize
                    // would read from the end.
                    stream.Seek(0, SeekOrigin.Begin);
                    return (T)formatter.Deserialize(stream);
                }
            }
        }
    }
}
