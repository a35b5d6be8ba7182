namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Possible query serialisation formats.
	/// </summary>
	public enum QuerySerializationFormat
	{
		/// <summary>
		/// Outputs a printable String value (folding, checksums).
		/// </summary>
		EncodedString = 0,

		/// <summary>
		/// Outputs a XML document (serialisation).
		/// </summary>
		Xml = 1,

		/// <summary>
		/// Outputs binary serialisation (compression).
		/// </summary>
		Binary = 2
	}
}
