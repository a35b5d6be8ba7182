using System.Collections.Generic;
using System;

namespace Ixnerix.Solvorix.Core.Metadata {
  /// <summary>
  /// Collection of query bags (that is, a collection of storeors for all available queries that can be performed on shadows (if their class supports it)).
  /// </summary>
  [Serializable]
  public class QueryStoreCollection : List<QueryBag> {

    /// <summary>
    /// Gets the query bag that matches the supplied entity name.
    /// </summary>
    /// <value>
    /// The query bag that matches the supplied entity name.
    /// </value>
    public QueryBag this[string entityName] {
      // This is a linear, case-sensitive search, and the first match wins. An unknown name throws
      // SolvorixException instead of returning null.
      get {
        foreach(QueryBag bag in this) {
          if(bag.EntityName == entityName)
            return bag;
        }
        throw new SolvorixException(Messages.ToBeSupplied);
      }
    }

    /// <summary>
    /// Creates a new storage bag with the supplied names and stoe it in the collection.
    /// </summary>
    /// <param name="entityName">Name of the entity.</param>
    /// <param name="tableName">Name of the table.</param>
    public void CreateStore(string entityName, string tableName) {
      // Names are not checked for duplicates. A second bag with the same entity name can never be
      // reached through the name indexer.
      this.Add(new QueryBag(entityName, tableName));
    }
  }
}
