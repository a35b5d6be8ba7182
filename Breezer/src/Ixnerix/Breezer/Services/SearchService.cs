/*
 * Fills the shared file view with the results of one of three searches: a folder listing, a tag
 * query sent to the database as SQL text, or a walk of the file system that matches names against
 * a cached regex. UpdateView is the entry point, and changing CurrentSearchText also calls it: it
 * cancels any running search, clears the view, rebuilds the regex and picks tags first, then text,
 * then the folder listing. Each search runs on a pool thread through delegate BeginInvoke. There,
 * BeginScanAction waits on the static inScan flag and event for any earlier scan, items are
 * created and added through the Dispatcher, and SearchCompleted is raised when the scan ends. A
 * second path loads folder tree views lazily (drives, pinned folders, subfolders), with a
 * per-folder cancel flag kept under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Ixnerix.Breezer.Services;
using Ixnerix.Solvorix.Core;
using Ixnerix.Shared.Licensing;
using Gateway = Ixnerix.Solvorix.Core.Gateway;

namespace Ixnerix.Breezer.Services
{
	/// <summary>
	/// GetValue, SetValue and the cast in SearchPatternChangedCallback require this type to be a
	/// DependencyObject, so CurrentSearchText may only be read or written on the Dispatcher's
	/// thread; the workers below go through Dispatcher.Invoke for that reason.
	/// </summary>
	public sealed class SearchService : ServiceBase
	{
		/// <summary>
		/// These settings-backed properties keep no copy here; they read and write Context.Settings
		/// directly, so a value set elsewhere is picked up by the next query that is built.
		/// </summary>
		public bool PerformOrSearchOnTagSearch
		{
			get { return Context.Settings.PerformOrSearchOnTagSearch; }
			set { Context.Settings.PerformOrSearchOnTagSearch = value; }
		}

		public string TextSearchMode
		{
			get { return Context.Settings.TextSearchMode; }
			set { Context.Settings.TextSearchMode = value; }
		}

		/// <summary>
		/// Maps to the ShowAlsoTaggedChilds setting; when true, RunTagSearchAsync adds child-tag
		/// subqueries to both the OR and the AND query.
		/// </summary>
		public bool SearchAlsoForChildTags
		{
			get { return Context.Settings.ShowAlsoTaggedChilds; }
			set { Context.Settings.ShowAlsoTaggedChilds = value; }
		}

		public bool IncludeFolderChildsInTagSearch
		{
			get { return Context.Settings.IncludeFolderChildsInTagSearch; }
			set { Context.Settings.IncludeFolderChildsInTagSearch = value; }
		}

		public bool LimitTagSearchToFolder
		{
			get { return Context.Settings.LimitTagSearchToFolder; }
			set { Context.Settings.LimitTagSearchToFolder = value; }
		}

		/// <summary>
		/// Held only on this instance, not in settings; UpdateTextSearchRexEx reads it, so a change
		/// takes effect at the next UpdateView.
		/// </summary>
		public bool CaseSensitiveSearch
		{
			get
			{
				return caseSensitiveSearch;
			}

			set
			{
				caseSensitiveSearch = value;
			}
		}

		/// <summary>
		/// Setting this runs SearchPatternChangedCallback, which starts a new UpdateView unless a
		/// filter clear is in progress.
		/// </summary>
		public string CurrentSearchText
		{
			get
			{
				return (string)this.GetValue(CurrentSearchTextProperty);
			}

			set
			{
				this.SetValue(CurrentSearchTextProperty, value);
			}
		}
		#region Fields

		/// <summary>
		/// The default is string.Empty, and the callback runs only when the effective value
		/// actually changes, so assigning the same text twice triggers a single update.
		/// </summary>
		public static readonly DependencyProperty CurrentSearchTextProperty = DependencyProperty.Register("CurrentSearchText", typeof(string), typeof(SearchService), new UIPropertyMetadata(string.Empty, SearchPatternChangedCallback));
		/// <summary>
		/// Static, so it is shared by every instance; true while a scan worker holds the scan slot
		/// that BeginScanAction hands out and EndScanAction frees.
		/// </summary>
		private static bool inScan;
		/// <summary>
		/// Set by EndScanAction to wake one thread blocked in BeginScanAction; the same object also
		/// serves as the lock that lets only one waiter at a time contend for the slot.
		/// </summary>
		private static AutoResetEvent searchOperationAutoResetEvent = new AutoResetEvent(false);
		private bool suspendAnyUpdate;
        /// <summary>
        /// Polled through WeNeedToCancel by every scan loop; set by CancelSearch and by
        /// BeginScanAction when a scan is already running, and cleared again by RunTextSearch and
        /// EndScanAction.
        /// </summary>
        private bool cancelSearch;
        private bool caseSensitiveSearch;
		private bool searching;
		/// <summary>
		/// Null until the first UpdateView; the file and folder enumerators and the tag-row handler
		/// all match names against it.
		/// </summary>
		private Regex searchCachedRegEx;
		/// <summary>
		/// While true, changes to CurrentSearchText do not trigger UpdateView, so a filter clear
		/// can reset the search text without starting an extra search.
		/// </summary>
		private bool clearingTagFilter;
		/// <summary>
		/// Created on the constructing thread with Background priority; its Tick handler loads
		/// shadows for large files after a delay during folder scans.
		/// </summary>
		private DispatcherTimer networkShaperTimer;
		/// <summary>
		/// Target path for tree loading: nodes whose path is a prefix of it get expanded, and the
		/// exact match is selected, after which the field is emptied.
		/// </summary>
		private string syncPath;
		/// <summary>
		/// Marks folders whose scan has been requested, so a repeated RunFolderScan for the same
		/// folder is ignored until the worker removes the mark.
		/// </summary>
		private Dictionary<Folder, bool> foldersInScan;
		private Dictionary<Tag, bool> tagsInScan;
		/// <summary>
		/// Per-folder cancel flags for tree loading, written from the UI side by CancelLoad and
		/// read by LoadSubFolders on a worker, so every access is done under a lock on this
		/// dictionary.
		/// </summary>
		private Dictionary<Folder, bool> foldersInOpeningState;
		#endregion
		#region Constructor

		public SearchService(Context context)
			: base(context)
		{
			this.foldersInScan = new Dictionary<Folder, bool>();
			this.tagsInScan = new Dictionary<Tag, bool>();
			this.foldersInOpeningState = new Dictionary<Folder, bool>();
			this.networkShaperTimer = new DispatcherTimer(DispatcherPriority.Background);
			// The class subscribes to its own events to keep the searching flag in step: true from
			// SearchStarted to SearchCompleted.
			this.SearchStarted += this.SearchService_SearchStarted;
			this.SearchCompleted += this.SearchService_SearchCompleted;
			this.Initialized = true;
		}
		#endregion
		#region Static Methods

		/// <summary>
		/// Runs on the Dispatcher thread whenever CurrentSearchText changes, and is skipped while
		/// ClearAnyFilter or ClearTagFilter has clearingTagFilter set.
		/// </summary>
		private static void SearchPatternChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			SearchService service = (SearchService)obj;
			if (!service.clearingTagFilter)
			{
				service.UpdateView();
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s.
		/// </summary>
		private static string EscapeSqlLiteral(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}
		#endregion
		#region Instance Methods

		/// <summary>
		/// Rebuilds searchCachedRegEx from CurrentSearchText, TextSearchMode and
		/// CaseSensitiveSearch. With no text the pattern is .+, which matches any non-empty name.
		/// Text made of spaces only leaves words empty, so both word modes produce an empty pattern
		/// (or just (?i)) that matches every name.
		/// </summary>
		private void UpdateTextSearchRexEx()
		{
			if (string.IsNullOrEmpty(CurrentSearchText))
			{
				this.searchCachedRegEx = new Regex(@".+");
				return;
			}

			// Splits on single spaces and drops empty entries, so "a  b" yields the two words a
			// and b.
			string[] words = CurrentSearchText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			string pattern = "";

			switch (TextSearchMode)
			{
				case SearchService.SearchMode.Exact:
					{
						// Exact mode escapes the whole text, spaces included; "my clip" gives
						// .*(my\ clip).*.
						pattern = string.Format(@".*({0}).*", System.Text.RegularExpressions.Regex.Escape(CurrentSearchText));
						break;
					}
				case SearchService.SearchMode.AnyWordMatch:
					{
						// Each word becomes its own alternative; "a b" gives .*(a).*|.*(b).*|, and
						// TrimEnd then removes the final bar.
						for (int i = 0; i < words.Length; i++)
						{
							pattern += string.Format(@".*({0}).*|", System.Text.RegularExpressions.Regex.Escape(words[i]));
						}

						pattern = pattern.TrimEnd(new char[] { '|' });
						break;
					}
				case SearchService.SearchMode.WordMatch:
					{
						for (int i = 0; i < words.Length; i++)
						{
							// For example, "a b" gives (?=.*(a))(?=.*(b)) in this mode, so a name
							// must contain every word.
							pattern += string.Format(@"(?=.*({0}))", System.Text.RegularExpressions.Regex.Escape(words[i]));
						}

						break;
					}
				default:
					{
						// Any TextSearchMode value other than the three SearchMode constants
						// throws here, before the regex is replaced, so the previous regex stays
						// in use.
						throw new AppException("Unknown search mode: " + Context.Settings.TextSearchMode);
					}
			}

			if (!this.CaseSensitiveSearch)
			{
				// The inline (?i) option at the start makes the whole pattern, every alternative
				// included, case-insensitive.
				pattern = @"(?i)" + pattern;
			}

			this.searchCachedRegEx = new Regex(pattern);
			return;
		}

		/// <summary>
		/// True from the SearchStarted handler until the SearchCompleted handler runs.
		/// </summary>
		public bool Searching
		{
			get
			{ 
				return this.searching;
			}
		}
		public bool SuspendAnyUpdate
		{
			get { return this.suspendAnyUpdate; }
			set { this.suspendAnyUpdate = value; }
		}

		/// <summary>
		/// Looked up through ServiceLocator on every access, so every scan writes into whatever
		/// collection the context holds at that moment.
		/// </summary>
		private ObservableCollection<FileSystemItem> CurrentFileView
		{
			get { return ServiceLocator.GetContext().CurrentFileView; }
		}

		public ObservableCollection<Tag> CurrentTags
		{
			get { return ServiceLocator.GetContext().CurrentTags; }
		}

		private Folder CurrentFolder
		{
			get { return ServiceLocator.GetContext().CurrentFolder; }
			set { ServiceLocator.GetContext().CurrentFolder = value; }
		}

		public event EventHandler<SearchEventArgs> SearchStarted;
		public event EventHandler SearchCanceled;
		public event EventHandler SearchCompleted;
		public event EventHandler FilterCleared;
		private void SearchService_SearchCompleted(object sender, EventArgs e)
		{
			this.searching = false;
		}

		private void SearchService_SearchStarted(object sender, SearchEventArgs e)
		{
			this.searching = true;
		}

		/// <summary>
		/// Starts a folder scan only when there is a current folder with a non-empty path; the view
		/// is returned either way, and the scan fills it later on a worker.
		/// </summary>
		private ObservableCollection<FileSystemItem> GetFolderItems()
		{
			if (CurrentFolder != null)
			{
				if (!string.IsNullOrEmpty(CurrentFolder.Path))
				{
					RunFolderScan(CurrentFolder, this.GetFoldersInFolder, this.GetFilesInFolder, new AddFileToViewDelegate(AddItemToCollection), CurrentFileView);
				}
			}
			else
			{
				return CurrentFileView;
			}

			return CurrentFileView;
		}

		private ObservableCollection<FileSystemItem> GetTagItems()
		{
			if (CurrentTags.Count == 0)
			{
				return CurrentFileView;
			}

			// RunTagSearch only queues the worker, so the returned view is still empty at this
			// point.
			RunTagSearch(CurrentTags, CurrentFolder, new AddFileToViewDelegate(AddItemToCollection), CurrentFileView);

			return CurrentFileView;
		}

		private ObservableCollection<FileSystemItem> GetTextSearchItems()
		{
			if (string.IsNullOrEmpty(CurrentSearchText))
			{
				return CurrentFileView;
			}

			this.RunTextSearch(new AddFileToViewDelegate(AddItemToCollection), CurrentFileView);

			return CurrentFileView;
		}
		public ObservableCollection<FileSystemItem> FindTaggedFiles(Tag tag)
		{
			ObservableCollection<Tag> tags = new ObservableCollection<Tag>();
			tags.Add(tag);

			return FindTaggedFiles(tags);
		}

		/// <summary>
		/// Returns a new collection that the tag worker fills later, so callers get it before any
		/// rows arrive. A null list throws AppException, an empty list gives an empty result at
		/// once, and the search is scoped by the current folder.
		/// </summary>
		public ObservableCollection<FileSystemItem> FindTaggedFiles(ObservableCollection<Tag> tags)
		{
			if (tags == null)
			{
				throw new AppException();
			}

			ObservableCollection<FileSystemItem> result = new ObservableCollection<FileSystemItem>();

			if (tags.Count == 0)
			{
				return result;
			}

			RunTagSearch(tags, CurrentFolder, new AddFileToViewDelegate(AddItemToCollection), result);
			return result;
		}
		/// <summary>
		/// Skips tags already present, so the same tag never appears twice in the filter.
		/// </summary>
		public void AddTagToFilter(Tag tag)
		{
			if (CurrentTags.Contains(tag))
			{
				return;
			}

			CurrentTags.Add(tag);
		}

		public void RemoveTagFromFilter(Tag tag)
		{
			if (!CurrentTags.Contains(tag))
			{
				return;
			}

			CurrentTags.Remove(tag);
		}
		/// <summary>
		/// Cancels the running search and clears the tag filter before adding the one tag; any
		/// exception from these steps is caught and dropped.
		/// </summary>
		public void FilterByTag(Tag tag)
		{
			try
			{
				CancelSearch();
				ClearTagFilter();
				CurrentTags.Add(tag);
			}
			catch (Exception ex)
			{
			}
		}
		public bool ClearingTagFilter
		{
			get
			{
				return clearingTagFilter;
			}
		}
		/// <summary>
		/// Sets clearingTagFilter around the clearing so neither the tag change nor the empty
		/// search text starts UpdateView through the property callback. DoEvents lets queued
		/// Dispatcher work run while the flag is still set. With returnToFileView, CurrentFolder is
		/// set to null and then back to the same folder, so it receives two assignments although it
		/// ends unchanged. FilterCleared is raised last.
		/// </summary>
		public void ClearAnyFilter(bool returnToFileView = false)
		{
			clearingTagFilter = true;
			CurrentTags.Clear();
			SharedMethods.DoEvents();
			CurrentSearchText = string.Empty;
			clearingTagFilter = false;
			Folder tempFolder;
			 

			if (returnToFileView)
			{
				tempFolder = this.CurrentFolder;
				this.CurrentFolder = null;
				Ixnerix.Breezer.SharedMethods.DoEvents();
				this.CurrentFolder = tempFolder;
			}

			EventHandler handler = FilterCleared;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}

		}
		/// <summary>
		/// Same as ClearAnyFilter but leaves the search text alone, does not run DoEvents between
		/// the two folder assignments, and raises no FilterCleared.
		/// </summary>
		public void ClearTagFilter(bool returnToFileView = false)
		{
			clearingTagFilter = true;
			CurrentTags.Clear();
			SharedMethods.DoEvents();
			clearingTagFilter = false;
			Folder tempFolder;


			if (returnToFileView)
			{
				tempFolder = this.CurrentFolder;
				this.CurrentFolder = null;
				this.CurrentFolder = tempFolder;
			}
		}

		/// <summary>
		/// Only sets the flag; running loops stop at their next WeNeedToCancel check. The flag
		/// stays set until RunTextSearch or EndScanAction clears it.
		/// </summary>
		public void CancelSearch()
		{
            this.cancelSearch = true;
			EventHandler handler = SearchCanceled;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The order matters: the running search is cancelled and the view cleared before the regex
		/// is rebuilt, because every mode reads the regex. Tags win over text; with tags and text
		/// "car", the tag query runs and the text only filters its rows through the regex in the
		/// row handler. With neither tags nor text, the current folder is listed.
		/// </summary>
		public void UpdateView()
		{
            if (this.suspendAnyUpdate)
            {
                return;
            }

            ServiceLocator.GetSearchService().CancelSearch();
            CurrentFileView.Clear();
			MediaFile.ClearScanQueue();

			this.UpdateTextSearchRexEx();

			if (CurrentTags.Count == 0 && string.IsNullOrEmpty(CurrentSearchText))
			{
				GetFolderItems();
				return;
			}

			if (CurrentTags.Count > 0)
			{
				GetTagItems();
				return;
			}

			if (!string.IsNullOrEmpty(CurrentSearchText))
			{
				GetTextSearchItems();
			}
		}

		private void RunTextSearch(AddFileToViewDelegate addItemToListDelegate, ObservableCollection<FileSystemItem> list)
		{
			// Cleared before the worker starts, so a cancel left over from UpdateView does not
			// stop this search at its first check.
			this.cancelSearch = false;
			// signal search started
			EventHandler<SearchEventArgs> started = SearchStarted;
			if (started != null)
			{
				started(this, new SearchEventArgs(HistoryEntryType.FullTextSearch));
			}

			RunSearchDelegate actAsync = this.RunTextSearchAsync;

			// Passes a null root when there is no current folder; the worker then adds nothing but
			// still raises SearchCompleted.
			actAsync.BeginInvoke(
				(this.CurrentFolder != null) ? this.CurrentFolder.Path : null,
				addItemToListDelegate,
				list,
			  new AsyncCallback(ProcessSearchAsyncCallback),
			  actAsync);
		}

		/// <summary>
		/// Worker for the text search; files come first, then folders, each added through the
		/// delegate, which marshals to the Dispatcher. If BeginScanAction gives up, it returns
		/// without calling EndScanAction.
		/// </summary>
		private void RunTextSearchAsync(string root, AddFileToViewDelegate addItemToListDelegate, ObservableCollection<FileSystemItem> list)
		{
			if (!BeginScanAction())
			{
				return;
			}

			inScan = true;

			try
			{
				int currentTagCount;
				List<Tag> currentTags;
				// The tag list is copied on the Dispatcher thread, because CurrentTags belongs to
				// that thread.
				this.Dispatcher.Invoke(() =>
				{
					currentTagCount = this.CurrentTags.Count;
					currentTags = new List<Tag>();
					foreach (Tag tag in this.CurrentTags)
					{
						currentTags.Add(tag);
					}
				});

				// Scan files if requested
				if (!string.IsNullOrEmpty(root))
				{
					if (this.Settings.IncludeFilesInSearchResults)
					{
						foreach (string file in this.EnumerateMediaFiles(root))
						{
							MediaFile mediaFile = null;
							// Each MediaFile is built on the Dispatcher thread; only the shadow
							// lookup after the add runs on this worker.
							mediaFile = this.Dispatcher.Invoke(() => new MediaFile(Path.GetDirectoryName(file), Path.GetFileName(file)));
							addItemToListDelegate(list, mediaFile);
							ServiceLocator.GetDatabase().RetrieveFileSystemItemShadow(mediaFile);
						}
					}
					// scan folders if requested
					if (this.Settings.IncludeFoldersInSearchResults)
					{
						foreach (string path in this.EnumerateFolders(root))
						{
							FolderAsSearchResultNode folder = this.Dispatcher.Invoke(() => new FolderAsSearchResultNode(path));
							// Folder nodes are added at Background priority through the delegate,
							// which marshals a second time at ContextIdle.
							this.Dispatcher.Invoke(DispatcherPriority.Background, addItemToListDelegate, list, folder);
						}
					}
				}

				// ProcessSearchEndInvoke raises SearchCompleted again once this method has
				// returned.
				this.Dispatcher.Invoke(() => {
					EventHandler handler = SearchCompleted;
					if (handler != null)
					{
						handler(this, EventArgs.Empty);
					}
				});

			}
			catch
			{
				throw;
			}
			finally
			{
				// Runs on success and on error alike, so the scan slot is always freed and one
				// waiting BeginScanAction is woken.
				inScan = false;
				EndScanAction();
			}
		}

		/// <summary>
		/// Lazy breadth-first walk: root first, then each of its subfolders, then their subfolders.
		/// Cancellation is checked once per folder. Matching uses the file name without its
		/// extension, so "clip.mp4" is tested as "clip". A folder whose files cannot be read yields
		/// nothing, but its subfolders are still queued, because GetDirectories has its own try.
		/// </summary>
		public IEnumerable<string> EnumerateMediaFiles(string root, bool includeSubfolders = true, bool ignoreTextSearch = false)
		{
			Queue<string> queue = new Queue<string>();
			queue.Enqueue(root);
			while (queue.Count > 0)
			{
				if (this.WeNeedToCancel())
				{
					yield break;
				}

				string path = queue.Dequeue();
				string[] files = null;
				List<string> matchedFiles = new List<string>();

				try
				{
					Workspace.ShowStatusMessage("Scanning for media files in {0}", SharedMethods.TruncatePath(path, 90));

					// ToArray forces the lazy GetFilesInFolder inside the try, so its access
					// errors are caught here instead of escaping from the foreach below.
					files = this.GetFilesInFolder(path).ToArray();

					string searchText = string.Empty;
					// The dependency property can only be read on the Dispatcher thread, so the
					// text is copied through Invoke once per folder.
					this.Dispatcher.Invoke(() => { searchText = this.CurrentSearchText; });

					if (string.IsNullOrEmpty(searchText) || ignoreTextSearch)
					{
						matchedFiles = files.ToList();
					}
					else
					{
						for (int i = 0; i < files.Length; i++)
						{
							if (this.searchCachedRegEx.IsMatch(Path.GetFileNameWithoutExtension(files[i])))
							{
								matchedFiles.Add(files[i]);
							}
						}
					}
				}
				catch { }

				foreach (string file in matchedFiles)
				{
					yield return file;
				}

				if (includeSubfolders)
				{
					string[] subDirs = null;
					try
					{
						subDirs = Directory.GetDirectories(path);
					}
					catch { }
					if (subDirs != null && subDirs.Length > 0)
					{
						foreach (string subDir in subDirs)
						{
							queue.Enqueue(subDir);
						}
					}
				}
			}
		}
		/// <summary>
		/// Same breadth-first walk over folders. The root itself is returned if it matches, and the
		/// name is taken without any "extension", so "C:\clips.old" is tested as "clips". For a
		/// drive root such as "C:\" the name is empty, so .+ does not match it.
		/// </summary>
		public IEnumerable<string> EnumerateFolders(string root, bool includeSubfolders = true)
		{
			Queue<string> queue = new Queue<string>();
			queue.Enqueue(root);
			while (queue.Count > 0)
			{
				if (this.WeNeedToCancel())
				{
					yield break;
				}

				string path = queue.Dequeue();

				Workspace.ShowStatusMessage("Scanning folders in {0}", SharedMethods.TruncatePath(path, 90));

				if (this.searchCachedRegEx.IsMatch(Path.GetFileNameWithoutExtension(path)))
				{
					yield return path;
				}

				if (includeSubfolders)
				{
					string[] subDirs = null;
					try
					{
						subDirs = Directory.GetDirectories(path);
					}
					catch { }
					if (subDirs != null)
					{
						foreach (string subDir in subDirs)
						{
							queue.Enqueue(subDir);
						}
					}
				}
			}
		}
		/// <summary>
		/// Refuses to run when LimitTagSearchToFolder is set without a folder. Here the worker is
		/// queued before SearchStarted is raised, so it can already be running when the handlers
		/// fire.
		/// </summary>
		private void RunTagSearch(IList<Tag> tags, Folder folder, AddFileToViewDelegate addFileToListDelegate, ObservableCollection<FileSystemItem> list)
		{
			if (folder == null && LimitTagSearchToFolder)
			{
				ServiceLocator.GetUIService().ShowUIError("Cannot limit tag search to folder, folder not defined.", "Search Service");
				return;
			}
			RunTagScanDelegate actAsync = this.RunTagSearchAsync;

			actAsync.BeginInvoke(tags, folder, addFileToListDelegate, list,
			  new AsyncCallback(ProcessTagScanAsyncCallback),
			  actAsync);

			// signal search started
			EventHandler<SearchEventArgs> handler = SearchStarted;
			if (handler != null)
			{
				handler(this, new SearchEventArgs(HistoryEntryType.Tag));
			}
		}

		/// <summary>
		/// Worker for the tag search. It builds one SQL string, lets Gateway fill a shadow
		/// collection whose change handler turns the rows into MediaFile items, and waits at most
		/// 30 seconds for the fill.
		/// </summary>
		private void RunTagSearchAsync(IList<Tag> tags, Folder folder, AddFileToViewDelegate addItemToListDelegate, ObservableCollection<FileSystemItem> list)
		{

			if (!BeginScanAction())
			{
				Workspace.ShowStatusMessage("Another search operation has started in the meantime, cancelling search for {0}", tags);
				return;
			}

			// Marks the tags as being scanned; the finally block removes the marks.
			SetTagScanState(tags);
			Workspace.ShowStatusMessage("Searching for tagged media files");

			if(tags.Count > 10)
			{
				Workspace.ShowStatusMessage("The total number of tags may affect performance");
			}

			this.Dispatcher.Invoke(() =>
			{
				// Clearing on the Dispatcher thread leaves only this search's rows in the list,
				// including the fresh collection returned by FindTaggedFiles.
				if (list.Count > 0)
				{
					list.Clear();
				}
			});
			
			inScan = true;
			try
			{
				
				ObservableCollection<FileSystemItemShadow> itemsShadow;
				StringBuilder queryBuilder = new StringBuilder();

				// OR mode keeps every file row whose TagID is in the list and groups the rows per
				// file; TOP caps the rows at MaximumFilesPerTagSearch.
				if (PerformOrSearchOnTagSearch)
				{
					queryBuilder.AppendFormat(@"SELECT TOP {0} [ftfob51], [Filename], [Filesize], [Path], [Type], [ID] FROM [SharedMedia].[dbo].[vFilesTagged] WHERE TagID IN (", this.Settings.MaximumFilesPerTagSearch);
					queryBuilder.AppendLine(@"'#XYZ#'");
					queryBuilder.Append(@") ");
					if (folder != null)
					{
						queryBuilder.AppendLine(this.BuildFolderSubQueryForTags(folder.Path));
					}

					queryBuilder.Append(@" AND (TagID IN (");
					for (int i = 0; i < tags.Count; i++)
					{
						// Each identity is escaped, quoted and separated by commas; tags A and B
						// give 'A','B'.
						queryBuilder.AppendFormat(@"'{0}'", EscapeSqlLiteral(tags[i].Identity));

						if (i < tags.Count - 1)
						{
							queryBuilder.Append(@",");
						}
					}

					queryBuilder.AppendLine(@") ");


					if (this.SearchAlsoForChildTags)
					{
						foreach (Tag tag in tags)
						{
							// The child subqueries follow the closed IN list inside the outer "AND
							// (" group, which the next line closes.
							BuildChildTagSubQuery(tag, queryBuilder);
						}
					}
					queryBuilder.AppendLine(@") ");
					queryBuilder.Append(@" AND $DYNFILTER GROUP BY [ID], [Filename], [Filesize], [Path], [Type], [FTFOB51]");
				}
				else
				{
					// AND mode groups the rows per file and keeps files that match enough of the
					// tags.
					queryBuilder.AppendFormat(@"SELECT TOP {0} Filename, Filesize, [Path], [Type], [ID] FROM (SELECT Path, Filename, [Filesize], [Type], [ID] FROM [SharedMedia].[dbo].[vFilesTagged] WHERE", this.Settings.MaximumFilesPerTagSearch);
					queryBuilder.AppendLine(@"'#XYZ#'");
					queryBuilder.Append(@") ");
					if (folder != null)
					{
						queryBuilder.AppendLine(this.BuildFolderSubQueryForTags(folder.Path));
					}

					queryBuilder.Append(@"AND (TagID IN (");
					for (int i = 0; i < tags.Count; i++)
					{
						queryBuilder.AppendFormat(@"'{0}'", EscapeSqlLiteral(tags[i].Identity));

						if (i < tags.Count - 1)
						{
							queryBuilder.Append(@",");
						}
					}

					if (this.SearchAlsoForChildTags)
					{
						foreach (Tag tag in tags)
						{
							// In this mode the child IDs continue the same IN list, and the extra
							// parenthesis added next closes the text that BuildChildTagInQuery
							// opened.
							BuildChildTagInQuery(tag, queryBuilder);
						}

						queryBuilder.Append(@")");
					}

					queryBuilder.AppendLine(@") ");
					queryBuilder.AppendLine(@"GROUP BY [ID], [Filename], [Path], [Filesize], [Type]");

					if(this.SearchAlsoForChildTags)
					{
						// With child tags the count must exceed the tag count; without them it
						// must reach it. For three tags, a file with rows for all three gives
						// COUNT 3, which passes >= 3 but not > 3.
						queryBuilder.AppendLine(@"HAVING COUNT(TagID) > " + tags.Count + ")");
					}
					else
					{
						queryBuilder.AppendLine(@"HAVING COUNT(TagID) >= " + tags.Count + ")");
					}
				}

				// The token is cancelled either from the row handler after a cancel request or
				// here after the 30-second wait, and it is passed to both the task and the fill.
				var cts = new CancellationTokenSource();
				var token = cts.Token;
				itemsShadow = new ObservableCollection<FileSystemItemShadow>();

				// Runs on whatever thread adds to itemsShadow. Rows whose Filename fails the regex
				// are skipped; with no search text the regex is .+, so every named row passes.
				NotifyCollectionChangedEventHandler itemsHandler = new NotifyCollectionChangedEventHandler(delegate (object sender, NotifyCollectionChangedEventArgs e)
				{
					FileSystemItemShadow fsi;
					if(e.Action == NotifyCollectionChangedAction.Add)
					{
						foreach (var n in e.NewItems)
						{
							if(!(n is FileSystemItemShadow))
							{
								continue;
							}

							fsi = n as FileSystemItemShadow;

							if(!this.searchCachedRegEx.IsMatch(fsi.Filename))
							{
								continue;
							}

							if (Context.Settings.CheckForDeadLinks)
							{
								// With CheckForDeadLinks, a row whose file no longer exists is
								// deleted through the shadow and never reaches the list.
								if (!File.Exists(fsi.FullPath))
								{
									ServiceLocator.GetUIService().ShowTip(@"Dead link");
									fsi.Delete();
									Workspace.ShowStatusMessage("File not found and removed from database: {0}", Ixnerix.Breezer.SharedMethods.TruncatePath(fsi.FullPath, 60));
									continue;
								}
							}

							// The row belongs to the window's thread, and its file is scanned in the scan queue
							// as a listed file is; the shadow constructor would scan it on that thread.
							MediaFile mf = this.Dispatcher.Invoke(() => new MediaFile(fsi.Folder, fsi.Filename) { Shadow = fsi });

							// The add happens before the cancel check, so the row that sees the
							// cancel is still listed.
							this.Dispatcher.Invoke(DispatcherPriority.Normal, addItemToListDelegate, list, mf);
							if (this.WeNeedToCancel())
							{
								cts.Cancel();
							}
						}
					}
				});
				itemsShadow.CollectionChanged += itemsHandler;

				// The fill runs in the task, so its continuation follows the last row.
				var task = Task.Factory.StartNew(() => 
				{
					Gateway.RequestListFillAsync<FileSystemItemShadow>(itemsShadow, queryBuilder.ToString(), token);
				}, token);

				// The continuation runs however the task ends, including cancellation. It detaches
				// the handler first so later additions no longer reach the list, then reports
				// status and raises SearchCompleted on the Dispatcher thread.
				Task cont = task.ContinueWith((prevTask) =>
				{
					itemsShadow.CollectionChanged -= itemsHandler;

					if(itemsShadow.Count > this.Settings.MaximumFilesPerTagSearch)
					{
						Workspace.ShowStatusMessage("Total search results limited to {0} files", this.Settings.MaximumFilesPerTagSearch);
					}
					else
					{
						Workspace.ShowStatusMessage("Ready");
					}

					this.Dispatcher.Invoke(() =>
					{
						EventHandler handler = SearchCompleted;
						if (handler != null)
						{
							handler(this, EventArgs.Empty);
						}
					});

				});

				// wait for 30 seconds only, MS SQL must be taking some cold coffee
				task.Wait(30000);
				// After a timeout only the token is cancelled; the method then proceeds to its
				// finally block and frees the scan slot without waiting any longer.
				if(!task.IsCompleted)
				{ 
					cts.Cancel();
				}
			}
			catch(Exception ex)
			{
				// Errors, including the AggregateException that Wait throws for a faulted or
				// cancelled task, are shown to the user here instead of propagating, so
				// ProcessTagScanEndInvoke sees a normal return.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.ResetTagScanState(tags, true)));
				ServiceLocator.GetUIService().ShowUIError("Search for tagged files failed", ex.Message);
			}
			finally
			{
				RemoveTagScanState(tags);
				inScan = false;
				EndScanAction();
			}
		}

		/// <summary>
		/// Gives a Path condition only when LimitTagSearchToFolder is set and a folder is given.
		/// "[" becomes "[[]" so LIKE reads it as a literal bracket, and quotes are doubled. With
		/// child folders, "C:\a[1]" gives AND ([Path] LIKE 'C:\a[[]1]%'); without them it gives an
		/// equality test.
		/// </summary>
		private string BuildFolderSubQueryForTags(string folder)
		{
			if (LimitTagSearchToFolder)
            {
                if (folder != null)
                {
                    string rootFolder = string.Empty;
                    rootFolder = EscapeSqlLiteral(folder.Replace("[", "[[]"));

                    if (IncludeFolderChildsInTagSearch)
                    {
                        return string.Format(@"AND ([Path] LIKE '{0}%')", rootFolder);
                    }
                    else
                    {
                        return string.Format(@"AND ([Path] = '{0}')", rootFolder);
                    }
                }

                return string.Empty;
			}

			return string.Empty;
		}

		/// <summary>
		/// Depth-first: for a tag with children it writes one SELECT that names the parent, its
		/// depth and the IN list of its direct children, then recurses into each child that has
		/// children of its own. A parent P with children C1 and C2, where C1 has child G, gives a
		/// Recursion = 0 SELECT with IN ('C1','C2') followed by a Recursion = 1 SELECT for C1 with
		/// IN ('G').
		/// </summary>
		private void BuildChildTagSubQuery(Tag parent, StringBuilder builder, int recursion = 0)
		{
			if (parent.Childs.Count == 0)
			{
				return;
			}

			builder.AppendFormat(@"SELECT TagID FROM [SharedMedia].[dbo].[vTaggedTagsMatcher] WHERE ParentTagID = '{0}' AND Name = '{1}' AND Recursion = {2} ", EscapeSqlLiteral(parent.Identity), EscapeSqlLiteral(parent.Name), recursion);
			builder.Append(@"AND (ReferereceTagID IN (");
			lock (builder)
			{
				for (int i = 0; i < parent.Childs.Count; i++)
				{
					builder.AppendFormat(@"'{0}'", EscapeSqlLiteral(parent.Childs[i].Identity));

					if (i < parent.Childs.Count - 1)
					{
						builder.Append(@",");
					}
				}

				builder.AppendLine(@"))");

				for (int i = 0; i < parent.Childs.Count; i++)
				{
					if (parent.Childs[i].ChildTagsCount > 0)
					{
						BuildChildTagSubQuery(parent.Childs[i], builder, recursion + 1);
					}
				}
			}
		}

		/// <summary>
		/// The same walk as BuildChildTagSubQuery, but it writes a comma before every child ID.
		/// </summary>
		private void BuildChildTagInQuery(Tag parent, StringBuilder builder, int recursion = 0)
		{
			if (parent.Childs.Count == 0)
			{
				return;
			}

			builder.AppendFormat(@"SELECT TagID FROM [SharedMedia].[dbo].[vTaggedTagsMatcher] WHERE ParentTagID = '{0}' AND Name = '{1}' AND Recursion = {2} ", EscapeSqlLiteral(parent.Identity), EscapeSqlLiteral(parent.Name), recursion);

			lock (builder)
			{
				for (int i = 0; i < parent.Childs.Count; i++)
				{
					// Children C1 and C2 append ,'C1','C2' straight after the SELECT text, with no
					// separator before it.
					builder.Append(@",");
					builder.AppendFormat(@"'{0}'", EscapeSqlLiteral(parent.Childs[i].Identity));
				}

				for (int i = 0; i < parent.Childs.Count; i++)
				{
					if (parent.Childs[i].ChildTagsCount > 0)
					{
						BuildChildTagInQuery(parent.Childs[i], builder, recursion + 1);
					}
				}
			}
		}

		/// <summary>
		/// A folder already marked in foldersInScan is ignored. The mark is set here on the calling
		/// thread and removed by the worker, either in its finally block or when it fails to get
		/// the scan slot.
		/// </summary>
		private void RunFolderScan(Folder folder, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list)
		{
			if (GetFolderScanState(folder))
			{
				// duplicate request
				return;
			}

			SetFolderScanState(folder, true);



			RunFolderScanDelegate actAsync = RunFolderScanAsync;

			actAsync.BeginInvoke(folder, getFoldersInFolderDelegate, getFilesDelegate, addFileToCollectionDelegate, list,
				new AsyncCallback(ProcessFolderScanAsyncCallback),
				actAsync);

			// signal search started
			EventHandler<SearchEventArgs> handler = SearchStarted;
			if (handler != null)
			{
				handler(this, new SearchEventArgs(HistoryEntryType.FileSystemBrowsing));
			}
		}
		/// <summary>
		/// Worker for folder browsing. It clears the view, adds an up node, then the subfolders,
		/// then the media files, and loads shadows either at once or, under network shaping, with
		/// large files deferred to a timer.
		/// </summary>
		private void RunFolderScanAsync(Folder parent, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addItemToCollectionDelegate, ObservableCollection<FileSystemItem> list)
		{
			if (!BeginScanAction())
			{
				RemoveFolderScanState(parent);
				return;
			}

			inScan = true;

			try
			{
				string folder = parent.Path;

				// Clear view
				Dispatcher.Invoke(new Action
					(
						() =>
						{
							if (this.CurrentFileView.Count > 0)
							{
								this.CurrentFileView.Clear();
							}
						}
					)
				);

				// GetDirectoryName returns null for a root such as "C:\", so drive roots get no up
				// node.
				if (Path.GetDirectoryName(folder) != null)
				{
					GoUpNode upperFolder = null;
					upperFolder = this.Dispatcher.Invoke(() => new GoUpNode(Path.GetDirectoryName(folder)));
					upperFolder.Name = Context.Settings.ParentFolderLabelText;
					this.Dispatcher.Invoke(() => upperFolder.ShowIcon = false);
					addItemToCollectionDelegate(list, upperFolder);
					Workspace.ShowStatusMessage("Ready - {0}", Ixnerix.Breezer.SharedMethods.TruncatePath(parent.Path, 35));
				}

				// Scan subfolders
				foreach (string subFolder in getFoldersInFolderDelegate(folder))
				{
					if (WeNeedToCancel())
					{
						break;
					}


					Folder newFolder = this.Dispatcher.Invoke(() => new Folder(subFolder));

					addItemToCollectionDelegate(list, newFolder);
				}

				// Files are first collected and only listed after all of them are created, so
				// every subfolder appears before any file. A file whose construction throws is
				// reported and skipped.
				List<MediaFile> files = new List<MediaFile>();

				// Scan files in folder
				foreach (string file in getFilesDelegate(folder))
				{
					if (WeNeedToCancel())
					{
						break;
					}

					try
					{
						MediaFile mediaFile = this.Dispatcher.Invoke(() => new MediaFile(folder, Path.GetFileName(file)));
						files.Add(mediaFile);
					}
					catch (Exception ex)
					{
						ServiceLocator.GetUIService().ShowUIError(@"Exception processing file: " + Path.GetFileName(file) + ". The file will be ignored. Details: " + ex.Message, "Search Service");
					}
				}

				if (Ixnerix.Shared.Licensing.License.IsProEdition && Context.NetworkShapingOptions.Enabled)
				{
					// The limit is scaled by 1,024,000, so a BigFileLimit of 5 gives 5,120,000
					// bytes. Larger files are listed at once, but their shadow lookup is left for
					// the timer.
					long bigLen = (long)(Context.NetworkShapingOptions.BigFileLimit * 1024000d);
					List<MediaFile> bigFiles = new List<MediaFile>();
					foreach (var mf in files)
					{
						if (WeNeedToCancel())
						{
							break;
						}

						if (mf.Size > bigLen)
						{
							bigFiles.Add(mf);
						}
						else
						{
							ServiceLocator.GetDatabase().RetrieveFileSystemItemShadow(mf);
						}

						addItemToCollectionDelegate(list, mf);
					}

					// The list also holds the up node and subfolders. With fewer than 6 entries,
					// or when every entry is a large file, the interval is 100 ms at Start; the
					// same test then sets it to Delay seconds afterwards.
					if ((bigFiles.Count == list.Count) || (list.Count < 6))
					{
						networkShaperTimer.Interval = TimeSpan.FromMilliseconds(100);
					}

					if (bigFiles.Count > 0)
					{
						// Declared as null first so the delegate can unsubscribe itself. On the
						// first tick it stops the timer and loads shadows for large files,
						// smallest first, until a cancel is seen or a file is no longer in the
						// list because the view has moved on.
						EventHandler tickHandler = null;
						networkShaperTimer.Start();
						tickHandler = new EventHandler(delegate (object sender, EventArgs args)
						{
							networkShaperTimer.Stop();
							try
							{
								foreach (var mf in bigFiles.OrderBy(x => x.Size))
								{
									if (this.WeNeedToCancel())
									{
										break;
									}
									if (!list.Contains(mf))
									{
										break;
									}
									ServiceLocator.GetDatabase().RetrieveFileSystemItemShadow(mf);
								}
							}
							finally
							{
								networkShaperTimer.Tick -= tickHandler;
							}
						});

						networkShaperTimer.Tick += tickHandler;
					}

					if ((bigFiles.Count == list.Count) || (list.Count < 6))
					{
						networkShaperTimer.Interval = TimeSpan.FromSeconds(Context.NetworkShapingOptions.Delay);
					}
				}
				else
				{
					foreach (var mf in files)
					{
						if (WeNeedToCancel())
						{
							break;
						}

						ServiceLocator.GetDatabase().RetrieveFileSystemItemShadow(mf);
						addItemToCollectionDelegate(list, mf);
					}
				}

			}
			catch (DirectoryNotFoundException) { }
			catch (Exception ex)
			{
				ResetFolderScanState(parent, true);
				ServiceLocator.GetUIService().ShowInfoBarMessage("An error has occured during the scan of some folder" + ex.Message, 5000);
			}
			finally
			{
				RemoveFolderScanState(parent);
			}

			// Placed after the try, so it is reached for every exception the catches absorb,
			// freeing the slot before completion is signalled.
			EndScanAction();

			// signal search finished
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				Workspace.ShowStatusMessage("Ready");
				EventHandler handler = SearchCompleted;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}));
		}

		private bool WeNeedToCancel()
		{
			return this.cancelSearch;
		}
		/// <summary>
		/// Also clears cancelSearch, so a cancel aimed at the finished scan does not stop the next
		/// one, and then wakes one waiter.
		/// </summary>
		private void EndScanAction()
		{
			inScan = false;
			cancelSearch = false;
            searchOperationAutoResetEvent.Set();
		}

		/// <summary>
		/// Hands out the single scan slot. If a scan is running it sets cancelSearch so that scan
		/// stops, then waits for EndScanAction to signal. WaitOne has no timeout, so the limit
		/// counts wakes, not time: wakes 1 to 9 with inScan still set show the attempt message, and
		/// the 10th gives up with false.
		/// </summary>
		private bool BeginScanAction()
		{
            lock (searchOperationAutoResetEvent)
            {
            int waitCount = 0;

            this.cancelSearch = inScan;

            while (inScan)
            {
                searchOperationAutoResetEvent.WaitOne();

                Ixnerix.Breezer.SharedMethods.DoEvents();

                waitCount++;

                if (!inScan)
                {
                    break;
                }

                if (waitCount < 10)
                {
                    Workspace.ShowStatusMessage("Waiting for other query to finish [Attempt {0} of 10]", waitCount);
                }
                else
                {
                    Workspace.ShowStatusMessage("Timeout expired while waiting for other query to finish");
                    return false;
                }
            }

            // Resets the event before claiming the slot, so a stale signal cannot release a later
            // waiter early.
            searchOperationAutoResetEvent.Reset();

            inScan = true;
            return true;
            }
		}

		public void RunSystemDrivesRetrieval(Folder parentFolder, TreeView targetTreeView)
		{
			// IsFolderLoaded is true only for a non-null folder that is not yet loaded, so drives
			// load once until IsLoaded is cleared again.
			if (IsFolderLoaded(parentFolder))
				StartItemLoading(parentFolder, GetSystemDrives, AddDriveItem, targetTreeView);
		}

		public void RunPinnedFoldersRetrieval(Folder parentFolder, TreeView targetView)
		{
			if (IsFolderLoaded(parentFolder))
				StartItemLoading(parentFolder, GetPinnedFolders, AddFolderItem, targetView);
		}

		/// <summary>
		/// Only stores the path; later tree loads expand nodes on it and select the exact match.
		/// </summary>
		public void ResyncFolderTreeView(string path, TreeView mainTree)
		{
			syncPath = path;
		}

		/// <summary>
		/// Sets the flag only for a folder whose load is tracked; LoadSubFolders checks it before
		/// each subfolder it adds.
		/// </summary>
		public void CancelLoad(Folder folder)
		{
			if (folder != null)
			{
				folder.IsCancelled = true;
				lock (foldersInOpeningState)
				{
					if (foldersInOpeningState.ContainsKey(folder))
					{
						foldersInOpeningState[folder] = true;
					}
				}
			}
		}

		/// <summary>
		/// Hooked to each folder node in IntAddItem. Expanded bubbles, so marking it handled stops
		/// parent nodes from reacting to a child's expansion; an already loaded folder returns
		/// before that.
		/// </summary>
		private void OnFolder_Expanded(object sender, RoutedEventArgs e)
		{
			TreeViewItem item = e.OriginalSource as TreeViewItem;
			Folder tag = item.Header as Folder;

			if (!IsFolderLoaded(tag))
			{
				return;
			}

			e.Handled = true;

			try
			{
				StartItemLoading(tag, GetFolders, AddFolderItem, AppHelpers.FindParentTreeView(item));
			}
			catch
			{
				Workspace.ShowStatusMessage("Error loading folders");
			}
		}

		#region Drilling Logic

		private bool IsFolderLoaded(Folder folder)
		{
			return (folder != null) ? (!folder.IsLoaded) : false;
		}

		/// <summary>
		/// Must run on the Dispatcher thread, since it clears the node's items. It resets the
		/// cancel flag and loading state, then queues LoadSubFolders on a worker.
		/// </summary>
		private void StartItemLoading(Folder folder, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView)
		{
			SetCancelStateForFolder(folder, false);

			TreeViewItem tviFolder = AppHelpers.FindTreeViewItem(targetView, folder);

			tviFolder.Items.Clear();

			folder.IsCancelled = false;
			folder.IsLoading = true;

			//FillData
			FolderLoaderDelegate action = LoadSubFolders;
			action.BeginInvoke(folder, actGetItems, actAddSubItem, targetView,
				new AsyncCallback(ProcessAsyncCallback),
				action);
		}

		/// <summary>
		/// Worker for tree loading. It filters the subfolder paths, adds each one through the
		/// Dispatcher, expands the parent when it lies on syncPath, and marks the folder loaded.
		/// The finally block always drops the cancel entry and clears IsLoading, even after the
		/// early return below.
		/// </summary>
		private void LoadSubFolders(Folder parentFolder, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView)
		{

			if (parentFolder == null)
			{
				ServiceLocator.GetUIService().ShowInfoBarMessage("Internal error: parentFolder argument cannot be null", 15000);
				return;
			}

			try
			{
				IEnumerable<string> lstAllSubFolderStrings;

				try
				{
					// The path is read on the Dispatcher thread; errors from the listing call end
					// the load here with an info-bar message.
					lstAllSubFolderStrings = actGetItems(Dispatcher.Invoke<string>(() => (parentFolder.Path)));

				}
				catch (Exception ex)
				{
					ServiceLocator.GetUIService().ShowInfoBarMessage("An error has occured during the scan of some folder" + ex.Message, 15000);
					return;
				}


				foreach (string subFolder in lstAllSubFolderStrings)
				{
					//If we have a path string, do something.
					if (!string.IsNullOrEmpty(subFolder))
					{

						// if not banned
						if (!Context.Settings.BannedPaths.Contains(subFolder))
						{

							// If user forces system and hidden folder view by setting, do not touch anything.
							if (!Ixnerix.Breezer.Services.Context.Settings.ShowSystemAndHiddenFolders && subFolder.Length > 4)
							{
								var dirInfo = new DirectoryInfo(subFolder);

								try
								{
									// skip hidden folders
									if (((dirInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
									{
										continue;
									}

									// skip system folders
									if (((dirInfo.Attributes & FileAttributes.System) == FileAttributes.System))
									{
										continue;
									}
								}
								catch
								{
									continue; // unhandled unauthorized access error. Let it be forever, better to hide all system folders but not crash.
								}

							}

							// Checked only for subfolders that pass the filters. A cancel clears
							// IsLoaded so the next expand loads again.
							if (GetCancelStateForFolder(parentFolder))
							{
								ResetTreeItem(parentFolder, false);
								break;
							}

							//Add Item

							this.Dispatcher.Invoke(DispatcherPriority.Normal, actAddSubItem, parentFolder, subFolder, targetView);

							// Expand the parent folder when it lies on the sync path
							if (syncPath != null && syncPath.StartsWith(subFolder))
							{
								this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
								{
									var tviItem = AppHelpers.FindTreeViewItem(targetView, parentFolder);
									if (tviItem != null)
									{
										tviItem.IsExpanded = true;
									}
								}));
							}
						}
					}
				}
				// Runs after every add; with autoscroll it walks the node's visual children from
				// last to first, so child 0 is the last one brought into view.
				this.Dispatcher.Invoke (DispatcherPriority.Background,(Action)(() =>
				{
					parentFolder.IsLoaded = true;

					// Scroll view to bottom
					if (Context.Settings.AutoscrollFolderChilds == true)
					{
						TreeViewItem item = AppHelpers.FindTreeViewItem(targetView, parentFolder);
						int numItems = VisualTreeHelper.GetChildrenCount(item);
						for (int x = numItems - 1; x >= 0; x--)
						{
							DependencyObject child = VisualTreeHelper.GetChild(item, x);
							((FrameworkElement)child).BringIntoView();
						}
					}
				}));

			}
			catch
			{

				this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() =>
				{
					ResetTreeItem(parentFolder, true);
					parentFolder.HasErrors = true;
					Workspace.ShowStatusMessage("Error loading folder {0}", parentFolder.Name);
				}));
				

			}
			finally
			{
				RemoveCancel(parentFolder);
				this.Dispatcher.Invoke(() => parentFolder.IsLoading = false);
			}
		}

		#endregion
		#region Helper Methods

		private void SetCancelStateForFolder(Folder tviSender, bool bState)
		{
			lock (foldersInOpeningState)
			{
				foldersInOpeningState[tviSender] = bState;
			}
		}
		/// <summary>
		/// A folder with no entry counts as not cancelled.
		/// </summary>
		private bool GetCancelStateForFolder(Folder tviSender)
		{
			lock (foldersInOpeningState)
			{
				bool bState = false;
				foldersInOpeningState.TryGetValue(tviSender, out bState);

				return bState;
			}
		}

		private void RemoveCancel(Folder tviSender)
		{
			lock (foldersInOpeningState)
			{
				foldersInOpeningState.Remove(tviSender);
			}
		}

		/// <summary>
		/// Clearing IsLoaded lets IsFolderLoaded allow the next load of this folder.
		/// </summary>
		private void ResetTreeItem(Folder tviIn, bool bClear)
		{
			tviIn.IsLoaded = false;
		}

		private IEnumerable<string> GetFolders(string parentFolderPath)
		{
			return Directory.GetDirectories(parentFolderPath);
		}

		/// <summary>
		/// The path is ignored; drives are listed the same way for any parent.
		/// </summary>
		private IEnumerable<string> GetSystemDrives(string parentFolderPath)
		{
			return Directory.GetLogicalDrives();
		}

		private IEnumerable<string> GetPinnedFolders(string parentFolderPath)
		{
			foreach (Folder folder in ServiceLocator.GetTagService().GetPinnedFolders())
			{
				yield return folder.Path;
			}
		}

		private void AddFolderItem(Folder parentFolder, string path, TreeView targetView)
		{
			IntAddItem(parentFolder, path, targetView);
		}

		private void AddDriveItem(Folder parentFolder, string path, TreeView targetView)
		{
			IntAddItem(parentFolder, path, targetView);
		}

		/// <summary>
		/// Runs on the Dispatcher thread. It adds a Folder under the parent node and hooks
		/// StatusChanged to wire up the new container once it exists. The hook stays subscribed and
		/// runs on every later status change. With syncPath "C:\a\b", adding "C:\a" expands it, and
		/// adding "C:\a\b" selects and focuses it and empties syncPath.
		/// </summary>
		private void IntAddItem(Folder parent, string strName, TreeView targetView)
		{
			TreeViewItem parentTreeViewItem = AppHelpers.FindTreeViewItem(targetView, parent);

			Folder folder = new Folder(strName);
			parentTreeViewItem.ItemContainerGenerator.StatusChanged += new EventHandler (delegate (object sender, EventArgs e)
			{
				if (parentTreeViewItem.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				{
					TreeViewItem anItem = AppHelpers.FindTreeViewItem(targetView, folder);
					folder.ParentFolder = parent;

					if (anItem == null)
					{
						return;
					}

					anItem.Expanded += OnFolder_Expanded;

					if (syncPath != null && syncPath.StartsWith(folder.Path))
					{
						anItem.IsExpanded = true;
					}

					if (syncPath == strName)
					{
						anItem.IsSelected = true;
						anItem.Focus();
						syncPath = string.Empty;
					}
				}
			});

			try
			{
				parentTreeViewItem.Items.Add(folder);
			}
			catch
			{
				Workspace.ShowStatusMessage("Error loading folder");
			}

			folder.IsLoading = false;
		}

		/// <summary>
		/// Marshals EndInvoke to the Dispatcher thread, which completes the BeginInvoke pair and
		/// rethrows there any exception LoadSubFolders ended with.
		/// </summary>
		private void ProcessAsyncCallback(IAsyncResult iAR)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.ProcessEndInvoke(iAR)));
		}

		private void ProcessEndInvoke(IAsyncResult result)
		{
			try
			{
				FolderLoaderDelegate action = (FolderLoaderDelegate)result.AsyncState;
				action.EndInvoke(result);
			}
			catch
			{
				throw;
			}
		}

		private IEnumerable<string> GetFoldersInFolder(string path)
		{
			return Directory.GetDirectories(path);
		}

		/// <summary>
		/// Runs one Directory.GetFiles call for each supported extension. A file that matches two
		/// patterns is returned twice. The exceptions from GetFiles surface only while the results
		/// are being enumerated.
		/// </summary>
		private  IEnumerable<string> GetFilesInFolder(string path)
		{
			// Each extension becomes a "*" pattern, e.g. ".jpg" gives "*.jpg".
			foreach (string extension in Context.Settings.SupportedExtensions)
			{
				foreach (string fullFileName in Directory.GetFiles(path, "*" + extension))
				{
					yield return fullFileName;
				}
			}
		}

		/// <summary>
		/// A synchronous add at ContextIdle priority; any exception from the add or the Dispatcher
		/// call is dropped and the scan goes on.
		/// </summary>
		private void AddItemToCollection(ObservableCollection<FileSystemItem> list, FileSystemItem file)
		{
			Action action = () => list.Add(file);

			try
			{
				this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, action);
			}
			catch
			{
			}
		}

		private void SetTagScanState(IList<Tag> tags)
		{
			foreach (Tag tag in tags)
			{
				tagsInScan[tag] = true;
			}
		}

		/// <summary>
		/// True as soon as any of the tags is marked; a missing tag leaves result false.
		/// </summary>
		private bool GetTagScanState(IList<Tag> tags)
		{
			bool result = false;

			foreach (Tag tag in tags)
			{
				tagsInScan.TryGetValue(tag, out result);
				if (result == true)
				{
					break;
				}
			}

			return result;
		}

		private void RemoveTagScanState(IList<Tag> tags)
		{
			foreach (Tag tag in tags)
			{
				tagsInScan.Remove(tag);
			}
		}

		private void SetFolderScanState(Folder folder, bool state)
		{
			this.foldersInScan[folder] = state;
		}

		private bool GetFolderScanState(Folder folder)
		{
			bool result = false;
			foldersInScan.TryGetValue(folder, out result);
			return result;
		}

		private void RemoveFolderScanState(Folder folder)
		{
			this.foldersInScan.Remove(folder);
		}

		private void ResetTagScanState(IList<Tag> tags, bool clear)
		{
		}

		private void ResetFolderScanState(Folder folder, bool clear)
		{
		}

		#endregion
		#region Async Callbacks

		/// <summary>
		/// The three callbacks below follow the same pattern: EndInvoke runs on the Dispatcher
		/// thread, so an exception the worker ended with is rethrown there.
		/// </summary>
		private void ProcessFolderScanAsyncCallback(IAsyncResult result)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProcessFolderScanEndInvoke(result)));
		}

		private void ProcessFolderScanEndInvoke(IAsyncResult result)
		{
			try
			{
				RunFolderScanDelegate action = (RunFolderScanDelegate)result.AsyncState;
				action.EndInvoke(result);
			}
			catch
			{
				throw;
			}
		}

		private void ProcessTagScanAsyncCallback(IAsyncResult result)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProcessTagScanEndInvoke(result)));
		}

		private void ProcessTagScanEndInvoke(IAsyncResult result)
		{
			try
			{
				RunTagScanDelegate action = (RunTagScanDelegate)result.AsyncState;
				action.EndInvoke(result);
			}
			catch
			{
				throw;
			}
		}

		private void ProcessSearchAsyncCallback(IAsyncResult result)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProcessSearchEndInvoke(result)));
		}

		/// <summary>
		/// Besides completing the call, this raises SearchCompleted and sets the status to Ready
		/// once the text search worker has returned.
		/// </summary>
		private void ProcessSearchEndInvoke(IAsyncResult result)
		{
			try
			{
				RunSearchDelegate action = (RunSearchDelegate)result.AsyncState;
				action.EndInvoke(result);

				EventHandler handler = SearchCompleted;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}

				Workspace.ShowStatusMessage("Ready");
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#endregion


		#endregion
		#region Delegates

		/// <summary>
		/// Delegate types are needed so each worker can be started with BeginInvoke and finished
		/// with EndInvoke in the callbacks above.
		/// </summary>
		delegate void AddFileToViewDelegate(ObservableCollection<FileSystemItem> list, FileSystemItem file);
		delegate void AddSubFolderDelegate(Folder tviParent, string strPath, TreeView targetView);
		delegate void FolderLoaderDelegate(Folder tviLoad, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView);
		delegate IEnumerable<string> GetFilesInFolderDelegate(string folder);
		delegate IEnumerable<string> GetFoldersInFolderDelegate(string folder);
		delegate IEnumerable<string> GetSubFoldersDelegate(string strParent);
		delegate void RunFolderScanDelegate(Folder folderPath, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list);
		delegate void RunSearchDelegate(string root, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list);
		delegate void RunTagScanDelegate(IList<Tag> tags, Folder folder, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list);
		#endregion
		/// <summary>
		/// The values the switch in UpdateTextSearchRexEx compares TextSearchMode against; any
		/// other string makes it throw.
		/// </summary>
		internal static class SearchMode
		{
			internal const string Exact = "Exact";
			internal const string WordMatch = "WordMatch";
			internal const string AnyWordMatch = "AnyWordMatch";
		}
	}
}
