/*
 * Speaks to a networked fitting server through one Transceiver and turns its JSON replies into
 * equipment, configuration and availability data. Each public request starts a worker thread,
 * returns true at once, and reports back only through the on* events, which fire on that worker
 * thread. serverInfo has to run first: it fills _networkServer, picks the command prefix and sets
 * the availability flags that every later call relies on. getConfiguration may also set the
 * binaural flag that getSpeechmap passes on. Failures are caught on the worker thread and raised
 * as events; the getSpeechmap and getProbeGUIDE factories are the exceptions, throwing on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;

using Newtonsoft.Json.Linq;

using Gallavia.Audiometry;
using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.FittingSystem;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;

using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Gallavia.FittingSystem
{
    class FittingService : IFittingSystem
    {
        /// <summary>
        /// Stays null until a serverInfo reply with a "result" object is parsed; getSpeechmap and
        /// getProbeGUIDE read its model and version.
        /// </summary>
        IEquipment _networkServer;
        public IEquipment networkServer { get { return _networkServer; } }

        Transceiver _transceiver;

        /// <summary>
        /// Null before serverInfo has run, String.Empty for servers up to 3.1, and "VerifitLink3"
        /// for newer ones. getConfiguration uses it to decide whether to query the server at all.
        /// </summary>
        System.String _VerifitLink_VersionPrepend = null;

        /// <summary>
        /// Only ever set to true, by getConfiguration; nothing here clears it, so an earlier "on"
        /// survives later reads.
        /// </summary>
        Boolean _binauralAssistedEQ = false;

        /// <summary>
        /// Both flags stay false until serverInfo has passed the version check and called
        /// setAppAvailability.
        /// </summary>
        Boolean _applicationAvailable_Speechmap = false;
        Boolean _applicationAvailable_ProbeGUIDE = false;

        /// <summary>
        /// A new FittingService must create an IPEndPoint using the supplied IP Address and Port
        /// and connect it to its own Transceiver object.
        /// </summary>
        public FittingService(IPAddress ipAddress, int port, String apiKey)
        {
            // The Transceiver owns this endpoint and the API key, and every command in this class
            // goes through it.
            IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
            _transceiver = new Transceiver(endPoint, apiKey);
        }

        /// <summary>
        /// For connecting to the server and retrieving information about its type and version number.
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>true/false</returns>
        public Boolean getServerInfo()
        {
            // The returned true only means the thread started. The outcome arrives through
            // onServerInfo, onServerException or onApplicationException.
            Thread thread = new Thread(() => serverInfo());
            thread.Start();
            return true;
        }
        private void serverInfo()
        {
            // The version of this library's assembly, sent to the server in the checkVersion
            // command below.
            Version SelmeMexversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            String callLocation = "FittingService.completeConnection";
            try
            {
                // Sent with a null prefix, because the prefix depends on the server version that
                // this reply supplies.
                String settingsCommand = _transceiver.generateCommand(null, "serverInfo", null);
                String result = _transceiver.command(settingsCommand, false);
                JObject json = JObject.Parse(result);
                // "error" is checked before "result". A reply with neither leaves _networkServer
                // unchanged, and the version parse below then fails into the general catch.
                if (json["error"] != null)
                {
                    throw new ApplicationException(callLocation, new GallaviaException(result));
                }
                else if (json["result"] != null)
                {
                    // The match is exact and case-sensitive, and any other string falls through to
                    // RM500SL. For example, "vf2" gives VF2, while "VF2" or "xyz" gives RM500SL.
                    Equipment.Model equipmentDesc =  json["result"]["model"].ToString().Equals("vf1") ? Equipment.VF1
                                                   : json["result"]["model"].ToString().Equals("vf2") ? Equipment.VF2
                                                   : json["result"]["model"].ToString().Equals("axiom") ? Equipment.AXIOM
                                                                                                           : Equipment.RM500SL;

                    String serialNumber = json["result"]["serial"].ToString();
                    String version = json["result"]["version"].ToString();
                    _networkServer = new Equipment(equipmentDesc, version, serialNumber, _transceiver.getIPEndPoint().Address);
                }

                // Versions up to and including 3.1, such as 2.5, get no prefix.
                if (new Version(_networkServer.serverversion).Major < 3 || (new Version(_networkServer.serverversion).Major == 3 && new Version(_networkServer.serverversion).Minor <= 1))
                    _VerifitLink_VersionPrepend = String.Empty;
                else
                {
                    Version serverVersion = new Version(_networkServer.serverversion);
                    if (serverVersion.Major == 3 && serverVersion.Minor == 2 && SelmeMexversion >= new Version("3.3"))
                        SelmeMexversion = new Version("3.2.11");
                    // Every server above 3.1 gets the same prefix, whatever its exact version.
                    _VerifitLink_VersionPrepend = String.Format("{0}",
                        "VerifitLink3");
                }

                // The server must answer exactly "1" to accept this client version.
                String serverCommand = _transceiver.generateCommand(_VerifitLink_VersionPrepend,
                    "checkVersion", new String[] { SelmeMexversion.ToString() });
                String serverResult = _transceiver.command(serverCommand, false);
                JObject serverJSON = JObject.Parse(serverResult);
                if (serverJSON["error"] != null)
                {
                    throw new ApplicationException(callLocation, new GallaviaException(serverResult));
                }
                else if (serverJSON["result"] != null)
                {
                    // Any other answer raises an IncompatibleVersion ServerException, which the
                    // catch below turns into an onServerException event.
                    if (serverJSON["result"].ToString() != "1")
                        throw new ServerException(callLocation, new GallaviaException(
                            ErrorEnum.IncompatibleVersion,
                            "incompatibleversion",
                            serverCommand));
                }

                // Runs only after the version check passes, so a rejected server leaves both
                // availability flags at their previous values.
                setAppAvailability();

                // onServerInfo is raised only on this fully successful path.
                ServerInfo(_networkServer);
            }
            catch (Newtonsoft.Json.JsonReaderException) { ServerException(new ServerException(callLocation, new GallaviaException(ErrorEnum.IncompatibleVersion, "incompatibleversion", "json parser"))); }
            catch (ApplicationException e) { ApplicationException(e); }
            catch (ServerException e) { ServerException(e); }
            catch (Exception e) { ApplicationException(new ApplicationException(ErrorEnum.UnknownException, callLocation, "serverInfo", e.Message, e)); }
        }
        private void setAppAvailability()
        {
            // Parsing needs at least "major.minor". A malformed string throws here and ends up in
            // serverInfo's general catch.
            Version serverVersion = new Version(_networkServer.serverversion);

            // Speechmap is offered for any server that passed the version check.
            _applicationAvailable_Speechmap = true;

            // Version compares component by component. "3.3.21962" and "3.4" qualify, while
            // "3.3.20000" does not. Plain "3.3" does not either, because its missing build counts
            // as -1.
            if (serverVersion >= new Version("3.3.21962")) _applicationAvailable_ProbeGUIDE = true;
        }

        /// <summary>
        /// For retrieving the current configuration settings.
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>True/false</returns>
        public Boolean GetConfiguration()
        {
            // Same fire-and-forget pattern as getServerInfo; the list arrives through
            // onGetConfiguration.
            Thread thread = new Thread(() => getConfiguration());
            thread.Start();
            return true;
        }
        private void getConfiguration()
        {
            String callLocation = "FittingSystem.getConfiguration";

            // Built before the branch but sent only in the else branch.
            String command = 
                _transceiver.generateCommand(_VerifitLink_VersionPrepend, "configure", null);
            List<IMaxTMSPL> maxTMSPLlist = new List<IMaxTMSPL>();
            
            // With no prefix (server up to 3.1, or serverInfo not yet run), onGetConfiguration
            // fires with an empty list and no request is sent.
            if (String.IsNullOrEmpty(_VerifitLink_VersionPrepend) || !(_VerifitLink_VersionPrepend.Length > 0)) 
            {
                this.GetConfiguration(new Configurations(maxTMSPLlist));
            }
            else
            {
                try
                {
                    String result = _transceiver.command(command, false);
                    JObject json = JObject.Parse(result);
                    if (json["error"] != null)
                    {
                        throw new ApplicationException(callLocation, new GallaviaException(result));
                    }
                    else if (json["result"] != null)
                    {
                        if (json["result"]["maxtmspl"] != null)
                        {
                            // Each property under "data" becomes one option: its name is the key
                            // and its "title" is the display text. For example, "110": {"title":
                            // "110"} gives MaxTMSPL("110", "110").
                            foreach (JProperty p in json["result"]["maxtmspl"]["data"])
                            {
                                IMaxTMSPL mstmspl = new MaxTMSPL(p.Name, p.Value["title"].ToString());
                                maxTMSPLlist.Add(mstmspl);
                            }
                        }

                        if (json["result"]["binauralsoundfieldassist"] != null)
                        {
                            // Any value whose title reads "on" in any letter case sets the flag. A
                            // later "off" does not clear it.
                            foreach (JProperty p in json["result"]["binauralsoundfieldassist"]["value"])
                            {
                                if (p.Value["title"].ToString().ToLower() == "on")
                                    _binauralAssistedEQ = true;
                            }
                        }

                        // Raised only when the reply has a "result". A reply with neither "error"
                        // nor "result" produces no event at all.
                        this.GetConfiguration(new Configurations(maxTMSPLlist));
                    }
                }
                catch (ApplicationException e) { ApplicationException(e); }
                catch (ServerException e) { ServerException(e); }
                catch (Exception e) { ApplicationException(new ApplicationException(ErrorEnum.UnknownException, callLocation, command, e.Message, e)); }
            }
        }

        /// <summary>
        /// For setting equipment option
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>true/false</returns>
        public Boolean SetConfiguration(IMaxTMSPL maxtmspl)
        {
            // The returned true only means the thread started; onSetConfiguration carries the
            // server's answer.
            Thread thread = new Thread(() => setConfiguration(maxtmspl));
            thread.Start();
            return true;
        }
        private void setConfiguration(IMaxTMSPL maxtmspl)
        {
            String callLocation = "FittingSystem.setConfiguration";
            bool result = false;
            
            // A null option is reported through onApplicationException; no command is sent and
            // onSetConfiguration is not raised.
            if (maxtmspl == null)
            {
                ApplicationException(new ApplicationException(ErrorEnum.InvalidParamters, callLocation, "configure", "parameters cannot be null"));
            }
            else
            {
                // The option's key, not its title, is sent as the value of the -maxtmspl flag.
                String command =
                    _transceiver.generateCommand(_VerifitLink_VersionPrepend, "configure", 
                    new String[] { "-maxtmspl", maxtmspl.key });
                try
                {
                    String results = _transceiver.command(command, false);
                    JObject json = JObject.Parse(results);
                    if (json["error"] != null)
                    {
                        throw new ApplicationException(callLocation, new GallaviaException(results));
                    }
                    else if (json["result"] != null)
                    {
                        // Only the exact answer "1" counts as success. Any other result leaves
                        // false, and false is still reported.
                        if (json["result"].ToString() == "1")
                            result = true;
                    }
                    // Fires with true or false whenever the reply held no "error", including
                    // replies that lack "result".
                    SetConfiguration(result);
                }
                catch (ApplicationException e) { ApplicationException(e); }
                catch (ServerException e) { ServerException(e); }
                catch (Exception e) { ApplicationException(new ApplicationException(ErrorEnum.UnknownException, callLocation, command, e.Message, e)); }
            }
        }

        /// <summary>
        /// Used by the client application to determine whether the speechmap application instances can be allocated.
        /// </summary>
        /// <returns>True/False</returns>
        public Boolean IsApplicationAvailable_Speechmap()
        {
            // Read without locking, so it reflects whatever the last serverInfo thread had set
            // when this runs.
            return _applicationAvailable_Speechmap;
        }
        /// <summary>
        /// Used by the client application to determine whether the probeGUIDE application instances can be allocated.
        /// </summary>
        /// <returns>True/False</returns>
        public Boolean IsApplicationAvailable_ProbeGUIDE()
        {
            return _applicationAvailable_ProbeGUIDE;
        }


        /// <summary>
        /// central hub for all speechmap commands provided by the fitting service
        /// </summary>
        /// <returns>
        /// returns an interface to Gallavia's speechmap application( E.G. Speech mapping, Auditory training )
        /// </returns>
        public ISpeechmap getSpeechmap()
        {
            // Unlike the threaded requests, this throws on the calling thread, so callers should
            // check IsApplicationAvailable_Speechmap first.
            if (!_applicationAvailable_Speechmap) throw new ApplicationException(ErrorEnum.ApplicationUnavailable, "FittingSystem.getSpeechmap", "getSpeechmap", "Application Unavailable");
            // VF2 gets the wide audiogram adapter; every other model gets the standard one.
            IAudiogramAdapter adapter = _networkServer.model.isEqual(Equipment.VF2) ? new AudiogramWide.Adapter() : new Audiogram.Adapter();
            // The Speechmap shares this service's Transceiver. The binaural flag is read now, so
            // getConfiguration must already have finished for an "on" setting to take effect.
            return new Speechmap.Speechmap(_transceiver, _networkServer.serverversion, adapter, _binauralAssistedEQ);
        }

        /// <summary>
        /// central hub for all probeGUIDE commands provided by the fitting service
        /// </summary>
        /// <returns>
        /// returns an interface to Gallavia's probeGUIDE application( E.G. Real Ear measures )
        /// </returns>
        public IProbeGUIDE getProbeGUIDE()
        {
            // Throws for any server below 3.3.21962 and before serverInfo has succeeded.
            if (!_applicationAvailable_ProbeGUIDE) throw new ApplicationException(ErrorEnum.ApplicationUnavailable, "FittingSystem.getProbeGUIDE", "getProbeGUIDE", "Application Unavailable");
            // Shares the same Transceiver and server version as the Speechmap instance.
            return new ProbeGUIDE.ProbeGUIDE(_transceiver, _networkServer.serverversion);
        }

        #region [ Event handlers ]
        /// <summary>
        /// Event handler for all exceptions thrown indirectly by the server these are
        /// generally application related like timeouts and disturbed connections
        /// </summary>
        public event EventHandler<ServerException> onServerException;
        /// <summary>
        /// The delegate is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation. The other raisers below follow the same
        /// pattern.
        /// </summary>
        void ServerException(ServerException _exception)
        {
            EventHandler<ServerException> handler = onServerException;
            if (null != handler)
            {
                handler(this, _exception);
            }
        }

        /// <summary>
        /// Event handler for all application exceptions thrown directly by the equipment these are
        /// generally hardware realted like probe is not plugged in.
        /// </summary>
        public event EventHandler<ApplicationException> onApplicationException;
        void ApplicationException(ApplicationException _exception)
        {
            EventHandler<ApplicationException> handler = onApplicationException;
            if (null != handler)
            {
                handler(this, _exception);
            }
        }

        /// <summary>
        /// Event handler for all exceptions thrown indirectly by the code which are
        /// unhandeled likely due to miscoding. These need to be fixed.
        /// </summary>
        public event EventHandler<UnknownException> onUnknownException;
        void UnknownException(UnknownException _exception)
        {
            EventHandler<UnknownException> handler = onUnknownException;
            if (null != handler)
            {
                handler(this, _exception);
            }
        }

        /// <summary>
        /// Event handler for Server information requests
        /// </summary>
        public event EventHandler<IEquipment> onServerInfo;
        /// <summary>
        /// Runs on the serverInfo worker thread, so UI subscribers must marshal back to their own
        /// thread.
        /// </summary>
        void ServerInfo(IEquipment _equipment)
        {
            EventHandler<IEquipment> handler = onServerInfo;
            if (null != handler)
            {
                handler(this, _equipment);
            }
        }

        /// <summary>
        /// Event handler for Configuration information requests
        /// </summary>
        public event EventHandler<IConfigurations> onGetConfiguration;
        /// <summary>
        /// Used both for the empty list on older servers and for the parsed list on newer ones.
        /// </summary>
        void GetConfiguration(IConfigurations _config)
        {
            EventHandler<IConfigurations> handler = onGetConfiguration;
            if (null != handler)
            {
                handler(this, _config);
            }
        }

        /// <summary>
        /// Event handler for Configuration setting requests
        /// </summary>
        public event EventHandler<bool> onSetConfiguration;
        void SetConfiguration(bool _onSetConfiguration)
        {
            EventHandler<bool> handler = onSetConfiguration;
            if (null != handler)
            {
                handler(this, _onSetConfiguration);
            }
        }
        #endregion
    }
}
