using System.Collections.Generic;
using System;

namespace Ixnerix.Solvorix.Core.Metadata {
  /// <summary>
  /// This class is used to target the builder interface, it hides the tedious task
  /// of instancing a new PropertyMap, and then agginging it to the collection.
  /// </summary>
  [Serializable]
  public class PropertyMapCollection : List<PropertyMap> {
    /// <summary>
    /// Adds a new mapping between the supplied table column and the supplied property.
    /// </summary>
    /// <param name="column">Name of the column.</param>
    /// <param name="property">Name of the property.</param>
    /// <returns>Returns the newly created PropertyMap</returns>
    public PropertyMap Add(string column, string property) {
      // PropertyMap is a struct, so the returned value is a copy. Setting fields on it does not
      // change the element stored in the list. Duplicate columns or properties are not rejected.
      PropertyMap map = new PropertyMap(column, property);
      Add(map);
      return map;
    }

    /// <summary>
    /// Determines whether collection contains a property whose associated column is the one passed in.
    /// </summary>
    /// <param name="column">The column name.</param>
    /// <returns>Returns true if the column name is mapped.</returns>
    public bool ContainsColumn(string column) {
      // This is a linear, ordinal, case-sensitive comparison, so "Id" and "ID" count as different
      // columns. A null argument matches only maps whose ColumnName is null.
      foreach(PropertyMap map in this) {
        if(map.ColumnName == column)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Determines whether collection contains the specified property name.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>Returns true if the property name is mapped.</returns>
    public bool ContainsProperty(string propertyName) {
      foreach(PropertyMap map in this) {
        if(map.PropertyName == propertyName)
          return true;
      }

      return false;
    }
  }
}
