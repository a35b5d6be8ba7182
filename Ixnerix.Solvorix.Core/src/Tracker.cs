/*
 * Keeps a process-wide registry of observable entity lists and of which entities appear in which
 * lists, so that deleting an entity removes it from every list that holds it. A list must first be
 * registered with KeepTrackOf, keyed by its hash code, before KeepTrackOfListItem can record
 * entities in it. Each recorded pair becomes an EntityTrack and subscribes the tracker's listener
 * to the entity's Deleted event. EntityDeleteListener then walks the tracks, removes the entity
 * from the matching lists and drops those tracks. Flush unsubscribes the listener and clears every
 * registry.
 */
namespace Ixnerix.Solvorix.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Sql;

	public static class Tracker
	{
		[Flags]
		public enum Options
		{
			None = 0,
			EnsureUniqueness = 1,
			DoNotTrack = 2
		}

		#region Internals

		/// <summary>
		/// Keyed by the list's GetHashCode, so lookups rely on the list keeping the same hash code
		/// while it is registered.
		/// </summary>
		private static readonly Dictionary<int, ListTrack> trackedLists;
		private static readonly Dictionary<object, Entity> trackedEntities;
		private static readonly List<EntityTrack> tracks;
		private static readonly List<EntityTrack> tracksToBeDeleted;
		/// <summary>
		/// Maps a list hash code to the hash codes of entities already recorded for that list, so
		/// an entity gets only one EntityTrack per list.
		/// </summary>
		private static Dictionary<int, List<int>> checker = new Dictionary<int, List<int>>();

		internal static int TrackedListCount
		{
			get { return trackedLists.Count; }
		}

		internal static int TrackedEntities
		{
			get { return trackedEntities.Count; }
		}

		static Tracker()
		{
			trackedEntities = new Dictionary<object, Entity>();
			trackedLists = new Dictionary<int, ListTrack>();
			tracks = new List<EntityTrack>();
			tracksToBeDeleted = new List<EntityTrack>();
		}

		internal static void Flush()
		{
			foreach (Entity entity in trackedEntities.Values)
			{
				entity.Deleted -= EntityDeleteListener;
			}
			
			trackedEntities.Clear();
			trackedLists.Clear();
			tracks.Clear();
			tracksToBeDeleted.Clear();
			checker.Clear();
		}

		/// <summary>
		/// Returns null when the list was never registered.
		/// </summary>
		internal static ListTrack GetListTrack(object list)
		{
			if (!trackedLists.ContainsKey(list.GetHashCode())) return null;

			return trackedLists[list.GetHashCode()];
		}

		internal static void KeepTrackOf<T>(ObservableCollection<T> list) where T : Entity
		{
			KeepTrackOf(list, null, null, Options.None);
		}

		internal static void KeepTrackOf<T>(ObservableCollection<T> list, SelectQuery query) where T : Entity
		{
			KeepTrackOf(list, query, null, Options.None);
		}

		internal static void KeepTrackOf<T>(ObservableCollection<T> list, SelectQuery query, object[] parameters) where T : Entity
		{
			KeepTrackOf(list, query, parameters, Options.None);
		}

		/// <summary>
		/// Registering a list that is already present leaves the first query and parameters in
		/// place.
		/// </summary>
		internal static void KeepTrackOf<T>(ObservableCollection<T> list, SelectQuery query, object[] parameters, Options options) where T : Entity
		{
			if (list == null) throw new SolvorixException("Parameter validation failed. Supplied list is null, can't register the list.");
			int key = list.GetHashCode();
			if (!trackedLists.ContainsKey(key))
				trackedLists.Add(key, new ListTrack(list, query, parameters));
		}

		internal static void KeepTrackOfListItems<T>(ObservableCollection<T> list, IList entities) where T : Entity
		{
			if (list == null || entities == null) throw new SolvorixException("Parameter validation failed. Supplied list or entity is null.");
			foreach (Entity item in entities)
				KeepTrackOfListItem(list, item);
		}

		/// <summary>
		/// Throws unless the list was registered first through KeepTrackOf.
		/// </summary>
		internal static void KeepTrackOfListItem<T>(ObservableCollection<T> list, Entity entity) where T : Entity
		{
			int listHash = list.GetHashCode();
			if (!trackedLists.ContainsKey(listHash))
				throw new SolvorixException("Supplied list is not tracked.");

			if (!trackedEntities.ContainsKey(entity.UniqueIdentifier))
				trackedEntities.Add(entity.UniqueIdentifier, entity);

			entity.Deleted += EntityDeleteListener;
			bool isItemKept = false;

			// The first entity for a list creates its hash code list; later entities are checked
			// against it by hash code before a track is added.
			if (checker.ContainsKey(listHash))
			{
				foreach (int item in checker[listHash])
				{
					if (item == entity.GetHashCode())
					{
						isItemKept = true;
						break;
					}
				}
			}
			else
			{
				checker.Add(listHash, new List<int>());
			}

			if (!isItemKept)
			{
				checker[listHash].Add(entity.GetHashCode());
				tracks.Add(new EntityTrack(entity, list));
			}
		}

		/// <summary>
		/// Tracks are gathered in tracksToBeDeleted and removed after the loop because removing
		/// from tracks while enumerating it would throw; the finally block empties the scratch list
		/// even when a list removal fails.
		/// </summary>
		private static void EntityDeleteListener(object sender, SolvorixEntityEventArgs<Entity> e)
		{
			try
			{
				foreach (EntityTrack track in tracks)
				{
					if (track.Entity != e.Entity) continue;

					((IList)track.List).Remove(e.Entity);
					tracksToBeDeleted.Add(track);
				}

				foreach (EntityTrack track in tracksToBeDeleted)
				{
					tracks.Remove(track);
				}
			}
			catch (Exception exception)
			{
				throw new SolvorixException(Messages.ToBeSupplied, exception);
			}
			finally
			{
				tracksToBeDeleted.Clear();
			}
		}

		#endregion

		#region Publics

		/// <summary>
		/// Returns every list recorded for the entity, or an empty collection if there are none.
		/// </summary>
		internal static Collection<object> GetOwners(Entity entity)
		{
			Collection<object> result = new Collection<object>();

			foreach (EntityTrack track in tracks)
			{
				if (track.Entity != entity) continue;

				result.Add(track.List);
			}

			return result;
		}

		internal static void KeepTrackOf<T>(ObservableCollection<T> list, string query, object[] parameters)
			where T : Entity
		{
			if (list == null) throw new SolvorixException(Messages.ToBeSupplied);

			int key = list.GetHashCode();
			if (!trackedLists.ContainsKey(key))
				trackedLists.Add(key, new ListTrack(list, query, parameters));
		}

		#endregion
	}

	internal abstract class TrackBase
	{
		private long timestamp;

		public long Timestamp
		{
			get { return timestamp; }
			protected set { timestamp = value; }
		}
	}

	internal class EntityTrack : TrackBase
	{
		private readonly IEnumerable list;
		private readonly Entity entity;

		public Entity Entity
		{
			get { return entity; }
		}

		public IEnumerable List
		{
			get { return list; }
		}

		public EntityTrack(Entity entity, IEnumerable list)
		{
			this.entity = entity;
			this.list = list;
			// The creation time in ticks from the local clock is stored as the track's timestamp.
			Timestamp = DateTime.Now.Ticks;
		}

		public override string ToString()
		{
			return string.Format("Entity: {0}, Id: {1}", entity.Shadow.EntityName, entity.UniqueIdentifier);
		}
	}
}
