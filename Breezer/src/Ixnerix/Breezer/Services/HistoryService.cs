/*
 * Keeps a back-navigation stack of HistoryEntry snapshots, recording one each time the search
 * service reports a search start and restoring one on GoBack. The entry for the view on screen is
 * held in currentEntry and moves onto the stack only when the next search begins. Two flags keep
 * push and pop from overlapping. Events raised while either one is running are ignored rather than
 * altering the stack.
 */
namespace Ixnerix.Breezer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class HistoryService : ServiceBase
    {
        private readonly Stack<HistoryEntry> navigationHistory;
        private HistoryEntry currentEntry;
        private bool poppingItemFromHistory;
        private bool pushingItemToHistory;

        public HistoryService(Context context)
            : base(context)
        {
            this.WireEvents();
            this.navigationHistory = new Stack<HistoryEntry>();
        }

        public event EventHandler HistoryChanged;

        public bool CanGoBack
        {
            get { return this.navigationHistory.Count > 0; }
        }

        public Stack<HistoryEntry> History
        {
            get { return this.navigationHistory; }
        }

        public int Count
        {
            get { return this.navigationHistory.Count; }
        }

        private void WireEvents()
        {
            // The subscription is made once, in the constructor, and never removed.
            ServiceLocator.GetSearchService().SearchStarted += (this.SearchService_SearchStarted);
        }

        // whenever a new search starts, the view it replaces is pushed onto the history
        private void SearchService_SearchStarted(object sender, SearchEventArgs e)
        {
            this.PushItemToHistory(e.SearchType);
        }

        /// <summary>
        /// Stack.Peek throws InvalidOperationException on an empty history, so check CanGoBack or
        /// Count first.
        /// </summary>
        public HistoryEntry Peek()
        {
            return this.History.Peek();
        }

        public void GoBack()
        {
            // While either flag is set, a nested call returns at once, so a SearchStarted raised
            // during a restore does not push a new entry.
            if (this.poppingItemFromHistory || this.pushingItemToHistory)
            {
                return;
            }

            try
            {
                this.poppingItemFromHistory = true;
                // Pop throws when the stack is empty; the finally block still clears the flag and
                // the update suspension.
                HistoryEntry entry = this.navigationHistory.Pop();
                this.currentEntry = entry;
                // Updates are suspended while query, folder and tags are set one by one, and then
                // UpdateView runs once with the fully restored state.
                ServiceLocator.GetSearchService().SuspendAnyUpdate = true;
                ServiceLocator.GetSearchService().CurrentSearchText = entry.Query;
                this.Context.CurrentFolder = entry.Folder;
                this.Context.CurrentTags.Clear();

                foreach (Tag tag in entry.Tags)
                {
                    this.Context.CurrentTags.Add(tag);
                }

                ServiceLocator.GetSearchService().SuspendAnyUpdate = false;
                ServiceLocator.GetSearchService().UpdateView();
                if (this.HistoryChanged != null)
                {
                    this.HistoryChanged(this, EventArgs.Empty);
                }
            }
            finally
            {
                this.poppingItemFromHistory = false;
                ServiceLocator.GetSearchService().SuspendAnyUpdate = false;
            }
        }

        private void PushItemToHistory(HistoryEntryType entryType)
        {
            if (this.poppingItemFromHistory || this.pushingItemToHistory)
            {
                return;
            }

            try
            {
                this.pushingItemToHistory = true;
                // ToArray copies the current tags, so later edits to Context.CurrentTags do not
                // alter this entry.
                HistoryEntry entry = new HistoryEntry(this.Context.CurrentFolder, ServiceLocator.GetSearchService().CurrentSearchText, this.Context.CurrentTags.ToArray());
                entry.SetEntryType(entryType);
                // The entry waits as the view on screen until the next search pushes it, so the
                // top of the stack is always the view that Back returns to.
                if (this.currentEntry != null)
                {
                    // Example: the first search start only sets currentEntry and leaves Count at
                    // 0. The second pushes that first entry, making Count 1.
                    this.History.Push(this.currentEntry);
                }

                this.currentEntry = entry;
                if (this.HistoryChanged != null)
                {
                    this.HistoryChanged(this, EventArgs.Empty);
                }
            }
            finally
            {
                this.pushingItemToHistory = false;
            }
        }
    }
}
