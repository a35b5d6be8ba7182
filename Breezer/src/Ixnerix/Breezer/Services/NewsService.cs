/*
 * Polls a list of feed URLs on a ten-minute DispatcherTimer and parses each feed on its own task.
 * Items are collected in a dictionary keyed by Guid, which also holds the Guids restored from disk
 * as already read. Items with an unknown Guid are cleaned of entities and HTML, added, and
 * announced through NewFeedItem, and the read Guids are saved after each feed. The class also
 * schedules a one-shot update check and a one-shot license expiry reminder on thread-pool timers.
 * SearchEventArgs carries the search kind that HistoryService stores with each entry.
 */
namespace Ixnerix.Breezer.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using Feeds;
    using Ixnerix.Shared;
    using Ixnerix.Shared.Licensing;

    public sealed class NewsService : ServiceBase
    {
        private string READ_FEED_FILE = string.Empty;
        private const string FEED_FILE = "feeds.txt";
        private bool stop;
        /// <summary>
        /// ParseFeed and SaveReadFeeds lock on this dictionary because parse tasks for several
        /// feeds run in parallel.
        /// </summary>
        private readonly Dictionary<string, FeedItem> feedItems = new Dictionary<string, FeedItem>();
        public List<string> Feeds = new List<string>();
        private DispatcherTimer timer = new DispatcherTimer();

        public event EventHandler<FeedItemEventArgs<FeedItem>> NewFeedItem;

        /// <summary>
        /// Held in fields so each one-shot timer stays referenced until its callback runs.
        /// </summary>
        private System.Threading.Timer updaterTimer;

        private System.Threading.Timer licenseServicingTimer;
        public NewsService(Context context)
            : base(context)
        {
            WireEvents();
            READ_FEED_FILE = Ixnerix.Shared.ApplicationFileChecker.CreateFile(CONST.FEED_READ_FILE, false, false);
        }

        private void WireEvents()
        {
            // The handler unsubscribes itself on its first call. Only the first new item after
            // construction is shown in the info bar and marked read; later items reach other
            // subscribers only.
            this.NewFeedItem += this.WebServices_NewFeedItem;
        }

        private void WebServices_NewFeedItem(object sender, FeedItemEventArgs<FeedItem> e)
        {
            ServiceLocator.GetUIService().ShowInfoBarLink(string.Format(Strings.FeedItemFromPubDate_s_Title_s, e.Item.PubDate, e.Item.Title), e.Item.Link, 16000, null);
            e.Item.Read = true;
            this.NewFeedItem -= (this.WebServices_NewFeedItem);
        }

        public void MarkFeedAsRead(FeedItem item)
        {
            // Throws KeyNotFoundException when the Guid was not seen in a parsed feed or in the
            // read file.
            feedItems[item.Guid].Read = true;
        }

        public void CheckForNews()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Each call adds another Tick handler, so after several calls every tick runs
                    // Go once per handler.
                    timer.Tick += (delegate { Go(); });
                    timer.Interval = new TimeSpan(0, 10, 0);
                    // Feed URLs and read Guids are loaded before Start, so the first pass already
                    // treats items read in earlier sessions as known.
                    LoadFeeds();
                    LoadReadFeeds();
                    Start();
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowUIError("Exception downloading feeds: " + ex.Message, Strings.DetailsEllipsis);
                }
            });
        }



        public void CheckForUpdates()
        {
            // Fires once, 20 seconds after the call, on a thread-pool thread; the Timeout.Infinite
            // period prevents repeats.
            updaterTimer = new Timer(obj =>
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Info={0}/{1}", Environment.MachineName, Environment.UserName);
                if (License.Activated)
                {
                    sb.AppendFormat(";Serial={0};Owner={1}", License.Serial, License.Owner);
                }
                else
                {
                    sb.Append(";Serial=wapp");
                }

                sb.Append("-");

                // Update checks run only while the license is serviceable or the status is Free;
                // otherwise a renewal link is shown instead.
                if (License.ServiceableTill > DateTime.Now || LicenseManager.LicenseStatus == LicenseStatus.Free)
                {
                    try
                    {
                        Workspace.ShowStatusMessage("Checking for updates...");
                        if (Updater.HasUpdate())
                        {
                            Workspace.ShowStatusMessage("Retrieving update information...");
                            UpdateInfo info = Updater.GetUpdateInfo();
                            ServiceLocator.GetUIService().ShowInfoBarLink(string.Format(Strings.AnUpdateIsAvailableRelease_s, info.ReleaseDate.ToShortDateString()), (Context.BrandingOptions.UpdateDownloadUri), 20000, Strings.Download);
                        }
                        else
                        {
                            Workspace.ShowStatusMessage("You're on the latest version.");
                        }
                    }
                    catch (Exception)
                    {
                        ServiceLocator.GetUIService().ShowUIError("Failed to download updates.", Strings.DetailsEllipsis);
                    }
                }
                else
                {
                    ServiceLocator.GetUIService().ShowInfoBarLink(Strings.LicenseExpired + License.ServiceableTill.ToLongDateString() + ". " + Strings.ClickToRenew, (Context.BrandingOptions.LicenseRenewalUri), 8000, Strings.Renew);
                }

            }, null, 20000, Timeout.Infinite);
        }

        public void CheckLicenseServicingTime()
        {
            // Fires once, after 180000 ms (three minutes).
            licenseServicingTimer = new Timer(obj =>
            {
                try
                {
                    // A ServiceableTill already in the past gives a negative span, which is also
                    // under ten days, so the same tip appears after expiry.
                    if (License.ServiceableTill - DateTime.Now < TimeSpan.FromDays(10))
                    {
                        ServiceLocator.GetUIService().ShowTip(Strings.LicenseYouHave10DaysUntilExpires);
                    }
                    else if (License.IsBeta)
                    {
                        TimeSpan searchFor = License.ValidUntil - DateTime.Now;
                        if (searchFor.TotalDays < 10)
                        {
                            // Convert.ToInt32 rounds the remaining days to the nearest whole
                            // number, so 3.6 days shows as 4.
                            ServiceLocator.GetUIService().ShowTip(string.Format(Strings.BetaTheBetaExpiresOnDate_s_Close_s_Days_Left, License.ValidUntil.ToLongDateString(), Convert.ToInt32((License.ValidUntil - DateTime.Now).TotalDays)) + Strings.ExtendWithACoupon);
                        }
                    }
                }
                catch
                {
                    ServiceLocator.GetUIService().ShowUIError(Strings.ExceptionServicingLicense, Strings.DetailsEllipsis);
                }
            }, null, 180000, Timeout.Infinite);
        }

        public void SaveFeeds()
        {
            File.WriteAllLines(CONST.IXNERIX_FEEDS_FILE, this.Feeds.ToArray());
        }

        public void SaveReadFeeds()
        {
            StringBuilder sb = new StringBuilder();
            lock (feedItems)
            {
                foreach (var item in feedItems.Where(item => item.Value.Read))
                {
                    sb.AppendLine(item.Key);
                }

                // Nothing is written when no item is read, so the file keeps its previous
                // contents.
                if (sb.Length > 0)
                {
                    File.WriteAllText(READ_FEED_FILE, sb.ToString());
                }
            }
        }

        public void Start()
        {
            // Go runs one pass at once, and the timer then repeats it every ten minutes.
            stop = false;
            Go();
            timer.Start();
        }

        public void Stop()
        {
            // Setting stop keeps Go from starting new parse tasks, and running tasks return at
            // their next item check.
            timer.Stop();
            stop = true;
        }

        private void Go()
        {
            foreach (string feed in this.Feeds)
            {
                if (stop)
                {
                    return;
                }

                string f = feed;
                Task.Factory.StartNew(this.ParseFeed, f);
            }
        }

        private void LoadFeeds()
        {
            if (!File.Exists(CONST.IXNERIX_FEEDS_FILE))
            {
                return;
            }

            string[] lines = File.ReadAllLines(CONST.IXNERIX_FEEDS_FILE);
            // Lines are appended rather than replaced, so loading a second time adds the same URLs
            // again.
            this.Feeds.AddRange(lines);
        }

        private void LoadReadFeeds()
        {
            if (!File.Exists(READ_FEED_FILE))
            {
                return;
            }

            string[] lines = File.ReadAllLines(READ_FEED_FILE);
            foreach (string line in lines)
            {
                // Duplicate lines are skipped. Each Guid becomes a placeholder item marked read,
                // so parsed items carrying it count as already seen.
                if (!feedItems.ContainsKey(line))
                {
                    feedItems.Add(line, new FeedItem {Guid = line, Read = true});
                }
            }
        }

        private void ParseFeed(object obj)
        {
            string url = (string) obj;

            try
            {
                // If no parser exists for the URL, or Parse returns null, this feed ends quietly
                // without an error message.
                IFeedParser parser = ParserFactory.GetParser(url);
                if (parser == null)
                {
                    return;
                }

                List<FeedItem> entries = parser.Parse(url);
                if (entries == null)
                {
                    return;
                }

                foreach (FeedItem item in entries)
                {
                    if (stop)
                    {
                        return;
                    }
                    bool isNew = false;
                    // The check and the add sit under one lock, so two feeds carrying the same
                    // Guid cannot both add it.
                    lock (feedItems)
                    {
                        if (!feedItems.ContainsKey(item.Guid))
                        {
                            // After cleaning, the title loses backslash-quote pairs and then any
                            // remaining double quotes.
                            item.Title = Clean(item.Title).Replace("\\\"", string.Empty).Replace("\"", string.Empty);
                            item.Description = Clean(item.Description);
                            feedItems.Add(item.Guid, item);
                            isNew = true;
                        }
                    }

                    // The event is raised outside the lock, on the parse task's thread, so
                    // handlers run off the UI thread.
                    if (isNew && NewFeedItem != null)
                    {
                        this.NewFeedItem(this, new FeedItemEventArgs<FeedItem>(item));
                    }
                }

                // Runs after every feed, so read flags set by handlers are saved as each feed
                // finishes.
                this.SaveReadFeeds();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError("Exception parsing feed: " + ex.Message, Strings.DetailsEllipsis);
            }
        }

        private static string Clean(string input)
        {
            string result = input.Trim();
            // &amp; is replaced after &lt; and &quot;, so "&amp;lt;" ends as "&lt;", not "<".
            result = result.Replace("&lt;", "<");
            result = result.Replace("&quot;", "\"");
            result = result.Replace("&amp;", "&");
            result = result.Replace("&gt;", ">");
            // Tag removal runs after decoding, so encoded markup such as &lt;b&gt; first becomes
            // <b> and is then stripped.
            result = RemoveHTMLTags(result);

            return result;
        }

        private static string RemoveHTMLTags(string text)
        {
            // The lazy .*? stops at the first >, and Singleline lets a tag span line breaks; for
            // example, a<b>c</b> becomes ac.
            Regex expr = new Regex("</?.*?>", RegexOptions.Singleline);
            return expr.Replace(text, string.Empty);
        }
    }

    /// <summary>
    /// HistoryService reads SearchType from these arguments to set the type of each new history
    /// entry.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        private readonly HistoryEntryType searchType;

        public SearchEventArgs(HistoryEntryType searchType)
        {
            this.searchType = searchType;
        }

        public HistoryEntryType SearchType
        {
            get { return this.searchType; }
        }
    }
}
