// Stand-in for the vendor's update web server: a SOAP 1.1 (basicHttpBinding) endpoint that answers CheckForUpdate with the text of a manifest file and records InsertStatistics, and a file server for the update files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UpdateWebService
{
    /// <summary>
    /// Serves /UpdateWebService.svc (CheckForUpdate, InsertStatistics) and the files of a folder
    /// under /files/ on the given prefix, e.g. http://127.0.0.1:8731/.
    /// </summary>
    public class UpdateWebServiceHost : IDisposable
    {
        private const string ServiceNamespace = "http://tempuri.org/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener listener = new HttpListener();
        private readonly string manifestFile;
        private readonly string filesFolder;
        private readonly List<string> statistics = new List<string>();
        private Thread thread;

        public UpdateWebServiceHost(string prefix, string manifestFile, string filesFolder)
        {
            listener.Prefixes.Add(prefix);
            this.manifestFile = manifestFile;
            this.filesFolder = filesFolder;
        }

        /// <summary>The collector data of every InsertStatistics call, in arrival order.</summary>
        public IList<string> Statistics
        {
            get
            {
                lock (statistics)
                {
                    return statistics.ToArray();
                }
            }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "UpdateWebService" };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/UpdateWebService.svc", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
                {
                    AnswerSoap(context);
                }
                else if (path.StartsWith("/files/", StringComparison.Ordinal))
                {
                    AnswerFile(context, Uri.UnescapeDataString(path.Substring("/files/".Length)));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("UpdateWebService: " + ex);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private void AnswerSoap(HttpListenerContext context)
        {
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                request = XDocument.Load(reader);
            }
            var action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            string body;
            if (action.EndsWith("/CheckForUpdate", StringComparison.Ordinal))
            {
                var manifest = File.Exists(manifestFile) ? File.ReadAllText(manifestFile) : string.Empty;
                Console.WriteLine("UpdateWebService: CheckForUpdate answered with " + (manifest.Length == 0 ? "no update" : manifestFile));
                body = "<CheckForUpdateResponse xmlns=\"" + ServiceNamespace + "\"><CheckForUpdateResult>"
                    + SecurityElement.Escape(manifest) + "</CheckForUpdateResult></CheckForUpdateResponse>";
            }
            else if (action.EndsWith("/InsertStatistics", StringComparison.Ordinal))
            {
                var data = request.Descendants(XName.Get("collectorDataXml", ServiceNamespace));
                lock (statistics)
                {
                    foreach (var element in data)
                    {
                        statistics.Add(element.Value);
                    }
                }
                Console.WriteLine("UpdateWebService: InsertStatistics received");
                body = "<InsertStatisticsResponse xmlns=\"" + ServiceNamespace + "\"/>";
            }
            else
            {
                // An action this stub does not know gets a bare HTTP 400 with no body, whereas a
                // WCF basicHttpBinding service answers an unmatched SOAPAction with a SOAP fault
                // and HTTP 500.
                context.Response.StatusCode = 400;
                return;
            }
            var bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + SoapNamespace + "\"><s:Body>" + body + "</s:Body></s:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private void AnswerFile(HttpListenerContext context, string relativeName)
        {
            var root = Path.GetFullPath(filesFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var file = Path.GetFullPath(Path.Combine(root, relativeName));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(file);
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            if (context.Request.HttpMethod != "HEAD")
            {
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    internal static class Program
    {
        /// <summary>UpdateWebService.exe &lt;prefix&gt; &lt;manifest file&gt; &lt;files folder&gt;; stops on Enter.</summary>
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: UpdateWebService.exe <prefix, e.g. http://127.0.0.1:8731/> <manifest file> <files folder>");
                return 1;
            }
            using (var host = new UpdateWebServiceHost(args[0], args[1], args[2]))
            {
                host.Start();
                Console.WriteLine("UpdateWebService listening on " + args[0] + " - press Enter to stop.");
                if (Console.IsInputRedirected)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
                Console.ReadLine();
            }
            return 0;
        }
    }
}
