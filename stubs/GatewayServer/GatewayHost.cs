// Stand-in for the vendor's SOAP web gateway (gateway.asmx), which can't be had: it answers the
// gateway client of Ixnerix.Licensing (IxnerixWebGateway) over HTTP on 127.0.0.1, with the
// operations the program calls. Update operations answer from <data>/releases.xml (a release
// is asked for by its product name or its family) and <data>/files, error reports are written to
// <data>/reports, and every licence check is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace GatewayServer
{
    public sealed class GatewayHost : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _tickets = new HashSet<string>();
        private readonly string _dataFolder;
        private Thread _thread;

        public GatewayHost(string dataFolder, int port = 0)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }

        /// <summary>Address for the client's GatewayAddress setting.</summary>
        public string Address { get { return "http://127.0.0.1:" + Port + "/gateway.asmx"; } }

        public string ReportsFolder { get { return Path.Combine(_dataFolder, "reports"); } }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "GatewayServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
                finally { context.Response.Close(); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && path.StartsWith("/files/", StringComparison.Ordinal))
            {
                string file = Path.Combine(_dataFolder, "files", Path.GetFileName(Uri.UnescapeDataString(path.Substring(7))));
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] bytes = File.ReadAllBytes(file);
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }

            XElement operation;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                operation = XDocument.Load(reader).Root.Element(Soap + "Body").Elements().First();

            string body;
            try
            {
                body = Answer(operation);
                response.StatusCode = 200;
            }
            catch (GatewayFault fault)
            {
                body = "<s:Fault><faultcode>s:Client</faultcode><faultstring>" + SecurityElementEscape(fault.Message) + "</faultstring></s:Fault>";
                response.StatusCode = 500;
            }
            byte[] envelope = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + Soap.NamespaceName + "\"><s:Body>" + body + "</s:Body></s:Envelope>");
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = envelope.Length;
            response.OutputStream.Write(envelope, 0, envelope.Length);
        }

        /// <summary>Runs one operation and returns its response element.</summary>
        private string Answer(XElement operation)
        {
            string name = operation.Name.LocalName;
            Func<string, string> arg = n => (string)operation.Elements().FirstOrDefault(e => e.Name.LocalName == n);
            object result;
            switch (name)
            {
                case "GetAuth":
                    string ticket = Guid.NewGuid().ToString("N");
                    lock (_tickets) _tickets.Add(ticket);
                    result = ticket;
                    break;
                case "ReportError":
                    CheckTicket(arg("ticket"));
                    result = Store(operation);
                    break;
                case "DoCheck":
                    CheckTicket(arg("ticket"));
                    result = "REFUSED: this gateway grants no licence.";
                    break;
                case "GetUpdateReadme":
                    result = (string)Release(arg("product")).Element("readme");
                    break;
                case "HasUpdate":
                    CheckTicket(arg("ticket"));
                    XElement release = FindRelease(arg("product"));
                    result = release != null && Date(release, "date") > XmlConvert.ToDateTime(arg("binaryFileDate"), XmlDateTimeSerializationMode.Utc);
                    break;
                case "GetUpdateReleaseDate":
                    CheckTicket(arg("ticket"));
                    result = Date(Release(arg("product")), "date");
                    break;
                case "GetUpdateSize":
                    CheckTicket(arg("ticket"));
                    result = (int)new FileInfo(UpdateFile(Release(arg("product")))).Length;
                    break;
                case "GetUpdateUri":
                    CheckTicket(arg("ticket"));
                    result = "http://127.0.0.1:" + Port + "/files/" + Uri.EscapeDataString(Path.GetFileName(UpdateFile(Release(arg("product")))));
                    break;
                default:
                    throw new GatewayFault("Unknown operation " + name + ".");
            }

            XNamespace ns = operation.Name.Namespace;
            var answer = new XElement(ns + (name + "Response"));
            if (result != null)
                answer.Add(new XElement(ns + (name + "Result"), Text(result)));
            return answer.ToString(SaveOptions.DisableFormatting);
        }

        private void CheckTicket(string ticket)
        {
            lock (_tickets)
                if (ticket == null || !_tickets.Contains(ticket))
                    throw new GatewayFault("Not authenticated: call GetAuth first.");
        }

        /// <summary>Writes an error report, with its screenshot, to the reports folder.</summary>
        private string Store(XElement operation)
        {
            Directory.CreateDirectory(ReportsFolder);
            string id = "ReportError-" + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var text = new StringBuilder();
            foreach (XElement field in operation.Elements())
            {
                if (field.Name.LocalName == "screenshot")
                {
                    if (field.Value.Length > 0)
                        File.WriteAllBytes(Path.Combine(ReportsFolder, id + ".jpg"), Convert.FromBase64String(field.Value));
                    continue;
                }
                text.AppendLine(field.Name.LocalName + ": " + field.Value);
            }
            File.WriteAllText(Path.Combine(ReportsFolder, id + ".txt"), text.ToString());
            return "Thank you, your error report was received (" + id + ").";
        }

        private XElement FindRelease(string product)
        {
            return XDocument.Load(Path.Combine(_dataFolder, "releases.xml")).Root.Elements("release")
                .FirstOrDefault(r => (string)r.Attribute("product") == product || (string)r.Attribute("family") == product);
        }

        private XElement Release(string product)
        {
            XElement release = FindRelease(product);
            if (release == null)
                throw new GatewayFault("No release of " + product + ".");
            return release;
        }

        private string UpdateFile(XElement release)
        {
            return Path.Combine(_dataFolder, "files", (string)release.Attribute("file"));
        }

        private static DateTime Date(XElement release, string attribute)
        {
            return XmlConvert.ToDateTime((string)release.Attribute(attribute), XmlDateTimeSerializationMode.Utc);
        }

        private static string Text(object value)
        {
            if (value is bool) return XmlConvert.ToString((bool)value);
            if (value is int) return XmlConvert.ToString((int)value);
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc);
            return (string)value;
        }

        private static string SecurityElementEscape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        private sealed class GatewayFault : Exception
        {
            public GatewayFault(string message) : base(message) { }
        }
    }
}
