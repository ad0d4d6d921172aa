namespace Gallavia.FittingSimulator
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Threading;
    using Gallavia;
    using Gallavia.Audiometry;
    using Gallavia.Common;
    using Gallavia.ProbeGUIDE;
    using Gallavia.Exceptions;
    using Gallavia.Speechmap;

    /// <summary>
    /// A simulated ProbeGUIDE in which every request starts a thread that raises its matching event
    /// at once.
    /// </summary>
    public class ProbeGUIDE : Gallavia.ProbeGUIDE.IProbeGUIDE
    {
        public event EventHandler<ServerException> onServerException;
        /// <summary>
        /// The handler is copied to a local variable so that an unsubscribe from another thread
        /// between the null check and the call cannot cause a null reference.
        /// </summary>
        void ServerException(Gallavia.Exceptions.ServerException _exception)
        {
            EventHandler<Gallavia.Exceptions.ServerException> handler = onServerException;
            if (handler != null)
            {
                handler(this, _exception);
            }
        }

        public event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;
        void ApplicationException(Gallavia.Exceptions.ApplicationException _exception)
        {
            EventHandler<Gallavia.Exceptions.ApplicationException> handler = onApplicationException;
            if (handler != null)
            {
                handler(this, _exception);
            }
        }

        public event EventHandler<UnknownException> onUnknownException;
        void UnknownException(Gallavia.Exceptions.UnknownException _exception)
        {
            EventHandler<Gallavia.Exceptions.UnknownException> handler = onUnknownException;
            if (handler != null)
            {
                handler(this, _exception);
            }
        }

        /// <summary>
        /// VAE instrument object.
        /// </summary>
        private Gallavia.Common.IModel _TargetModel = null;

        private Version _ServerVersion = null;

        /// <summary>
        /// Called by the `getFittingSystem(string model)` method implemented in both,
        /// the Speech map and ProbeGuide classes.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="serverVersion"></param>
        internal ProbeGUIDE(Gallavia.Common.IModel model, string serverVersion)
        {
            _TargetModel = model;
            // Version's constructor throws if the string is null or not in a valid version format.
            _ServerVersion = new Version(serverVersion);
        }

        /// <summary>
        /// Requests the stored app configurations available through the `getConfigs` event.
        /// This method is only required to be called initially to determine the available
        /// options after initializing the object.
        /// </summary>
        public bool getAppConfigurations()
        {
            Thread t = new Thread(() => getAppConfigs());
            t.Start();
            return true;
        }

        private void getAppConfigs()
        {
            List<ISide> listSide = new List<ISide>();
            // The configuration always offers exactly these two sides.
            listSide.Add(new Side("left", "Left"));
            listSide.Add(new Side("right", "Right"));

            Configs configs = new Configs(listSide);
            onConfiguration(configs);
        }

        /// <summary>
        /// Triggers the AppOpen state.
        /// </summary>
        /// <param name="side">The target speechmap ear side</param>
        /// <returns>True if the command sent, false otherwise.</returns>
        public bool setAppOpen(ISide side)
        {
            Thread t = new Thread(() => open(side));
            t.Start();
            return true;
        }

        private void open(ISide side)
        {
            onOpen(true);
        }

        /// <summary>
        /// Requests to start the measurement given the specified side.
        /// </summary>
        /// <param name="side"></param>
        public bool startMeasurement(ISide side)
        {
            Thread t = new Thread(() => start(side));
            t.Start();
            return true;
        }

        private void start(ISide side)
        {
            // The side is ignored, and measuring is reported as started right away.
            onMeasuringState(true);
        }

        /// <summary>
        /// Requests to cancel the current measurement.
        /// </summary>
        public bool cancelMeasurement()
        {
            Thread t = new Thread(() => cancel());
            t.Start();
            return true;
        }

        private void cancel()
        {
            // A cancel is reported as the measuring state becoming false, not through a separate
            // event.
            onMeasuringState(false);
        }

        /// <summary>
        /// Triggers the AppClosed state.
        /// </summary>
        public bool setAppClose()
        {
            Thread t = new Thread(() => close());
            t.Start();
            return true;
        }

        private void close()
        {
            onClose(true);
        }

        public event EventHandler<IConfigs> onConfigs;
        void onConfiguration(IConfigs val)
        {
            EventHandler<IConfigs> handler = onConfigs;
            if (handler != null)
            {
                handler(this, val);
            }
        }

        public event EventHandler<Boolean> onAppOpen;
        void onOpen(Boolean val)
        {
            EventHandler<Boolean> handler = onAppOpen;
            if (handler != null)
            {
                handler(this, val);
            }
        }

        public event EventHandler<Boolean> onAppClose;
        void onClose(Boolean val)
        {
            EventHandler<Boolean> handler = onAppClose;
            if (handler != null)
            {
                handler(this, val);
            }
        }

        public event EventHandler<Boolean> onMeasuring;
        void onMeasuringState(Boolean val)
        {
            EventHandler<Boolean> handler = onMeasuring;
            if (handler != null)
            {
                handler(this, val);
            }
        }

    }
}
