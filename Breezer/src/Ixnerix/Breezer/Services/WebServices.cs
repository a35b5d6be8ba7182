/*
 * Checks a news feed on a background thread and records whether its newest item is later than the
 * last check. CheckNewsFeed shows a status message and starts a worker. The worker loads the XML
 * feed from Settings.FeedUri and takes the item with the latest pubDate. It sets NewAlertAvailable
 * from a comparison with Settings.LastNewsCheck, then stores the current time as the new last
 * check. While the worker runs, checkingNews makes CheckNewsFeed return at once, and any error is
 * swallowed.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Threading;
using ServiceBase = Ixnerix.Breezer.Services.ServiceBase;

namespace Ixnerix.Breezer.Services
{
    public class WebServices : IService
    {
        public bool NewAlertAvailable
        {
            get { return this.newAlertAvailable; }
            set { this.newAlertAvailable = value; }
        }

        public WebServices()
        {

        }

        public void CheckNewsFeed()
        {
            if (checkingNews)
                return;

            Workspace.ShowStatusMessage("Checking news from Ixnerix Software");
            checkerThread = new Thread(new ThreadStart(this.CheckNewsWorkerThread));
            checkerThread.Start();
        }

        private bool newAlertAvailable = false;
        private Thread checkerThread;
        private bool checkingNews;

        private void CheckNewsWorkerThread()
        {

            checkingNews = true;

            try
            {

                var xdoc = System.Xml.Linq.XDocument.Load(ServiceBase.Settings.FeedUri);
                var feed = xdoc.Descendants("item")
                        .OrderByDescending(p => DateTime.Parse(p.Element("pubDate").Value))
                          .Select(p => new 
                          { Title = p.Element("title").Value, 
                            Message = p.Element("description").Value, 
                            Date = DateTime.Parse(p.Element("pubDate").Value) })
                       .Take(1)
                       .ToList();

                // An empty feed returns before LastNewsCheck is written, so both the flag and the
                // timestamp stay as they were.
                if (feed.Count == 0)
                    return;


                // An item dated after the last check sets the flag; an equal or older one clears
                // it.
                if (ServiceBase.Settings.LastNewsCheck < feed[0].Date)
                    this.NewAlertAvailable = true;
                else
                    this.NewAlertAvailable = false;

                ServiceBase.Settings.LastNewsCheck = DateTime.Now;
            }
            catch {/* suppress failures silently */}
            finally
            {
                checkingNews = false;
            }
        }

    }
}
