using System;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Container object for update information
	/// </summary>
	public class UpdateInfo
	{
		/// <summary>
		/// Values are fixed at construction, so an instance cannot change after the service answers
		/// are read.
		/// </summary>
		private readonly DateTime _releaseDate;

		private readonly int _size;

		private readonly string _readme;

		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateInfo(DateTime releaseDate, int size, string readme)
		{
			_releaseDate = releaseDate;
			_size = size;
			_readme = readme;
		}

		/// <summary>
		/// Release date of the update
		/// </summary>
		public DateTime ReleaseDate { get { return _releaseDate; } }

		/// <summary>
		/// Size of the update in bytes
		/// </summary>
		public int Size { get { return _size; } }

		/// <summary>
		/// readme.txt for the update
		/// </summary>
		public string Readme { get { return _readme; } }
	}
}
