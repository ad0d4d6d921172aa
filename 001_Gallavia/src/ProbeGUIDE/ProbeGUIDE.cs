/*
 * Drives a probe-guide test on a remote server by sending text commands through a Transceiver and
 * parsing JSON replies. Each public call starts a new foreground thread and returns true at once.
 * Outcomes arrive only through the onConfigs, onAppOpen, onAppClose and onMeasuring events, and
 * failures through onApplicationException or onServerException. The server version given to the
 * constructor chooses a prefix sent with every command. startMeasurement polls status until the
 * server stops reporting the probe guide as busy or cancelMeasurement sets the shared cancel flag.
 */
using System;
using System.Collections.Generic;
using Gallavia.Speechmap;
using Gallavia.FittingSystem;
using System.Threading;
using Gallavia.Exceptions;
using Newtonsoft.Json.Linq;

namespace Gallavia.ProbeGUIDE
{
    internal class ProbeGUIDE : IProbeGUIDE
    {
        /// <summary>
        /// Sends every command and returns the raw reply text that is parsed as JSON.
        /// </summary>
        private Transceiver _transceiver = null;
        private System.Version _ServerVersion = null;
        /// <summary>
        /// Passed as the first argument to every generateCommand call.
        /// </summary>
        private String _VerifitLink_VersionPrepend = null;

        /// <summary>
        /// Cleared by start and set by cancel, which run on different threads; the polling loop in
        /// start reads it to stop early.
        /// </summary>
        private bool _Cancel_ProbeGUIDE = false;

        /// <summary>
        /// System.Version throws on a string it cannot parse, so construction fails unless
        /// serverVersion gives at least a major and minor number.
        /// </summary>
        internal ProbeGUIDE(Transceiver transceiver, string serverVersion)
        {
            _transceiver = transceiver;
            _ServerVersion = new System.Version(serverVersion);

            // Versions up to and including 3.1 get no prefix, so 3.1, 2.5 and 2.0 get none, but
            // 3.2 gets "VerifitLink3 ".
            if (_ServerVersion.Major < 3 || (_ServerVersion.Major == 3 && _ServerVersion.Minor <= 1))
                _VerifitLink_VersionPrepend = String.Empty;
            else
                _VerifitLink_VersionPrepend = String.Format("{0} ", "VerifitLink3");
        }

        /// <summary>
        /// The true return only means a thread was started; the configuration arrives later through
        /// onConfigs on that thread.
        /// </summary>
        public bool getAppConfigurations()
        {
            Thread doWork = new Thread(new ThreadStart(() => getAppConfigs()));
            doWork.Start();
            return true;
        }

        /// <summary>
        /// The configuration is built locally with the sides "left" and "right", and no server
        /// command is sent.
        /// </summary>
        private void getAppConfigs()
        {
            List<ISide> _sides = new List<ISide>();
            _sides.Add(new Side("left", "Left"));
            _sides.Add(new Side("right", "Right"));

            Configs __configurations = new Configs(_sides);

            onConfiguration(__configurations);
        }

        public bool setAppOpen(ISide side)
        {
            Thread doWork = new Thread(new ThreadStart(() => open(side)));
            doWork.Start();
            return true;
        }

        /// <summary>
        /// Sends setApp with "probeguide" and the side's key. A reply with an "error" member
        /// becomes an ApplicationException that wraps the raw reply. Otherwise onAppOpen gets true
        /// only when "result" reads exactly "1" as text, and false for any other or missing result.
        /// </summary>
        private void open(ISide side)
        {
            string _command = "ProbeGUIDE.openProbeGUIDE";
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, "setApp", new string[] { "probeguide", side.key });
            bool retVal = false;

