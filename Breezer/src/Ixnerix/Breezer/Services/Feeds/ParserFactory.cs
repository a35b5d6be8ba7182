using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Windows;

namespace Ixnerix.Breezer.Services.Feeds
{
    public class ParserFactory
    {
        /// <summary>
        /// This method determines the type of RSS the parameter represents (Atom or RSS) 
        /// and returns the appropriate parser
        /// </summary>
        /// <param name="url">This is a url to the Atom or RSS feed</param>
        /// <returns>Returns an IFeedParser compatible class</returns>
        public static IFeedParser GetParser(string url)
        {
            // Throws NullReferenceException for a null URL; only blank or whitespace strings
            // return null.
            if(url.Trim().Length == 0)
                return null;

            XElement element;
            try
            {
                // The feed is downloaded here to detect its format and then again by the chosen
                // parser's Parse.
                HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(url);

                hwr.Proxy = System.Net.WebRequest.DefaultWebProxy;
                hwr.UseDefaultCredentials = true;

                using (HttpWebResponse resp = (HttpWebResponse)hwr.GetResponse())
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    // The whole body is read into memory first; DTDs are ignored rather than
                    // processed.
                    var xml = XDocument.Load(XmlReader.Create(new StringReader(sr.ReadToEnd()), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }));

                    // Only the root element is checked, in the order RSS, RDF, Atom; an unknown
                    // root, like any error, gives null.
                    element = xml.Element("rss");
                    if (element != null)
                        return new RssParser();

                    XNamespace ns = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                    // Looks for an RDF root in the RDF syntax namespace, which RSS 1.0 feeds use.
                    element = xml.Element(ns + "RDF");
                    if (element != null)
                        return new RdfParser();

                    XNamespace atomns = "http://www.w3.org/2005/Atom";
                    element = xml.Element(atomns + "feed");
                    if (element != null)
                        return new AtomParser();
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
    }
}
