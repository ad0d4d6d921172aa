/*
 * Finds servers on the network by pinging each IPv4 address in a range, or one address, each on
 * its own background thread. For every address that answers, an HTTP GET fetches an XML service
 * description. Its GallaviaServer attributes and Service entries become IEquipment records, one
 * for each available service that passes the optional symbol filter. Records are added to a shared
 * list under a lock and announced through onFoundServer, which fires on worker threads. onStart
 * blocks until every worker has been joined and then raises onDone, while onCancel signals the
 * token shared by the pings and HTTP requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Net;
using System.Xml;
using System.Net.Http;
using System.Net.Mime;
using System.IO;
using System.Threading;
using Gallavia.Exceptions;
using Gallavia.Common;

namespace Gallavia.NetworkScanner
{
    public class NetworkScanner : INetworkScanner
    {
        /// <summary>
        /// The "&lt;address&gt;" token is replaced in getServerDetails with the dotted address of
        /// each host that answered the ping.
        /// </summary>
        private string _modelServices = "http://<address>/services";
        /// <summary>
        /// Milliseconds, used as the HttpClient timeout for each XML request.
        /// </summary>
        private int _WEBTIMEOUT = 2500;
        /// <summary>
        /// Milliseconds each ping waits for a reply before it counts as not answered.
        /// </summary>
        private int _SCANNERPINGTIMEOUT = 1000;
        /// <summary>
        /// Recreated by every onStart overload. Its token goes to both the ping and the HTTP GET,
        /// so onCancel can abort requests in flight, and the range loop checks it before each
        /// address.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        /// <summary>
        /// Every thread started by a range scan, kept so onStart can join them all before raising
        /// onDone.
        /// </summary>
        private List<Thread> _myThreads = new List<Thread>();
        /// <summary>
        /// Shared by all worker threads; addFoundServer appends to it under a lock on this list.
        /// </summary>
        private List<IEquipment> _myGallaviaServers = new List<IEquipment>();

        /// <summary>
        /// Symbol of the only service to report, or null to report every available service; set by
        /// the range scan and read by getServerDetails.
        /// </summary>
        private string _Filter = null;

        /// <summary>
        /// Known services with symbol, display name and port, handed out by getFilters; passing one
        /// of these symbols as servicefilter limits results to that service.
        /// </summary>
        private List<IService> GALLAVIAFILTERS = new List<IService>()
        {
            new Common.Equipment.Service("noah", "Gallavia NOAH Module", 8080),
            new Common.Equipment.Service("remoteop", "Gallavia Remote App", 5900),
            new Common.Equipment.Service("teleaud", "Gallavia TeleAudiology App", 5950),
            new Common.Equipment.Service("clfs", "Gallavia Closed-Loop Fitting System", 8040)
        };

        /// <summary>
        /// Returns the list instance itself, so changes made by a caller affect it here too.
        /// </summary>
        public List<IService> getFilters()
        {
            return GALLAVIAFILTERS;
        }

        /// <summary>
        /// Scans every IPv4 address from ipFrom to ipTo inclusive, starting one thread per address.
        /// It then waits for all of them and raises onDone on the caller's thread. Both addresses
        /// must be IPv4, because each is split into four dotted octets.
        /// </summary>
        public void onStart(System.Net.IPAddress ipFrom, System.Net.IPAddress ipTo, string servicefilter)
        {
            //search by range of ip addresses
            _cancellationToken = new CancellationTokenSource();

            String[] fromAddressBytes = ipFrom.ToString().Split('.');
            String[] toAddressBytes = ipTo.ToString().Split('.');

            // A null filter turns off symbol filtering in getServerDetails.
            if (servicefilter != null)
                _Filter = servicefilter;
            else
                _Filter = null;

            for (int i = int.Parse(fromAddressBytes[0]); i <= int.Parse(toAddressBytes[0]); ++i)
            {
                for (int j = (i == int.Parse(fromAddressBytes[0])) ? int.Parse(fromAddressBytes[1]) : 0;
                     j <= ((i == int.Parse(toAddressBytes[0])) ? int.Parse(toAddressBytes[1]) : 255); ++j)
                {
                    for (int k = (i == int.Parse(fromAddressBytes[0]) && j == int.Parse(fromAddressBytes[1])) ? int.Parse(fromAddressBytes[2]) : 0;
                         k <= ((i == int.Parse(toAddressBytes[0]) && j == int.Parse(toAddressBytes[1])) ? int.Parse(toAddressBytes[2]) : 255); ++k)
                    {
                        for (int l = (i == int.Parse(fromAddressBytes[0]) && j == int.Parse(fromAddressBytes[1]) && k == int.Parse(fromAddressBytes[2])) ? int.Parse(fromAddressBytes[3]) : 0;
                             l <= ((i == int.Parse(toAddressBytes[0]) && j == int.Parse(toAddressBytes[1]) && k == int.Parse(toAddressBytes[2])) ? int.Parse(toAddressBytes[3]) : 255); ++l)
                        {
                            // Checked before each address, so once onCancel runs no further pings
                            // start; threads already started are still joined below.
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }
                            // Declared inside the loop body, so each thread's lambda captures its
                            // own address rather than the loop's later value.
                            string _address = i.ToString() + "." + j.ToString() + "." + k.ToString() + "." + l.ToString();

                            // Background threads do not keep the process alive if it exits during
                            // a scan.
                            Thread doWork = new Thread(new ThreadStart(() => scanAddress(IPAddress.Parse(_address))));
                            doWork.IsBackground = true;
                            doWork.Start();
                            _myThreads.Add(doWork);
                            // The 1 ms pause spaces out thread creation so a large range does not
                            // start all pings at the same instant.
                            Thread.Sleep(1);
                        }
                    }
                }
            }

            // scanAddress joins its own detail thread, so once these joins return every
            // onFoundServer event of this scan has been raised.
            foreach(Thread _t in _myThreads)
                _t.Join();
                        
            ScanCompleted();
        }

        /// <summary>
        /// Range scan with no service filter.
        /// </summary>
        public void onStart(System.Net.IPAddress ipFrom, System.Net.IPAddress ipTo)
        {
            onStart(ipFrom, ipTo, null);
        }

        /// <summary>
        /// Runs the scan on a background thread, but the Join makes this call block until the ping
        /// and any detail lookup finish, then raises onDone.
        /// </summary>
        public void onStart(System.Net.IPAddress ipAddress)
        {
            //search by a single IP address
            _cancellationToken = new CancellationTokenSource();

            Thread doWork = new Thread(new ThreadStart(() => scanAddress(ipAddress)));
            doWork.IsBackground = true;
            doWork.Start();
            doWork.Join();
            ScanCompleted();
        }

        /// <summary>
        /// Cancels the token of the most recent onStart; there must have been an onStart call
        /// first, since the token source is only created there.
        /// </summary>
        public void onCancel()
        {
            _cancellationToken.Cancel();
        }

        /// <summary>
        /// Returns the live shared list, which worker threads may still be adding to while a scan
        /// runs.
        /// </summary>
        public List<IEquipment> getServerList()
        {
            return _myGallaviaServers;
        }

        /// <summary>
        /// Sends one ping of 32 zero bytes and waits for it synchronously. Only a Success reply
        /// leads to the XML lookup, which runs on a nested background thread that this thread
        /// joins. Any exception, such as the one Wait raises when the ping is cancelled, is
        /// swallowed, so that address is skipped.
        /// </summary>
        private void scanAddress(IPAddress _myAddress)
        {
            try
            {
                Ping _myPing = new Ping();

                var getPingTask = _myPing.SendPingAsync(_myAddress, TimeSpan.FromMilliseconds(_SCANNERPINGTIMEOUT), new byte[32], new PingOptions(), _cancellationToken.Token);

                getPingTask.Wait();

                PingReply _myPingReply = getPingTask.Result;

                if (_myPingReply.Status == IPStatus.Success)
                {
                    Thread doWork = new Thread(new ThreadStart(() => getServerDetails(_myAddress)));
                    doWork.IsBackground = true;
                    doWork.Start();
                    doWork.Join();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void getServerDetails(IPAddress _address)
        {
            try
            {
                // On a failed download DownloadXML returns an empty document, so both node lists
                // below come back empty and nothing is reported.
                XmlDocument doc = DownloadXML(_modelServices.Replace("<address>", _address.ToString()), _WEBTIMEOUT, _cancellationToken);

                if (doc != null)
                {
                    XmlNodeList modelSectionNodes = doc.GetElementsByTagName("GallaviaServer");
                    IModel myModel = null;
                    string mySerial = null;
                    string myWebVersion = null;

                    // When several GallaviaServer nodes appear, the last one's model, serial and
                    // version apply to all services.
                    foreach (XmlNode modelSectionNode in modelSectionNodes)
                    {
                        // "vf1", "vf2" and "axiom" map to their Equipment constants, and any other
                        // value becomes RM500SL. A missing model, serial or version attribute
                        // throws, and the catch below then drops the whole host.
                        myModel = modelSectionNode.Attributes["model"].InnerText.ToString().Equals("vf1") ? Common.Equipment.VF1 :
                            modelSectionNode.Attributes["model"].InnerText.ToString().Equals("vf2") ? Common.Equipment.VF2 :
                                modelSectionNode.Attributes["model"].InnerText.ToString().Equals("axiom") ? Common.Equipment.AXIOM :
                                    Common.Equipment.RM500SL;
                        mySerial = modelSectionNode.Attributes["serial"].InnerText.ToString();
                        myWebVersion = modelSectionNode.Attributes["version"].InnerText.ToString();
                    }

                    XmlNodeList serviceNodes = doc.GetElementsByTagName("Service");

                    foreach (XmlNode serviceNode in serviceNodes)
                    {
                        String _symbol = null;
                        String _name = null;
                        String _port = null;
                        bool _avail = false;
                        bool _enable = false;

                        // Symbol, name and port are read only if present; a service missing any of
                        // them is skipped at the check below.
                        if (serviceNode.Attributes["symbol"] != null)
                            _symbol = serviceNode.Attributes["symbol"].InnerText.ToString();
                        if (serviceNode.Attributes["name"] != null)
                            _name = serviceNode.Attributes["name"].InnerText.ToString();
                        if (serviceNode.Attributes["port"] != null)
                            _port = serviceNode.Attributes["port"].InnerText.ToString();
                        if (serviceNode.Attributes["avail"] != null)
                        {
                            // Only "1" or a case-insensitive "true" counts as true; any other
                            // value, or no attribute, leaves it false. The enabled flag below
                            // follows the same rule.
                            if (serviceNode.Attributes["avail"].InnerText.ToString() == "1" ||
                                serviceNode.Attributes["avail"].InnerText.ToString().ToLower() == "true")
                                _avail = true;
                        }

                        if (serviceNode.Attributes["enabled"] != null)
                        {
                            if (serviceNode.Attributes["enabled"].InnerText.ToString() == "1" ||
                                serviceNode.Attributes["enabled"].InnerText.ToString().ToLower() == "true")
                                _enable = true;
                        }

                        if (_symbol != null && _name != null && _port != null)
                        {
                            // A non-numeric port makes int.Parse throw, which ends processing of
                            // this host's remaining services as well.
                            IService mySrvice = new Common.Equipment.Service(_symbol, _name, int.Parse(_port), _avail, _enable);
                            bool sendFound = false;

                            // A service is reported only if it is available and the filter is null
                            // or equals its symbol. With filter "noah", an available "noah"
                            // service is reported, while "remoteop" and any unavailable service
                            // are not. The enabled flag plays no part in this.
                            if (!_avail || (_Filter != _symbol && _Filter != null))
                                sendFound = true;

                            if (!sendFound)
                                addFoundServer(new Common.Equipment(myModel, myWebVersion, mySerial, _address, mySrvice));
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Creates and disposes its own HttpClient for each call, with the given timeout and
        /// cancellation token. Any failure, such as a timeout, cancellation, non-success status or
        /// malformed XML, is swallowed, and the document is returned as it stands, which is empty
        /// if nothing loaded. Setting XmlResolver to null stops the parser from resolving external
        /// resources.
        /// </summary>
        static XmlDocument DownloadXML(string textUri, int timeOutMilliseconds, CancellationTokenSource cancellationToken)
        {
            HttpClient _httpClient = new HttpClient();
            _httpClient.Timeout = TimeSpan.FromMilliseconds(timeOutMilliseconds);

            HttpResponseMessage _httpResponseMessage = null;
            string _xmlData = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                _httpResponseMessage = _httpClient.GetAsync(textUri, cancellationToken.Token).Result;
                _httpResponseMessage.EnsureSuccessStatusCode();

                using (Stream stream = _httpResponseMessage.Content.ReadAsStream())
                {
                    using (StreamReader _streamReader = new StreamReader(stream))
                    {
                        _xmlData = _streamReader.ReadToEnd();
                    }
                }

                // The text read above is re-encoded with Encoding.Default and parsed from that
                // byte stream.
                using (Stream stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(_xmlData)))
                {
                    doc.Load(stream);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (_httpResponseMessage != null)
                {
                    _httpResponseMessage.Dispose();
                }
                _httpClient.Dispose();
            }

            return doc;
        }

        /// <summary>
        /// The lock guards the list against concurrent workers; the event is raised after the lock
        /// is released, on the worker's thread.
        /// </summary>
        private void addFoundServer(Common.Equipment _myGallaviaServer)
        {
            lock (_myGallaviaServers)
            {
                _myGallaviaServers.Add(_myGallaviaServer);
            }
            FoundServer(_myGallaviaServer);
        }

        public event EventHandler<IEquipment> onFoundServer;

        /// <summary>
        /// Raises onFoundServer synchronously on the calling thread and does nothing when there are
        /// no subscribers.
        /// </summary>
        public void FoundServer(IEquipment _myGallaviaServer)
        {
            if (onFoundServer != null)
            {
                onFoundServer(this, _myGallaviaServer);
            }
        }

        public event EventHandler onDone;

        /// <summary>
        /// Raised by onStart on the caller's thread only after all scan threads have been joined.
        /// </summary>
        public void ScanCompleted()
        {
            if (onDone != null)
            {
                onDone(this, EventArgs.Empty);
            }
        }
    }
}