            try
            {
                string ret = _transceiver.command(cmd, false);
                JObject res = JObject.Parse(ret);

                if (res["error"] != null)
                    throw new Gallavia.Exceptions.ApplicationException(_command, new Gallavia.Exceptions.GallaviaException(ret));

                if (res["result"] != null)
                {
                    if (res["result"].ToString() == "1")
                        retVal = true;
                }

                onOpen(retVal);
            }
            catch (Gallavia.Exceptions.ApplicationException _e)
            {
                this.ApplicationException(_e);
            }
            catch (Gallavia.Exceptions.ServerException _e)
            {
                this.ServerException(_e);
            }
            catch (System.Exception _e)
            {
                // Any other failure, such as a reply that is not a JSON object, is wrapped with
                // ErrorEnum.UnknownException and reported through onApplicationException.
                this.ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, _command, cmd, _e.Message, _e));
            }
        }

        public bool setAppClose()
        {
            Thread doWork = new Thread(new ThreadStart(() => close()));
            doWork.Start();
            return true;
        }

        /// <summary>
        /// Sends cancel with no arguments and handles the reply the same way open does, reporting
        /// the outcome through onAppClose.
        /// </summary>
        private void close()
        {
            string _command = "ProbeGUIDE.closeProbeguide";
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, "cancel", new string[0]);
            bool retVal = false;

            try
            {
                string ret = _transceiver.command(cmd, false);
                JObject res = JObject.Parse(ret);

                if (res["error"] != null)
                    throw new Gallavia.Exceptions.ApplicationException(_command, new Gallavia.Exceptions.GallaviaException(ret));

                if (res["result"] != null)
                {
                    if (res["result"].ToString() == "1")
                        retVal = true;
                }

                onClose(retVal);
            }
            catch (Gallavia.Exceptions.ApplicationException _e)
            {
                this.ApplicationException(_e);
            }
            catch (Gallavia.Exceptions.ServerException _e)
            {
                this.ServerException(_e);
            }
            catch (System.Exception _e)
            {
                this.ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, _command, cmd, _e.Message, _e));
            }
        }

        public bool startMeasurement(ISide side)
        {
            Thread doWork = new Thread(new ThreadStart(() => start(side)));
            doWork.Start();
            return true;
        }

        /// <summary>
        /// Sends setTest for the side. Only when the result is "1" does it raise onMeasuring(true),
        /// poll getStatus back to back with no pause, and then raise onMeasuring(false).
        /// </summary>
        private void start(ISide side)
        {
            string _command = "Speechmap.start";
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, "setTest", new string[] { "probeguide", side.key });

            // Clearing the flag at the start means a cancel issued before this point does not stop
            // the new run.
            _Cancel_ProbeGUIDE = false;

            if (_Cancel_ProbeGUIDE)
                return;
            try
            {
                string ret = _transceiver.command(cmd, false);
                JObject res = JObject.Parse(ret);

                if (res["error"] != null)
                    throw new Gallavia.Exceptions.ApplicationException(_command, new Gallavia.Exceptions.GallaviaException(ret));

                if (res["result"] != null)
                {
                    if (res["result"].ToString() == "1")
                    {
                        // A cancel that arrives while setTest is in flight stops here before
                        // onMeasuring(true), so neither measuring event is raised.
                        if (_Cancel_ProbeGUIDE)
                            return;

                        onMeasuringState(true);

                        // Ends when the cancel flag is set or getStatus returns false. If
                        // getStatus throws, control jumps to the catches and onMeasuring(false) is
                        // not raised.
                        while (!_Cancel_ProbeGUIDE && getStatus(side))
                        {
                        }

                        onMeasuringState(false);
                    }
                }
            }
            catch (Gallavia.Exceptions.ApplicationException _e)
            {
                this.ApplicationException(_e);
            }
            catch (Gallavia.Exceptions.ServerException _e)
            {
                this.ServerException(_e);
            }
            catch (System.Exception _e)
            {
                this.ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, _command, cmd, _e.Message, _e));
            }
        }

        public bool cancelMeasurement()
        {
            Thread doWork = new Thread(new ThreadStart(() => cancel()));
            doWork.Start();
            return true;
        }

        /// <summary>
        /// Sets the cancel flag before sending cancelTest, so the polling loop in start stops even
        /// if the command fails or returns an error.
        /// </summary>
        private void cancel()
        {
            string _command = "ProbeGUIDE.cancel";
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, "cancelTest", null);

            _Cancel_ProbeGUIDE = true;

            try
            {
                string ret = _transceiver.command(cmd, false);
                JObject res = JObject.Parse(ret);

                if (res["error"] != null)
                    throw new Gallavia.Exceptions.ApplicationException(_command, new Gallavia.Exceptions.GallaviaException(ret));

                if (res["result"] != null)
                {
                    if (res["result"].ToString() == "1")
                    {
                        _Cancel_ProbeGUIDE = true;
                    }
                }
            }
            catch (Gallavia.Exceptions.ApplicationException _e)
            {
                this.ApplicationException(_e);
            }
            catch (Gallavia.Exceptions.ServerException _e)
            {
                this.ServerException(_e);
            }
            catch (System.Exception _e)
            {
                this.ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, _command, cmd, _e.Message, _e));
            }
        }

        /// <summary>
        /// Returns true only while result.status is "busy" and result.id is "probeguide"; any other
        /// pair ends the polling loop in start. A missing status or id throws and is rethrown as an
        /// ApplicationException. Errors are rethrown instead of raised as events, so start's
        /// handlers report each one once.
        /// </summary>
        private bool getStatus(ISide side)
        {
            string _command = "Speechmap.status";
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, "status", null);
            bool retVal = false;

            try
            {
                string ret = _transceiver.command(cmd, false);
                JObject res = JObject.Parse(ret);

                if (res["error"] != null)
                    throw new Gallavia.Exceptions.ApplicationException(_command, new Gallavia.Exceptions.GallaviaException(ret));

                if (res["result"] != null)
                {
                    string txt_status = null;
                    string txt_id = null;

                    txt_status = res["result"]["status"].ToString();
                    txt_id = res["result"]["id"].ToString();

                    if (txt_id == "probeguide" && txt_status == "busy")
                        retVal = true;
                }

                return retVal;
            }
            catch (Gallavia.Exceptions.ApplicationException _e)
            {
                throw _e;
            }
            catch (Gallavia.Exceptions.ServerException _e)
            {
                throw _e;
            }
            catch (System.Exception _e)
            {
                throw new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, _command, cmd, _e.Message, _e);
            }
        }

        public event EventHandler<Gallavia.Exceptions.ServerException> onServerException;

        /// <summary>
        /// Raises the event synchronously on the calling worker thread and does nothing when there
        /// are no subscribers; the other raise helpers below work the same way.
        /// </summary>
        private void ServerException(Gallavia.Exceptions.ServerException _exception)
        {
            if (onServerException != null)
            {
                onServerException(this, _exception);
            }
        }

        public event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;

        private void ApplicationException(Gallavia.Exceptions.ApplicationException _exception)
        {
            if (onApplicationException != null)
            {
                onApplicationException(this, _exception);
            }
        }
        public event EventHandler<Gallavia.Exceptions.UnknownException> onUnknownException;

        private void UnknownException(Gallavia.Exceptions.UnknownException _exception)
        {
            if (onUnknownException != null)
            {
                onUnknownException(this, _exception);
            }
        }

        public event EventHandler<IConfigs> onConfigs;

        private void onConfiguration(IConfigs val)
        {
            if (onConfigs != null)
            {
                onConfigs(this, val);
            }
        }

        public event EventHandler<bool> onAppOpen;

        private void onOpen(bool val)
        {
            if (onAppOpen != null)
            {
                onAppOpen(this, val);
            }
        }

        public event EventHandler<bool> onAppClose;

        private void onClose(bool val)
        {
            if (onAppClose != null)
            {
                onAppClose(this, val);
            }
        }

        /// <summary>
        /// Receives true when polling begins and false when it ends, whether the server finished or
        /// the test was cancelled.
        /// </summary>
        public event EventHandler<bool> onMeasuring;

        private void onMeasuringState(bool val)
        {
            if (onMeasuring != null)
            {
                onMeasuring(this, val);
            }
        }
    }
}
