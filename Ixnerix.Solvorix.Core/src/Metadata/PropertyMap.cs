using System.Globalization;
using System;

namespace Ixnerix.Solvorix.Core.Metadata {
  /// <summary>
  /// Describes the relationship between a property and a table column
  /// </summary>
  [Serializable()]
  public struct PropertyMap {
    /// <summary>
    /// Gets or sets the name of the property
    /// </summary>
    public string PropertyName;

    /// <summary>
    /// Gets or sets the name of the column for this property
    /// </summary>
    public string ColumnName;

    /// <summary>
    /// Gets or sets a human readable name for the property (can used during binding)
    /// </summary>
    public string FriendlyName;

    /// <summary>
    /// Gets or sets a description, maybe used in a tooltip
    /// </summary>
    public string Description;

    /// <summary>
    /// Gets or sets the type of the column
    /// </summary>
    public string DataType;

    /// <summary>
    /// Gets or sets true if this property is being used as direct (not reflected) property.
    /// </summary>
    public bool Direct;

    /// <summary>
    /// Gets or sets the default value for this puroprty.
    /// </summary>
    public object DefaultValue;

    /// <summary>
    /// Gets or sets true if the underling column is a Timespamp column
    /// </summary>
    public bool Timestamp;

    /// <summary>
    /// Gets or sets true if the underling value is nullable
    /// </summary>
    public bool Nullable;

    /// <summary>
    /// Gets or sets the SQL Type of the value (try to use one supporting Double.Max or Decimal.Max)
    /// </summary>
    public string SqlType;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is a clr object (eg. inherits from System.Object).
    /// </summary>
    /// <value>
    /// A value indicating if the mapped property is inherits from System.Object.
    /// </value>
    public bool ClrObject;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyMap"/> class.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="propertyName">Name of the property.</param>
    public PropertyMap(string columnName, string propertyName) {
      // A struct constructor must assign every field before it returns, so a new field needs a
      // line here. Only this constructor gives DataType "System.Object" and empty strings.
      // default(PropertyMap) leaves all strings null and all flags false.
      this.ColumnName = columnName;
      this.PropertyName = propertyName;
      this.Direct = false;
      this.Timestamp = false;
      this.DefaultValue = null;
      this.FriendlyName = string.Empty;
      this.Description = string.Empty;
      this.DataType = "System.Object";
      this.Nullable = false;
      this.SqlType = string.Empty;
      this.ClrObject = false;
    }

    /// <summary>
    /// A textual representation of the object.
    /// </summary>
    /// <returns>Returns a textual representation of the object.</returns>
    public override string ToString() {
      // The doubled braces print literal braces, for example "{Column:USER_ID, Property: UserId}".
      // The invariant culture keeps the output the same on every machine.
      return string.Format(CultureInfo.InvariantCulture, "{{Column:{0}, Property: {1}}}", ColumnName, PropertyName);
    }
  }
}
