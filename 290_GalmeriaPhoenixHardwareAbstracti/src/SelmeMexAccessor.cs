/*
 * Drives one CLFS device session. Connect resolves the address, opens the fitting system on port
 * 8040 and fetches the speechmap and its configuration. Every other method runs one device
 * operation through an action object, whose WaitForExecutionResult supplies the returned
 * ExecutionResult. State lives in three fields that Connect sets and CleanState clears, plus a
 * lazily fetched ProbeGUIDE session that only Connect renews. Speechmap operations therefore need
 * a successful Connect first, and Modes, Sides and TestNumbers stay null until then. Out
 * parameters default to null or false and are filled only on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Gallavia.FittingSystem;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SelmeMexActions;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class SelmeMexAccessor : ISelmeMexAccessor, ISelmeMexAccessorReadOnly
    {
        // The actual fitting system object which allows us to create speechmaps and other resources.  Create one of these
        // at the start of a fitting session, and release it at the end.
        private IFittingSystem system;
        // Speechmap is the object which controls the actual measurement process.
        private ISpeechmap speechmap;
        /// <summary>
        /// GetSpeechmap fills this only on success; Modes, Sides and TestNumbers read from it, and
        /// the side-based methods map StrictSide values through Sides.
        /// </summary>
        private ISpeechmapConfigs speechmapConfig;
        private readonly IFittingSystemFactory fittingSystemFactory;
        /// <summary>
        /// Kept so that Connect can build a new Lazy around the same fetch logic.
        /// </summary>
        private readonly Func<Tuple<IProbeGUIDE, ExecutionResult>> probeGuideFactory;
        /// <summary>
        /// Replaced on each Connect, and GetProbeGuide reads its Value. Disconnect leaves it in
        /// place, so a session fetched earlier is still returned after Disconnect until the next
        /// Connect.
        /// </summary>
        private Lazy<Tuple<IProbeGUIDE, ExecutionResult>> getProbeGuide;

        public EqualizeSetup EqualizeSetup { get; set; }

        public SelmeMexAccessor(IFittingSystemFactory fittingSystemFactory, ILogging logging = null)
        {
            this.fittingSystemFactory = fittingSystemFactory;
            Logging = logging;

            // The ProbeGUIDE session is fetched at most once per accessor, on first use. The
            // lambda reads the system field then, not at construction, so it needs a connected
            // system by that time. Its result, including a failed ExecutionResult, is cached until
            // the next Connect.
            probeGuideFactory = () =>
            {
                IProbeGUIDE probeGUIDE = system.getProbeGUIDE();
                ExecutionResult executionResult;
                // The action is disposed once its result is read; the IProbeGUIDE itself is
                // returned and reused by every ProbeGUIDE method.
                using (var action = new GetProbeGuideAction(probeGUIDE))
                {
                    executionResult = action.WaitForExecutionResult();
                }
                return new Tuple<IProbeGUIDE, ExecutionResult>(probeGUIDE, executionResult);
            };
            getProbeGuide = new Lazy<Tuple<IProbeGUIDE, ExecutionResult>>(probeGuideFactory);
        }

        public ILogging Logging { get; set; }

        public ExecutionResult Connect(LaunchConfiguration launchConfiguration)
        {
            // A new Lazy discards the ProbeGUIDE session, or the failure, cached from the previous
            // connection before connecting again.
            getProbeGuide = new Lazy<Tuple<IProbeGUIDE, ExecutionResult>>(probeGuideFactory);
            ExecutionResult executionResult = GetFittingSystem(launchConfiguration);

            // On failure, CleanState drops the system that GetFittingSystem stored, which is
            // assigned even when the connect action failed.
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                CleanState();
                return executionResult;
            }

            // GetSpeechmap returns Success without contacting the device while a speechmap is
            // still held. That happens only if Connect runs again with no Disconnect or CleanState
            // in between.
            executionResult = GetSpeechmap();
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                CleanState();
            }
            return executionResult;
        }

        private ExecutionResult GetFittingSystem(LaunchConfiguration launchConfiguration)
        {
            // The input is lowercased first; a literal IP is used directly, and anything else goes
            // through DNS, where only the first returned address is used.
            string hostnameOrAddressLow = launchConfiguration.Address.ToLower();
            IPAddress ipAddress;
            if (!IPAddress.TryParse(hostnameOrAddressLow, out ipAddress))
            {
                try
                {
                    ipAddress = Dns.GetHostAddresses(hostnameOrAddressLow)[0];
                }
                catch (Exception)
                {
                    Logging?.Warn(FormattableString.Invariant($"CLFS device couldn't be found by host name nor IP address: {hostnameOrAddressLow}"));
                    // A resolution failure, including an empty address list, becomes ErrNetwork
                    // and leaves the stored system untouched.
                    return new ExecutionResult() { Value = ExecutionResultValue.ErrNetwork };
                }
            }

            // The device port is fixed at 8040; the using block disposes the action after its
            // result and outputs are taken.
            using (var action = new ConnectAction(fittingSystemFactory, ipAddress, 8040))
            {
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    // Equipment is read only on success, and only to log the server details when
                    // info logging is on.
                    Gallavia.Common.IEquipment serverInformation = action.Equipment!;
                    if (Logging?.IsInfoEnabled == true)
                    {
                        Logging?.Info(FormattableString.Invariant($"CLFS device connected. Api version: {serverInformation.apiversion}; Model: {serverInformation.model}; Serial number : {serverInformation.serial}; Server version: {serverInformation.serverversion}"));
                    }
                }

                // This is assigned on every outcome; Connect clears it again through CleanState
                // when the result is not Success.
                system = action.System!;
                return executionResult;
            }
        }

        private ExecutionResult GetSpeechmap()
        {
            if (speechmap != null)
            {
                return new ExecutionResult() { Value = ExecutionResultValue.Success };
            }

            // The speechmap is stored before the action runs, so on failure it stays set until
            // Connect calls CleanState.
            speechmap = system.getSpeechmap();
            using (var action = new GetSpeechmapAction(speechmap))
            {
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    speechmapConfig = action.SpeechmapConfig;
                }
                return executionResult;
            }
        }

        private ExecutionResult GetProbeGuide(out IProbeGUIDE probeGuide)
        {
            // Lazy.Value runs probeGuideFactory once, and later calls get the same session and
            // ExecutionResult. An exception thrown by the factory is cached and rethrown the same
            // way until Connect replaces the Lazy.
            var probeGuideSessionWithExecutionResult = getProbeGuide.Value;
            probeGuide = probeGuideSessionWithExecutionResult.Item1;
            return probeGuideSessionWithExecutionResult.Item2;
        }

        public ExecutionResult Disconnect()
        {
            // Only the three session fields are cleared and nothing is sent to the device, so the
            // result is always Success.
            CleanState();
            return new ExecutionResult() { Value = ExecutionResultValue.Success };
        }

        /// <summary>
        /// Dropping system makes IsProbeGuideAvailable return false and the server info properties
        /// null; dropping speechmapConfig turns Modes, Sides and TestNumbers to null.
        /// </summary>
        public void CleanState()
        {
            speechmap = null;
            system = null;
            speechmapConfig = null;
        }

        public ExecutionResult Configure(IMode mode, Prescription prescription)
        {
            using (var action = new SetClientDataAction(speechmap, mode, prescription))
            {
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult[] CalculateTargets(IStimulus stimulus, ILevel level, StrictSide[] sides, out IMeasurementResults[] targets)
        {
            IList<ExecutionResult> operationResults = new List<ExecutionResult>();
            IList<IMeasurementResults> outputTargets = new List<IMeasurementResults>();
            // One action runs per side, one after another. The returned arrays are parallel, so
            // results[i] and targets[i] belong to the same side. A target is added even when that
            // side's action failed, so check its result before using it.
            foreach (ISide side in ClfsDataConverter.GetSide(Sides, sides))
            {
                using (var action = new CalcTargetsAction(speechmap, stimulus, level, side))
                {
                    operationResults.Add(action.WaitForExecutionResult());
                    outputTargets.Add(action.Target);
                }
            }
            targets = outputTargets.ToArray();
            return operationResults.ToArray();
        }

        public ExecutionResult Measure(MeasurementInput measurementInput, out IMeasurementResults measurementResults)
        {
            // Stays null unless the action reports Success.
            measurementResults = null;

            using (var action = new MeasurementAction(speechmap, measurementInput))
            {
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    measurementResults = action.Output;
                }
                return executionResult;
            }
        }

        public ExecutionResult IsCalibrated(IMode mode, ISide side)
        {
            using (var action = new IsCallibratedAction(speechmap, mode, side))
            {
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult GetClientData(out Prescription prescription)
        {
            prescription = null;

            using (var action = new GetClientDataAction(speechmap))
            {
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    prescription = action.ClientData;
                }
                return executionResult;
            }
        }

        public ExecutionResult GetMeasuredRecd(StrictSide side, out Assessment measuredRecd)
        {
            measuredRecd = null;

            // The StrictSide is converted through the configured Sides before the action runs.
            ISide feature = ClfsDataConverter.GetSide(Sides, side);
            using (var action = new GetMeasuredRecdAction(speechmap, feature))
            {
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    measuredRecd = action.RecdData;
                }
                return executionResult;
            }
        }

        public ExecutionResult StopMeasurement()
        {
            // The "done" message is written as soon as the action is created, before its result is
            // awaited; the logged actions below follow the same pattern.
            Logging?.Debug("speechmap.cancel() start");
            using (var action = new CancelAction(speechmap))
            {
                Logging?.Debug("speechmap.cancel() done");
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult SkipBinauralSoundFieldAssist()
        {
            Logging?.Debug("speechmap.cancelBinauralSoundFieldAssist() start");
            using (var action = new CancelBinauralSoundFieldAssistAction(speechmap))
            {
                Logging?.Debug("speechmap.cancelBinauralSoundFieldAssist() done");
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult GetAvailableMaxSPLs(out IConfigurations configurations)
        {
            configurations = null;

            Logging?.Debug("fittingSystem.getConfiguration() start");
            // Uses the fitting system, not the speechmap; configurations stays null unless the
            // action succeeds.
            using (var action = new GetAvailableMaxSPLsAction(system))
            {
                Logging?.Debug("fittingSystem.getConfiguration() done");
                ExecutionResult executionResult = action.WaitForExecutionResult();
                if (executionResult.Value == ExecutionResultValue.Success)
                {
                    configurations = action.Configurations;
                }
                return executionResult;
            }
        }

        public ExecutionResult SetMaxSPL(IMaxTMSPL maxTMSPL)
        {
            Logging?.Debug("fittingSystem.setConfiguration() start");
            // This is also sent to the fitting system rather than to the speechmap.
            using (var action = new SetMaxSPLAction(system, maxTMSPL))
            {
                Logging?.Debug("fittingSystem.setConfiguration() done");
                return action.WaitForExecutionResult();
            }
        }

        public bool IsProbeGuideAvailable()
        {
            // This is the one ProbeGUIDE query made without the cached session; with no device
            // connected, it returns false instead of calling the system.
            if (system == null)
            {
                Logging?.Debug("IsProbeGuideAvailable was called but no device connected.");
                return false;
            }
            return system!.IsApplicationAvailable_ProbeGUIDE();
        }

        public ExecutionResult OpenProbeGuide(StrictSide side)
        {
            // A failed fetch is returned as is, and because the Lazy caches it, every ProbeGUIDE
            // method keeps returning that failure until the next Connect.
            ExecutionResult executionResult = GetProbeGuide(out IProbeGUIDE probeGuide);
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                return executionResult;
            }

            Logging?.Debug("probeGuide.setAppOpen() start");
            using (var action = new OpenProbeGuideAction(probeGuide, ClfsDataConverter.GetSide(Sides, side)))
            {
                Logging?.Debug("probeGuide.setAppOpen() done");
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult CloseProbeGuide()
        {
            ExecutionResult executionResult = GetProbeGuide(out IProbeGUIDE probeGuide);
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                return executionResult;
            }

            Logging?.Debug("probeGuide.setAppClose() start");
            using (var action = new CloseProbeGuideAction(probeGuide))
            {
                Logging?.Debug("probeGuide.setAppClose() done");
                return action.WaitForExecutionResult();
            }
        }

        public ExecutionResult StartProbeGuideMeasurement(StrictSide side, out bool isMeasuring)
        {
            // Stays false when either the session fetch or the start action fails.
            isMeasuring = false;

            ExecutionResult executionResult = GetProbeGuide(out IProbeGUIDE probeGuide);
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                return executionResult;
            }

            Logging?.Debug("probeGuide.startMeasurement() start");
            using (var action = new StartProbeGuideMeasurementAction(probeGuide, ClfsDataConverter.GetSide(Sides, side)))
            {
                Logging?.Debug("probeGuide.startMeasurement() done");
                ExecutionResult startProbeGuideMeasurementExecutionResult = action.WaitForExecutionResult();
                if (startProbeGuideMeasurementExecutionResult.Value == ExecutionResultValue.Success)
                {
                    isMeasuring = action.IsMeasuring;
                }
                return startProbeGuideMeasurementExecutionResult;
            }
        }

        public ExecutionResult StopProbeGuideMeasurement(out bool isMeasuring)
        {
            isMeasuring = false;

            ExecutionResult executionResult = GetProbeGuide(out IProbeGUIDE probeGuide);
            if (executionResult.Value != ExecutionResultValue.Success)
            {
                return executionResult;
            }

            Logging?.Debug("probeGuide.cancelMeasurement() start");
            using (var action = new StopProbeGuideMeasurementAction(probeGuide))
            {
                Logging?.Debug("probeGuide.cancelMeasurement() done");
                // isMeasuring is copied from the action only on Success and otherwise stays false.
                ExecutionResult startProbeGuideMeasurementExecutionResult = action.WaitForExecutionResult();
                if (startProbeGuideMeasurementExecutionResult.Value == ExecutionResultValue.Success)
                {
                    isMeasuring = action.IsMeasuring;
                }
                return startProbeGuideMeasurementExecutionResult;
            }
        }

        /// <summary>
        /// Each of these returns null when no speechmap configuration is stored or its list is
        /// null; AsReadOnly wraps the list rather than copying it.
        /// </summary>
        public ReadOnlyCollection<IMode> Modes => speechmapConfig?.modes?.AsReadOnly();
        public ReadOnlyCollection<ISide> Sides => speechmapConfig?.sides?.AsReadOnly();
        public ReadOnlyCollection<ITestNumber> TestNumbers => speechmapConfig?.testnumbers?.AsReadOnly();

        /// <summary>
        /// Null when no system is connected; the properties below chain null checks, so a missing
        /// value at any level yields null.
        /// </summary>
        private Gallavia.Common.IEquipment NetworkServer => system?.networkServer;
        public string Model => NetworkServer?.model?.symbol?.name;
        public string DisplayNameModel => NetworkServer?.model?.label;
        public string ApiVersion => NetworkServer?.apiversion;
        public string SerialNumber => NetworkServer?.serial;

        public bool IsServerInfoFilled => NetworkServer != null;
        /// <summary>
        /// A null Modes makes the lifted comparison false, so this is true only when the
        /// configuration lists at least one mode.
        /// </summary>
        public bool IsSpeechmapFilled => Modes?.Count > 0;
    }
}
