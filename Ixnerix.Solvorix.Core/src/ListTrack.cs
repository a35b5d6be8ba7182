/*
 * Records an enumerable together with the query that goes with it, either a SelectQuery object or
 * raw query text, plus optional parameters. Every constructor chains to the list-only one, so each
 * instance gets a creation timestamp. The changed-handler slot is the only field that can change
 * after construction.
 */
using System.Collections;
using System.Collections.Specialized;
using Ixnerix.Solvorix.Core.Sql;

namespace Ixnerix.Solvorix.Core
{
	internal class ListTrack : TrackBase
	{
		private readonly IEnumerable list;
		private readonly SelectQuery query;
		private readonly object[] queryParameters;
		private readonly string rawQuery;
		private NotifyCollectionChangedEventHandler listChangedHandler;

		public NotifyCollectionChangedEventHandler ListChangedHandler
		{
			get
			{
				return listChangedHandler;
			}
			set
			{
				listChangedHandler = value;
			}
		}
		public string RawQuery
		{
			get
			{
				return rawQuery;
			}
		}
		public object[] QueryParameters
		{
			get
			{
				return queryParameters;
			}
		}
		public SelectQuery Query
		{
			get
			{
				return query;
			}
		}
		public IEnumerable List
		{
			get
			{
				return list;
			}
		}

		public ListTrack(IEnumerable list)
		{
			this.list = list;
			// Local-time ticks, in 100-nanosecond units; because every constructor chains here, no
			// track lacks a timestamp.
			Timestamp = System.DateTime.Now.Ticks;
		}

		public ListTrack(IEnumerable list, SelectQuery query) : this(list)
		{
			this.query = query;
		}

		public ListTrack(IEnumerable list, SelectQuery query, object[] queryParameters) : this(list, query)
		{
			this.queryParameters = queryParameters;
		}

		/// <summary>
		/// Raw-text overloads leave Query null, and SelectQuery overloads leave RawQuery null.
		/// </summary>
		public ListTrack(IEnumerable list, string query) : this(list)
		{
			this.rawQuery = query;
		}

		public ListTrack(IEnumerable list, string query, object[] queryParameters) : this(list, query)
		{
			this.queryParameters = queryParameters;
		}
	}
}
