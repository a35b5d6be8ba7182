using System;
using System.Windows;
using System.Windows.Data;
using Ixnerix.Breezer.Services;
using IO = System.IO;

namespace Ixnerix.Breezer.Converters
{
	/// <summary>
	/// Converts the full path of a file in visible object name
	/// </summary>
	[ValueConversion(typeof(string), typeof(string))]
	public class PathToNameConverter : IValueConverter
	{
		public static PathToNameConverter Instance = new PathToNameConverter();

		#region IValueConverter Members

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The <see cref="T:System.Type"/> of object expected by the binding target.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">The culture information to be used during the conversion.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A value that is not a Folder makes path null, and it is then shown as no name.
			Folder path = value as Folder;
		#region Code
			if ((path == null) || string.IsNullOrEmpty(path.Path))
				return "nill";
			string result = path.Path;
			// A length of 3 is treated as a drive root, such as "C:\". The volume label is shown
			// when there is one.
			if (result.Length == 3)
			{
				IO.DriveInfo di = new IO.DriveInfo(path.Path);
				try
				{
					string label = di.VolumeLabel;
					// An empty label shows only the root path.
					if (label.Length == 0) return result;
					else return string.Format("{0} ({1})", label, result);
				}
				catch (IO.IOException)
				{
					// not ready, for instance an empty vm may be mounted as an empty floppy drive in the image manager
					return result + " (not ready)";
				}
				catch
				{
					// In all other doubt return only the drive letter and let's the effects go out
					return result;
				}
			}
			else // strips the path and I return only the directory
				return IO.Path.GetFileName(path.Path);
				#endregion
				
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}		

		#endregion
	}
}
