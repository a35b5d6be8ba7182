using System;
using System.Globalization;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Helpers that bracket identifiers and render values as T-SQL literals.
	/// </summary>
	internal static class Formatter
	{
		/// <summary>
		/// A collection of T-SQL keywords, that, when used as column names, must have the actual name enclosed in square brackets
		/// </summary>
		public static string[] ReserveredKeyword = new string[] { "Order" };

		/// <summary>
		/// The value is trimmed, and a leading '@' marks it as a parameter name.
		/// </summary>
		public static bool IsParameter(object value)
		{
			string parm = value.ToString();
			parm = parm.Trim();
			return parm.StartsWith("@");
		}

		/// <summary>
		/// Checks whether the specified word is a reserved T-SQL keyword: in that case assures it is enclosed
		/// into square brackets
		/// </summary>
		public static void Verify(ref string word)
		{
			if (string.IsNullOrEmpty(word)) throw new SolvorixException(Messages.ToBeSupplied);
			for (int i = 0; i < ReserveredKeyword.Length; i++)
			{
				// The match is exact and case-sensitive, so "order" and "[Order]" are left
				// unchanged.
				if ((word == ReserveredKeyword[i]) && !IsParameter(word)) SurroundWithSquareBracket(ref word);
			}
		}

		/// <summary>
		/// If the specified name contains a dot, encloses the whole name into square brackets
		/// </summary>
		public static string FormatColumnName(string name)
		{
			if (name.Contains("."))
			{
				SurroundWithSquareBracket(ref name);
			}
			return name;
		}

		/// <summary>
		/// DBNull is returned unchanged. Strings and Guids are quoted with embedded quotes doubled,
		/// so O'Brien becomes 'O''Brien'. DateTime values are quoted in ISO 8601 form. Other value types use ToString.
		/// </summary>
		public static object FormatValue(object value)
		{
			if (value == DBNull.Value) return value;
			var type = value.GetType();
			if (type == typeof(Guid) || type == typeof(string))
			{
				return string.Format("'{0}'", value.ToString().Replace("'", "''"));
			}
			if (type == typeof(DateTime))
			{
				return string.Format("'{0}'", ((DateTime)value).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff", CultureInfo.InvariantCulture));
			}
			if (type.IsValueType)
			{
				return value.ToString();
			}
			// Reference types other than string are rejected.
			throw new SolvorixException();
		}

		/// <summary>
		/// Trims, then adds only the missing brackets. "Order" becomes "[Order]", and "[Order]" is
		/// unchanged.
		/// </summary>
		public static void SurroundWithSquareBracket(ref string value)
		{
			value = value.Trim();
			if (!value.StartsWith("[")) value = '[' + value;
			if (!value.EndsWith("]")) value = value + ']';
		}
	}
}
