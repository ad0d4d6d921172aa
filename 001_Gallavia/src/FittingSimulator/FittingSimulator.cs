using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;

using Gallavia.Audiometry;
using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.FittingSystem;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;

using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Gallavia.FittingSimulator
{
    /// <summary>
    /// Fitting Simulator
    /// </summary>
    public class FittingSimulator : IFittingSimulator, IFittingSystem
    {

        /// <summary>
        /// The model string given by the caller. It is only examined when getServerInfo runs, not
        /// in the constructor.
        /// </summary>
        string _model;

        IEquipment _networkServer;
        public IEquipment networkServer { get { return _networkServer; } }
        Equipment.Model myModel;

        /// <summary>
        /// Never changed, so simulated Speechmap instances always get binaural assist off.
        /// </summary>
        private Boolean BinauralSoundFieldAssist = false;
        
        /// <summary>
        /// Create a simulator for the given equipment model
        /// </summary>
        public FittingSimulator(String model)
        {
            _model = model;
        }
        #region [ Event handlers ]
        /// <summary>
        /// Event handler for all exceptions thrown indirectly by the server these are
        /// generally application related like timeouts and disturbed connections
        /// </summary>
        public event EventHandler<ServerException> onServerException;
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
        /// <summary>
        /// For connecting to the server and retrieving information about its type and version number.
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>True/false</returns>
        public Boolean getServerInfo()
        {
            // Same contract as the real service. It returns true at once and delivers the result
            // by event.
            Thread thread = new Thread(() => serverInfo( _model ));
            thread.Start();
            return true;
        }
        private void serverInfo(String model)
        {
            Version SelmeMexversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // This is reset on every call so that a previous model does not carry over to an
            // unknown string.
            myModel = null;

            // The match ignores case. "vf1"/"verifit" and "vf2"/"verifit2" are the only accepted
            // names.
            if (model.ToLower().Equals("vf1") || model.ToLower().Equals("verifit")) 
                myModel = Equipment.VF1;
            else if (model.ToLower().Equals("vf2") || model.ToLower().Equals("verifit2"))
                myModel = Equipment.VF2;
            else
            {
                ServerException( new ServerException(ErrorEnum.ConnectionUnavailable, "FittingSimulator", "setModel", "Connection is unavilable") );
                return;
            }

            // The serial, version and loopback address are fixed. The simulated server reports
            // this library's own version, so no version check is needed.
            String name = "0000";
            String version = SelmeMexversion.ToString();
            IPAddress ipAddress = IPAddress.Parse("127.0.0.1");

            _networkServer = new Equipment(myModel, version, name, ipAddress);
            ServerInfo(_networkServer);
        }

        /// <summary>
        /// Used by the client application to determine whether the speechmap application instances can be allocated.
        /// </summary>
        /// <returns>True/False</returns>
        public Boolean IsApplicationAvailable_Speechmap()
        {
            return true;
        }
        /// <summary>
        /// Used by the client application to determine whether the probeGUIDE application instances can be allocated.
        /// </summary>
        /// <returns>True/False</returns>
        public Boolean IsApplicationAvailable_ProbeGUIDE()
        {
            // Requires getServerInfo to have run first. Before that, networkServer is null.
            return networkServer.model.isEqual(Equipment.VF2);
        }

        /// <summary>
        /// central hub for all speechmap commands provided by the fitting service
        /// </summary>
        /// <returns>
        /// returns an interface to Gallavia's speechmap application( E.G. Speech mapping, Auditory training )
        /// </returns>
        public ISpeechmap getSpeechmap()
        {
            // Model-based adapter choice, as in the real service. There is no availability check,
            // so ProbeGUIDE can be obtained on a VF1 here.
            IAudiogramAdapter adapter = _networkServer.model.isEqual(Equipment.VF2) ? new AudiogramWide.Adapter() : new Audiogram.Adapter();
            return new Speechmap(_networkServer.model, _networkServer.serverversion, adapter, BinauralSoundFieldAssist);
        }

        /// <summary>
        /// central hub for all probeGUIDE commands provided by the fitting service
        /// </summary>
        /// <returns>
        /// returns an interface to Gallavia's probeGUIDE application( E.G. Real Ear measures )
        /// </returns>
        public IProbeGUIDE getProbeGUIDE()
        {
            return new ProbeGUIDE(_networkServer.model, _networkServer.serverversion);
        }

        /// <summary>
        /// For retrieving the current configuration settings.
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>True/false</returns>
        public Boolean GetConfiguration()
        {
            Thread thread = new Thread(() => getConfiguration());
            thread.Start();
            return true;
        }
        private void getConfiguration()
        {
            List<IMaxTMSPL> maxtmspllist = new List<IMaxTMSPL>();
            // This gives 90 to 135 in steps of 5, which is ten options, followed by 150 as an
            // eleventh. Key and title are the same text.
            for (int i = 90; i <= 135; i += 5) maxtmspllist.Add(new MaxTMSPL( i.ToString(), i.ToString()));
            maxtmspllist.Add(new MaxTMSPL("150", "150"));
            GetConfiguration(new Configurations(maxtmspllist));
        }

        /// <summary>
        /// For setting equipment option
        /// Execution is handled on a new thread.
        /// </summary>
        /// <returns>true/false</returns>
        public Boolean SetConfiguration(IMaxTMSPL maxtmspl)
        {
            Thread thread = new Thread(() => setConfiguration(maxtmspl));
            thread.Start();
            return true;
        }
        private void setConfiguration(IMaxTMSPL maxtmspl)
        {
            // Every request succeeds, whatever the option, including null.
            Boolean result = true;
            SetConfiguration(result);
        }
    }
}
