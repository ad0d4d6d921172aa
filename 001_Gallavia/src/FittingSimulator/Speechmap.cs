/*
 * Implements ISpeechmap for the fitting simulator by exposing one public event per kind of result,
 * error or status, each paired with a private method that raises it. The private raisers do
 * nothing when no handler is attached; otherwise they call the handlers synchronously on whatever
 * thread invokes them. The constructor keeps the target model, the parsed server version, the
 * audiogram adapter and the binaural-assisted EQ flag for the object's lifetime.
 * getAppConfigurations hands work to getAppConfigs on a new thread, so callers get its outcome
 * only through events, not through its return value.
 */
using Gallavia.Audiometry;
using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.Speechmap;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Gallavia.FittingSimulator
{
    public partial class Speechmap : ISpeechmap
    {
        /// <summary>
        /// Raised through ServerException; the sender passed to handlers is always this Speechmap
        /// instance, as with every event below.
        /// </summary>
        public event EventHandler<ServerException> onServerException;
        void ServerException(ServerException _exception)
        {
            // A null event field means no handler is attached, so the error is dropped silently
            // rather than thrown.
            if (onServerException != null)
                onServerException(this, _exception);
        }

        public event EventHandler<ApplicationException> onApplicationException;
        void ApplicationException(ApplicationException _exception)
        {
            if (onApplicationException != null)
                onApplicationException(this, _exception);
        }

        public event EventHandler<UnknownException> onUnknownException;
        void UnknownException(UnknownException _exception)
        {
            if (onUnknownException != null)
                onUnknownException(this, _exception);
        }

        /// <summary>
        /// Its raiser is named AppConfigs rather than after the event, so search for AppConfigs to
        /// find where configurations are published.
        /// </summary>
        public event EventHandler<ISpeechmapConfigs> onSpeechmapConfigs;
        void AppConfigs(ISpeechmapConfigs _configs)
        {
            if (onSpeechmapConfigs != null)
                onSpeechmapConfigs(this, _configs);
        }

        /// <summary>
        /// Handlers receive only a bool flag, while the client data itself arrives through
        /// onGetClientData as a Prescription.
        /// </summary>
        public event EventHandler<bool> onSetClientData;
        void SetClientData(bool _onSetClientData)
        {
            if (onSetClientData != null)
                onSetClientData(this, _onSetClientData);
        }

        public event EventHandler<Prescription> onGetClientData;
        void GetClientData(Prescription _onGetClientData)
        {
            if (onGetClientData != null)
                onGetClientData(this, _onGetClientData);
        }

        public event EventHandler<Assessment> onGetMeasuredRECD;
        void GetMeasuredRECD(Assessment _onGetMeasuredRECD)
        {
            if (onGetMeasuredRECD != null)
                onGetMeasuredRECD(this, _onGetMeasuredRECD);
        }

        public event EventHandler<bool> onCalibrated;
        void Calibrated(bool _onCalibrated)
        {
            if (onCalibrated != null)
                onCalibrated(this, _onCalibrated);
        }

        public event EventHandler<IEqualizedResults> onEqualized;
        void Equalized(IEqualizedResults _onEqualized)
        {
            if (onEqualized != null)
                onEqualized(this, _onEqualized);
        }

        public event EventHandler<IMeasurementResults> onCalculateTargets;
        void CalculateTargets(IMeasurementResults _onCalculateTargets)
        {
            if (onCalculateTargets != null)
                onCalculateTargets(this, _onCalculateTargets);
        }

        public event EventHandler<bool> onCancelTest;
        void CancelTest(bool _onCancelTest)
        {
            if (onCancelTest != null)
                onCancelTest(this, _onCancelTest);
        }

        public event EventHandler<IMeasurementProgress> onMeasurementProgress;
        void MeasurementProgress(IMeasurementProgress _measurementProgress)
        {
            if (onMeasurementProgress != null)
                onMeasurementProgress(this, _measurementProgress);
        }

        public event EventHandler<IMeasurementResults> onMeasurementResults;
        void MeasurementResults(IMeasurementResults _measurementResults)
        {
            if (onMeasurementResults != null)
                onMeasurementResults(this, _measurementResults);
        }

        public event EventHandler<Image> onScreenCapture;
        void ScreenCapture(Image _onScreenCapture)
        {
            if (onScreenCapture != null)
                onScreenCapture(this, _onScreenCapture);
        }

        public event EventHandler<bool> onBinauralSoundFieldAssist;
        void BinauralSoundFieldAssist(bool _active)
        {
            if (onBinauralSoundFieldAssist != null)
                onBinauralSoundFieldAssist(this, _active);
        }

        /// <summary>
        /// These fields are set once by the constructor and hold the objects that later calls in
        /// this class work with.
        /// </summary>
        private IModel _TargetModel = null;
        private Version _ServerVersion = null;
        private IAudiogramAdapter _audiogramAdapter = null;
        private bool _binauralAssistedEQ = false;
        /// <summary>
        /// The three cancel flags start false, so nothing is treated as cancelled until code sets
        /// one of them.
        /// </summary>
        private bool _Cancel_Measurement = false;
        private bool _Cancel_BinauralSoundFieldAssist = false;
        private bool _Cancel_ProbeGUIDE = false;
        /// <summary>
        /// Stays null until a list of sides is assigned, so readers must handle null.
        /// </summary>
        private List<ISide> _sides = null;

        /// <summary>
        /// Invariant culture keeps number and date text identical whatever the machine's regional
        /// settings are.
        /// </summary>
        CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
        Prescription clientData = null;
        ISpeechmapConfigs configs = null;

        internal Speechmap(IModel model, String serverVersion, IAudiogramAdapter audiogramAdapter, bool binauralAssistedEQ)
        {
            _TargetModel = model;
            // Version parsing throws on a null or malformed string, so a bad serverVersion stops
            // construction; for example, "2.1" gives Major 2 and Minor 1.
            _ServerVersion = new Version(serverVersion);
            _audiogramAdapter = audiogramAdapter;
            _binauralAssistedEQ = binauralAssistedEQ;
        }

        /// <summary>
        /// Retrieves the application capabilities. This function should be called prior to using the below
        /// methods to ensure the application manager has indeed the required abilities. 
        /// </summary>
        /// <param name="ShowCalibratedSpeechOnly">Show only calibrated speech (true) or all speech (false)</param>
        /// <returns>True if the configuration call was placed successfuly</returns>
        public bool getAppConfigurations(bool ShowCalibratedSpeechOnly)
        {
            // The lambda captures ShowCalibratedSpeechOnly by value at call time; the new thread
            // is a foreground thread, so it keeps the process alive until getAppConfigs returns.
            Thread thrd = new Thread(() => getAppConfigs(ShowCalibratedSpeechOnly));
            thrd.Start();
            // Returns true once the thread has started, whatever getAppConfigs later does, so true
            // means only that the request was placed.
            return true;
        }
    }
}
