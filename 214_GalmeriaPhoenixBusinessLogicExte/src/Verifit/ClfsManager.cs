/*
 * Coordinates a real-ear measurement device session for a fitting session. The device work goes
 * through the device manager, keyed by an id that ManagerBase derives from the fitting session id,
 * and the session state lives in a session data context created anew on each call. OpenSession
 * takes a chip lock on the selected instrument sides and adds temporary print, device,
 * gain-snapshot and client RECD data; CloseSession saves the print data that was kept, removes
 * those temporaries and releases the locks, so the other calls are expected between the two.
 * Before the device starts an automatic measurement, stored Avg65 results are used to set
 * instrument gain or to represcribe, and that step decides which levels each side still needs.
 * Results, print data and usage log points are read back from session storage or recorded through
 * ManagerBase helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Converters;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using static Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Converters.VerifitConverter;
using Level = Galmeria.Phoenix.BusinessLogic.Level;
using LevelClass = Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.Level;
using static Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.DeviceConfigurationConverter;
using static System.FormattableString;
using System.Runtime.CompilerServices;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Implements IClfsManager.
    /// </summary>
    [Export("Implementation", new[] { typeof(IClfsManager) }, IsSingleton = true)]
    internal class ClfsManager : ManagerBase, IClfsManager, ISiiDataProvider
    {
        #region Fields

        // Locks are taken per side of the fitting session under the owner key below in
        // OpenSession, and released in CloseSession only where that key holds them.
        private readonly Lazy<IChipLockService> chipLockService;
        // Owner key for chip locks. A lock held under this key counts as this manager's own, so a
        // repeated OpenSession passes even when TryAcquireLock fails.
        private const string ToolChipLockKey = nameof(ClfsManager);
        // Sensor name shared by every performance sensor this class creates; the calling method
        // name is passed with it to tell them apart.
        private const string PerformanceSensorName = "ClfsManager";
        // Provides the client RECD data: it is copied into session storage on OpenSession, updated
        // from the chosen source in SetDeviceSetup, and queried to decide the RECD source options
        // and the default source.
        private readonly Lazy<IClientRECDDataHandler> clientRECDDataHandler;

        #endregion Fields

        #region Constructor

        // Every dependency except the chip lock service and the RECD handler is passed to
        // ManagerBase. The Lazy wrappers mean a service is resolved only when its Value is first
        // read, and logging may be null.
        [ImportingConstructor]
        public ClfsManager(
            Lazy<IClfsDeviceManager> clfsDeviceManager,
            Lazy<IGraphEngine> graphEngine,
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IConnectionFacade> connectionFacade,
            Lazy<IRemFeaturesProvider> remFeaturesProvider,
            [Instance("ServiceWrapper")]
            Lazy<IHIConnectionManager> hiConnectionManager,
            [Instance("ConnectionCallbacksDeviceCallback")]
            Lazy<IHIConnectionCallbacks> hiConnectionCallbacks,
            Lazy<ISpeechmappingReprescribe> speechmappingReprescribe,
            Lazy<ISessionDataContextFactory> sessionDataContextFactory,
            Lazy<IInstrumentGainAdjuster> instrumentGainAdjuster,
            Lazy<IApplicationUsageLogging> usageLogging,
            Lazy<IChipLockService> chipLockService,
            Lazy<IClientRECDDataHandler> clientRECDDataHandler,
            [Instance(IsOptional = true)] ILogging<ClfsManager> logging = null)
            : base(clfsDeviceManager, graphEngine, eventBroker, connectionFacade, remFeaturesProvider,
                hiConnectionManager, hiConnectionCallbacks, speechmappingReprescribe, sessionDataContextFactory,
                instrumentGainAdjuster, usageLogging, logging)
        {
            // Only these two services are kept here, because only this class uses them; the rest
            // are reached through ManagerBase members.
            this.chipLockService = chipLockService;
            this.clientRECDDataHandler = clientRECDDataHandler;
        }

        #endregion Constructor

        #region IClfsManager members

        /// <summary>
        /// Tests whether a verifit device can be reached at the specified address.
        /// </summary>
        /// <param name="hostnameOrAddress">A hostname or IP address</param>
        public void TestNetworkAddressForDevice(string hostnameOrAddress)
        {
            // This call has no fitting session id, so it logs through Logging directly with the
            // address in the message instead of using LogMemberCall.
            Logging?.Info($"{nameof(TestNetworkAddressForDevice)} (Scanning for hostname or address: {hostnameOrAddress})");
            using (Sensor(nameof(TestNetworkAddressForDevice)))
            {
                // The sensor only times the call; no result is read back here.
                ClfsDeviceManager.TestNetworkAddressForDevice(hostnameOrAddress);
            }
        }

        // Prepares session storage and opens the device session, but only when this manager holds
        // the chip lock on every selected side.
        public void OpenSession(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(OpenSession)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                // StrictSides yields the concrete sides of the instrument selection; these are the
                // sides that get locked.
                var targetSides = sessionContext.GetSessionData().InstrumentSelection.StrictSides();
                // The method goes on if TryAcquireLock succeeds, or if it fails but each side
                // already holds a lock owned by this tool, as after an earlier OpenSession for the
                // same session. For example, if the left side is locked by another owner,
                // acquiring fails and All is false, so the method warns and returns without
                // touching storage or the device. With no selected sides, All is true.
                if (chipLockService.Value.TryAcquireLock(fittingSessionId, ToolChipLockKey, targetSides) == false &&
                    targetSides.All(s =>
                        chipLockService.Value.HasLockAcquiredByTool(fittingSessionId, s, ToolChipLockKey)) == false)
                {
                    Logging?.Warn($"Specified sessionId='{fittingSessionId}' couldn't aquire the ChipLock.");
                    return;
                }

                // The four temporary additions are committed together in one transaction.
                // CloseSession removes them again.
                using (var transaction = sessionContext.StartTransaction())
                {
                    sessionContext.AddTempPrintContainer();
                    sessionContext.AddTemporaryVerifitSessionData();
                    // The gain snapshot is stored at open, before any measurement in this session
                    // adjusts gain.
                    sessionContext.StoreGainSnapshot();
                    // RECD data is read by fitting session id and copied into the session's
                    // temporary store.
                    var clientRECDData = clientRECDDataHandler.Value.GetClientRECDData(fittingSessionId);
                    sessionContext.AddTempClientRECDData(clientRECDData);
                    transaction.Commit();
                }

                // The device session is opened last, only after the storage above has been
                // committed.
                ClfsDeviceManager.OpenSession(ManagerBase.GetClfsSessionId(fittingSessionId));
            }
        }

        // Reverses OpenSession. It closes the device session first, saves the print data that was
        // not discarded, removes the temporaries, and then releases this tool's locks.
        public void CloseSession(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(CloseSession)))
            {
                ClfsDeviceManager.CloseSession(ManagerBase.GetClfsSessionId(fittingSessionId));

                var sessionContext = CreateSessionDataContext(fittingSessionId);
                using (var transaction = sessionContext.StartTransaction())
                {
                    // Permanent print data is written only when the temporary container exists and
                    // holds print data. If filtering against the discarded sides gives null, the
                    // existing print data is left as it was.
                    var tempPrintData = sessionContext.GetTempPrintData();
                    if (tempPrintData?.PrintData != null)
                    {
                        var undiscardedPrintData = sessionContext.GetUndiscardedPrintData(tempPrintData.PrintData);
                        if (undiscardedPrintData != null)
                        {
                           sessionContext.SetVerifitPrintData(undiscardedPrintData);
                        }
                    }

                    // These removals run whether or not any print data was saved, so a closed
                    // session carries none of the temporaries added in OpenSession.
                    sessionContext.RemoveTempPrintData();
                    sessionContext.RemoveDiscardedSidesParameter();
                    sessionContext.RemoveVerifitTemporaryData();
                    sessionContext.RemoveTempClientRECDData();
                    transaction.Commit();
                }

                // Release the chiplock with owner 'ClfsManager'
                foreach (var targetSide in sessionContext.GetSessionData().InstrumentSelection.StrictSides())
                {
                    // Sides are read again from session data. A side locked by another owner, or
                    // not locked at all, is skipped, so only locks held under ToolChipLockKey are
                    // released.
                    if (chipLockService.Value.HasLockAcquiredByTool(fittingSessionId, targetSide, ToolChipLockKey))
                    {
                        chipLockService.Value.ReleaseLock(fittingSessionId, ToolChipLockKey, targetSide);
                    }
                }
            }
        }

        // Subscribes the connection callbacks to the hearing-instrument medium connection when one
        // exists, then connects the device using the given address and maximum SPL.
        public void Connect(string fittingSessionId, VerifitDeviceConfiguration remModuleConfiguration)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(Connect)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var mediumConnectionId = sessionContext.GetMediumSessionId();
                // Without a medium id the device connection still goes ahead, but no instrument
                // callbacks are subscribed, so only a warning is logged.
                if (mediumConnectionId != null)
                {
                    HIConnectionManager.Subscribe(mediumConnectionId, ConnectionCallbacks);
                }
                else
                {
                    Logging?.Warn(
                        "Connecting to verifit device without valid medium connection and HIs");
                }

                // Only Address and MaxSPL are copied from the given configuration into the launch
                // configuration.
                var configuration = new LaunchConfiguration
                {
                    Address = remModuleConfiguration.Address,
                    MaxSPL = remModuleConfiguration.MaxSPL,
                };
                ClfsDeviceManager.Connect(ManagerBase.GetClfsSessionId(fittingSessionId), configuration);
            }
        }

        // Mirrors Connect. The medium id is read again at this point, and the callbacks are
        // unsubscribed only when it is non-null now.
        public void Disconnect(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(Disconnect)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var mediumConnectionId = sessionContext.GetMediumSessionId();
                if (mediumConnectionId != null)
                {
                    HIConnectionManager.Unsubscribe(mediumConnectionId, ConnectionCallbacks);
                }

                ClfsDeviceManager.Disconnect(ManagerBase.GetClfsSessionId(fittingSessionId));
            }
        }

        // Maps the device's measurement rationales to business objects: the numeric Id becomes the
        // string key and Name becomes the localized name. For example, Id 3 gives Key "3". A null
        // list from the device gives an empty array.
        public Rationale[] GetRationales(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetRationales)))
            {
                var result = ClfsDeviceManager.GetMeasurementRationales(ManagerBase.GetClfsSessionId(fittingSessionId));
                if (result == null)
                {
                    Logging?.Warn("Null rationales returned by CLFS device manager.");
                    return Array.Empty<Rationale>();
                }
                return result.Select(c => new Rationale
                {
                    Key = c.Id.ToString(),
                    LocalizedName = c.Name
                }).ToArray();
            }
        }

        // Translates the device's model string and supported ventings into business types. The
        // match is exact, so only "vf2" and "vf1" map to a model; any other non-empty string keeps
        // the converted ventings but reports NotSet.
        public DeviceInfo GetDeviceInfo(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(GetDeviceInfo)))
            {
                var deviceInfo = ClfsDeviceManager.GetDeviceInfo(ManagerBase.GetClfsSessionId(fittingSessionId));
                if (!string.IsNullOrEmpty(deviceInfo?.Model))
                {
                    var model = deviceInfo.Model switch
                    {
                        "vf2" => DeviceModel.Verifit2,
                        "vf1" => DeviceModel.Verifit1,
                        _ => DeviceModel.NotSet
                    };

                    return new DeviceInfo
                    {
                        Model = model,
                        SupportedVentings = deviceInfo.SupportedVentings.ToBusinessLayerEnum()
                    };
                }
                // A null device info or an empty model reports NotSet with no ventings, even if
                // the device sent ventings.
                return new DeviceInfo
                {
                    Model = DeviceModel.NotSet,
                    SupportedVentings = SupportedVentings.None
                };
            }
        }

        // Converts the configuration, updates the client RECD from the chosen source, attaches the
        // audiological data, sends the setup to the device and then discards pending gain. If the
        // conversion gives null, only a warning is logged and nothing is sent.
        public void SetDeviceSetup(string fittingSessionId, VerifitConfiguration verifitConfiguration)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(SetDeviceSetup)))
            {
                var deviceConfiguration = DeviceConfigurationConverter.ConvertToDeviceConfiguration(verifitConfiguration, Logging);
                if (deviceConfiguration != null)
                {
                    var sessionContext = CreateAudiometricSessionDataContext(fittingSessionId);
                    // This update runs before GetClfsAudiologicalData, so the audiological data
                    // read on the next line is taken after the RECD source has been applied.
                    clientRECDDataHandler.Value.UpdateClientRECD(fittingSessionId, verifitConfiguration.RECDSource, sessionContext);
                    deviceConfiguration.SetupConfiguration = sessionContext.GetClfsAudiologicalData();
                    ClfsDeviceManager.SetDeviceConfiguration(
                    ManagerBase.GetClfsSessionId(fittingSessionId), deviceConfiguration);
                    // Runs only after the device has accepted the new setup.
                    DiscardGainOnAllPossibleSides(fittingSessionId);
                }
                else
                {
                    Logging?.Warn("It was not possible to convert given Verifit configuration into Device Configuration");
                }
            }
        }

        // Checks both sides whatever the instrument selection is. A side qualifies when
        // CanDiscardGain is true, meaning its gain was changed by hand or it has a measurement,
        // and DiscardGain is called once for all qualifying sides, or not at all when none
        // qualify.
        private void DiscardGainOnAllPossibleSides(string fittingSessionid)
        {
            var sides = new StrictSide[] { StrictSide.Left, StrictSide.Right }.Where(side => CanDiscardGain(fittingSessionid, side)).ToArray();
            if (sides.Length != 0)
            {
                DiscardGain(fittingSessionid, sides);
            }
        }

        // Groups the device stimuli by measurement mode and keeps only those whose Id is in the
        // available speech stimuli ids. A mode left with no stimuli stays in the result with an
        // empty array; a null list from the device gives an empty array.
        public MeasurementStimuli[] GetMeasurementStimuli(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetMeasurementStimuli)))
            {
                var result = ClfsDeviceManager.GetMeasurementStimuli(ManagerBase.GetClfsSessionId(fittingSessionId));
                if (result == null)
                {
                    Logging?.Warn("Null stimuli returned by CLFS device manager.");
                    return Array.Empty<MeasurementStimuli>();
                }
                return result.Select(x => new MeasurementStimuli
                {
                    MeasurementMethod = ClfsDeviceExtensions.ToMeasurementMethod(x.MeasurementMode),
                    Stimulus = x.Stimuli
                    .Where(c => ClfsConfiguration.AvailableSpeechStimuliIds.Contains(c.Id))
                    .Select(c => new Stimulus { Key = c.Id.ToString(), LocalizedName = c.Name })
                    .ToArray()
                }).ToArray();
            }
        }

        // Asks the device for the levels offered for the given method and stimulus, then narrows
        // them to the preferred levels for the given measurement type. A type other than Automatic
        // or Manual gives an empty array.
        public Level[] GetLevels(
            string fittingSessionId,
            MeasurementMethod method,
            Stimulus stimulus,
            MeasurementType measurementType)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetLevels)))
            {
                var ctx = CreateSessionDataContext(fittingSessionId);
                var result = ClfsDeviceManager.GetMeasurementLevels(ManagerBase.GetClfsSessionId(fittingSessionId),
                    DeviceConfigurationConverter.Convert(method),
                    DeviceConfigurationConverter.Convert(stimulus));

                switch (measurementType)
                {
                    case MeasurementType.Automatic:
                        return GetAutomaticLevels(result, ctx);
                    case MeasurementType.Manual:
                        return GetManualLevels(result, ctx);
                    default:
                        Logging?.Warn("Null levels returned by CLFS device manager.");
                        return Array.Empty<Level>();
                }
            }
        }

        // Gives a fixed level list without asking the device. The first level comes from the
        // professional's RemSoftInputLevel preference, converted first to a level id and then to
        // its name.
        public Level[] GetSimulationLevels(string fittingSessionId, MeasurementType measurementType)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetSimulationLevels)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var neutralLevel = VerifitConverter.ConvertValueToLevelId(sessionContext.GetSessionData().HcpPreferences.RemSoftInputLevel).ToLevelName();
                // Automatic gives three levels, of which only Avg65 is mandatory. Any other type
                // gives those three plus Mpo, none of them mandatory.
                return measurementType == MeasurementType.Automatic
                    ? new[]
                    {
                        new Level
                        {
                            Key = neutralLevel
                        },
                        new Level
                        {
                            Key = "Avg65",
                            IsMandatory = true
                        },
                        new Level
                        {
                            Key = "Loud75",
                        }
                    }
                    : new[]
                    {
                        new Level
                        {
                            Key = neutralLevel
                        },
                        new Level
                        {
                            Key = "Avg65"
                        },
                        new Level
                        {
                            Key = "Loud75"
                        },
                        new Level
                        {
                            Key = "Mpo"
                        }
                    };
            }
        }

        /// <summary>
        /// Gets the list of available RECD sources.
        /// </summary>
        public RECDSource[] GetRECDSources(string fittingSessionId)
        {

            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetRECDSources)))
            {
                // Enum.GetValues returns an array of the enum type itself, so the cast succeeds
                // and the list holds every defined source.
                var sourceOptions = Enum.GetValues(typeof(RECDSource)) as RECDSource[];
                var sessionContext = CreateAudiometricSessionDataContext(fittingSessionId);
                // ClientMeasurement is offered only when the session already has a RECD measured
                // by the device; otherwise it is filtered out of the full list.
                if (clientRECDDataHandler.Value.HasVerifitMeasuredRECD(sessionContext))
                {
                    return sourceOptions;
                }
                else
                {
                    return Array.FindAll(sourceOptions, s => s != RECDSource.ClientMeasurement);
                }
            }
        }

        // FittingApplication is the default only when the fitting software has measured a RECD for
        // the session; otherwise NotApplicable is returned.
        public RECDSource GetDefaultRECDSource(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetDefaultRECDSource)))
            {
                var sessionContext = CreateAudiometricSessionDataContext(fittingSessionId);
                if (clientRECDDataHandler.Value.HasFittingSoftwareMeasuredRECD(sessionContext))
                {
                    return RECDSource.FittingApplication;
                }
                else
                {
                    return RECDSource.NotApplicable;
                }
            }
        }

        // Runs without a sensor. A manual measurement needs only the device to be ready. Any other
        // type also needs a stored Avg65 target on the side; for example, a ready device with no
        // stored Avg65 spectrum for the left side returns true for Manual and false for Automatic.
        public bool CanStartMeasurement(string fittingSessionId, StrictSide side, MeasurementType type)
        {
            LogMemberCall(fittingSessionId);

            var fittingSessionClfsSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);
            // Avg65 is the level whose stored spectrum HasAnyTarget checks for before an automatic
            // measurement may start.
            var levelNeededForValidatingMeasurement = LevelId.Avg65;
            var deviceReady = ClfsDeviceManager.CanStartMeasurement(fittingSessionClfsSessionId);
            if (type == MeasurementType.Manual)
            {
                return deviceReady;
            }
            else
            {
                var startMeasurement = deviceReady && HasAnyTarget(fittingSessionId, side, levelNeededForValidatingMeasurement);
                return startMeasurement;
            }
        }

        // Removes REM features that the provider reports as unavailable, side by side. The same
        // instance is changed and returned, and null passes through as null.
        private BusinessLogic.VerifitPrintData GetPrintDataFixedRemFeatures(BusinessLogic.VerifitPrintData verifitPrintData)
        {
            if (verifitPrintData == null)
            {
                return null;
            }
            var correctedRemFeaturesForSides = new Sideable<PrintRemFeature[]>();
            // Only the sides present in RemFeatures are rebuilt, and the new Sideable replaces the
            // old one whole.
            foreach (var side in verifitPrintData.RemFeatures.StrictSides())
            {
                var remFeaturesForSide = verifitPrintData.RemFeatures.Value(side).Where(x => remFeaturesProvider.Value.IsRemFeatureAvailable(x.Name, x.Value)).ToArray();
                correctedRemFeaturesForSides.Assign(side, remFeaturesForSide);
            }
            verifitPrintData.RemFeatures = correctedRemFeaturesForSides;
            return verifitPrintData;
        }

        // While a session is open, the temporary print data takes precedence and is filtered
        // against the discarded sides. A temporary container with no print data returns null
        // instead of falling back to the stored print data.
        public BusinessLogic.VerifitPrintData GetPrintData(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(GetPrintData)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var tempPrintData = sessionContext.GetTempPrintData();
                if (tempPrintData != null)
                {
                    var result = tempPrintData.PrintData == null
                        ? null
                        : sessionContext.GetUndiscardedPrintData(tempPrintData.PrintData);
                    LogPrintData(result);
                    return GetPrintDataFixedRemFeatures(result);
                }
                else
                {
                    var printData = sessionContext.GetPrintData();
                    LogPrintData(printData);
                    return GetPrintDataFixedRemFeatures(printData);
                }                
            }
        }

        // Passes straight to the device, with no sensor.
        public bool IsMeasuring(string fittingSessionId, StrictSide side)
        {
            LogMemberCall(fittingSessionId);
            var clfsSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);
            return ClfsDeviceManager.IsMeasuring(clfsSessionId,  side);
        }
        
        // Passes straight to the device, with no sensor.
        public bool CanStopMeasurement(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            var clfsSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);
            return ClfsDeviceManager.CanStopMeasurement(clfsSessionId);
        }

        // Continues an automatic adjustment. It needs a requested configuration of type Automatic,
        // clears the validation flag, sets gain from the stored Avg65 results for the requested
        // sides, and restarts the device at the requested levels.
        public void ResumeAutomaticAdjustment(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(ResumeAutomaticAdjustment)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var clientSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);

                var measurementConfiguration = sessionContext.RequestedMeasurementConfiguration();

                // The early returns leave the transaction without a Commit, so no validation flag
                // is written when there is nothing to resume.
                using (var transaction = sessionContext.StartTransaction())
                {
                    if(measurementConfiguration == null)
                    {
                        Logging?.Info($"{nameof(ResumeAutomaticAdjustment)} (session: {fittingSessionId}) - No measurement parameters exist for to apply the adjustment");
                        return;
                    }

                    if (measurementConfiguration.MeasurementType != MeasurementType.Automatic)
                    {                        
                        Logging?.Info($"{nameof(ResumeAutomaticAdjustment)} (session: {fittingSessionId}) - No automatic adjustment was in progress");
                        return;
                    }
                    sessionContext.SetMeasurementValidationParameter(false);
                    transaction.Commit();
                }

                // Only stored results are used here, not live ones.
                var results = sessionContext.GetMeasurementResults().Stored;
                var spectrums = GetAvg65DbMeasurements(results, measurementConfiguration.Sides, false);
                SetInstrumentGainToTarget(sessionContext, spectrums, true);

                var measurement = new MeasurementComposition();
                var mode = ClfsDeviceManager.GetMeasurementMode(clientSessionId);
                // The level ids depend on the device's current mode and the requested input
                // levels. The same array goes to each requested side, and a side that was not
                // requested gets null so the device skips it.
                var levelIds = GetLevelIds(mode, measurementConfiguration.InputLevels);
                measurement.InputLevels = new Sideable<LevelId[]>
                {
                    Left = measurementConfiguration.Sides.Contains(StrictSide.Left) ? levelIds : null,
                    Right = measurementConfiguration.Sides.Contains(StrictSide.Right) ? levelIds : null
                };
                      
                ClfsDeviceManager.StartMeasurement(clientSessionId, measurement);
            }
        }

        // Logs the measurement type directly instead of using LogMemberCall. The order is: read
        // the mode, work out the levels, unmute if needed, reset storage, choose the levels for
        // each side, log usage, then start.
        public void StartMeasurement(string fittingSessionId, MeasurementConfiguration configuration)
        {
            Logging?.Info($"{nameof(StartMeasurement)} (session: {fittingSessionId}) - {configuration.MeasurementType} measurement");            
            using (Sensor(nameof(StartMeasurement)))
            {
                var clfsSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);
                var method = ClfsDeviceManager.GetMeasurementMode(clfsSessionId);
                var levelIds = GetLevelIds(method, configuration.InputLevels);
                // This test uses the device's own mode, not configuration.MeasurementType.
                // UnmuteInstruments blocks until an unmute callback arrives.
                if (method == MeasurementMode.Manual)
                {
                    UnmuteInstruments(fittingSessionId, configuration.Sides);
                }

                var sessionContext = CreateSessionDataContext(fittingSessionId);
                using (var transaction = sessionContext.StartTransaction())
                {
                    // Clears the requested sides' temporary measurement data and all live
                    // measurements, takes a snapshot, and records the parameters with validation
                    // set to false. For automatic runs, SetupAutomaticAdjustment can later set
                    // validation to true.
                    sessionContext.ClearMeasurementTemporaryData(configuration.Sides);
                    sessionContext.RemoveLiveMeasurements();
                    sessionContext.StoreSnapshot();
                    sessionContext.AddMeasurementParameters(false, configuration);
                    transaction.Commit();
                }

                var measurement = new MeasurementComposition
                {
                    InputLevels = new Sideable<LevelId[]>
                    {
                        Left = configuration.Sides.Contains(StrictSide.Left) ? levelIds : null,
                        Right = configuration.Sides.Contains(StrictSide.Right) ? levelIds : null
                    }
                };
                if (configuration.MeasurementType == MeasurementType.Automatic)
                {
                    // For automatic runs, the levels for each side are replaced entirely. A side
                    // can end up with no entry when all its levels are already validated and
                    // another side still needs adjusting.
                    measurement.InputLevels = SetupAutomaticAdjustment(sessionContext, configuration.Sides, levelIds, configuration.TurboMode);
                }
                // The lambda defers building the usage event until AddUsageLogPoint runs it.
                AddUsageLogPoint(() => VerifitUsageLoggingEventFactory.CreateMeasurementEvent(fittingSessionId, configuration, method.ToMeasurementMethod()));
                ClfsDeviceManager.StartMeasurement(clfsSessionId, measurement);
            }
        }

        // Returns the levels for which no stored result on this side, at that level, has a
        // Validation spectrum. For example, if levels are [X, Avg65] and the left side has a
        // stored Avg65 result with a Validation spectrum, only [X] is returned.
        private LevelId[] GetLevelsToValidate(StrictSide side, LevelId[] levels, ISessionDataContext sessionDataContext)
        {
            var measurements = sessionDataContext.GetMeasurementResults()?.Stored;
            return levels.Where(l => measurements.Any(m => m.Side == side
                && m.InputLevelKey == l.ToLevelName()
                && m.Measurements.Any(s => s.SpectrumType == VerifitSpectrumType.Validation)) == false)
                .ToArray();
        }

        // Decides, for each side, what the automatic run must measure. A side needs adjusting when
        // it was adjusted by hand, has no stored Avg65 output, or shows a pinched tube. Sides
        // without output are represcribed and sides with output get gain set to target. A side
        // that needs adjusting measures every level; any other side measures only its levels not
        // yet validated, and that also marks it as needing adjustment. The validation flag records
        // whether any side needs adjusting.
        private Sideable<LevelId[]> SetupAutomaticAdjustment(
            ISessionDataContext sessionDataContext,
            StrictSide[] sides,
            LevelId[] levels,
            bool isTurboMode)
        {
            var manuallyAdjustedSides = GainHasBeenManuallyAdjustedOnSides(sides, sessionDataContext);
            var measurements = sessionDataContext.GetMeasurementResults()?.Stored;
            // Manually adjusted sides are left out here, so they always end up in emptySides and
            // are represcribed instead of having gain set from an old measurement.
            var outputs = GetAvg65DbMeasurements(measurements, Array.FindAll(sides, s => !manuallyAdjustedSides.Contains(s)), true);
            var emptySides = Array.FindAll(sides, s => !outputs.Any(o => o.Side == s));
            var allSidesRequireAdjustment = new List<StrictSide>(emptySides);

            if (outputs.Length > 0)
            {
                // The per-side pinched-tube result of the gain adjuster adds those sides to the
                // adjustment list, even though they have output.
                var adjusterOutput = SetInstrumentGainToTarget(sessionDataContext, outputs);

                foreach (var output in outputs)
                {
                    if (adjusterOutput.PinchedTubeDetected.Value(output.Side))
                    {
                        allSidesRequireAdjustment.Add(output.Side);
                    }
                }
            }

            if (emptySides.Length > 0)
            {
                // Represcription is only for sides that have no usable Avg65 output.
                ReprescribeHiGain(sessionDataContext, emptySides);
            }

            var result = new Sideable<LevelId[]>();
            foreach (var side in sides)
            {
                if (!allSidesRequireAdjustment.Contains(side))
                {
                    var levelToValidate = GetLevelsToValidate(side, levels, sessionDataContext);
                    if (levelToValidate.Length > 0)
                    {
                        allSidesRequireAdjustment.Add(side);
                        result.Assign(side, levelToValidate);
                    }
                    // A validated side with nothing left to measure gets no entry in the result.
                    continue;
                }
                // Sides needing adjustment are given the full level list.
                result.Assign(side, levels);
            }

            if (allSidesRequireAdjustment.Count == 0)
            {
                // All sides are within tolerance
                foreach (var side in sides)
                {
                    // With nothing to adjust, every side measures all levels again.
                    result.Assign(side, levels);
                }
            }
            else if (isTurboMode)
            {
                // Turbo mode - skip avg65 calibration spectrum validation measurement
                foreach (var side in allSidesRequireAdjustment)
                {
                    // For example, with sides [Left, Right], where Left was adjusted by hand and
                    // every level on Right is already validated: Left is represcribed and given
                    // all levels, Right has no entry, and turbo mode cuts Left down to [Avg65].
                    result.Assign(side, new[] { LevelId.Avg65 });
                }
            }
            
            using (var transaction = sessionDataContext.StartTransaction())
            {
                // True when at least one side needs adjusting, as worked out above.
                sessionDataContext.SetMeasurementValidationParameter(allSidesRequireAdjustment.Count > 0);
                transaction.Commit();
            }
            return result;
        }

        // Only forwards the stop to the device for this session.
        public void StopMeasurement(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(StopMeasurement)))
            {
                ClfsDeviceManager.StopMeasurement(ManagerBase.GetClfsSessionId(fittingSessionId));
            }
        }

        // Only forwards the skip to the device for this session.
        public void SkipBinauralSoundFieldAssist(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(SkipBinauralSoundFieldAssist)))
            {
                ClfsDeviceManager.SkipBinauralSoundFieldAssist(ManagerBase.GetClfsSessionId(fittingSessionId));
            }
        }

        // Uses the same rule as CanDiscardGain: a manual gain change or a measurement on the side.
        public bool CanApplyGain(string fittingSessionId, StrictSide side)
        {
            LogMemberCall(fittingSessionId);
            return CanApplyOrDiscard(fittingSessionId, side);
        }

        // Marks the sides as not discarded, then applies gain. A successful apply commits and asks
        // listeners to requery instrument settings; a failed one rolls back, which also undoes the
        // discarded-sides change.
        public void ApplyGain(string fittingSessionId, StrictSide[] sides)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(ApplyGain)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                using (var dataTransaction = sessionContext.StartTransaction())
                {
                    sessionContext.SetDiscardedSidesParameter(sides, false);
                    if (sessionContext.ApplyGain(sides))
                    {
                        dataTransaction.Commit();
                        EventBroker.InstrumentSettingsRequerySuggested(fittingSessionId);
                    }
                    else
                    {
                        dataTransaction.Rollback();
                    }
                }
            }
        }

        public MeasurementMethod[] GetMeasurementMethods(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(GetMeasurementMethods)))
            {
                // The device measures in its two modes, on the ear and in the test box (the modes its
                // converter takes): each is offered once, as the method it reads as.
                var result = new[] { MeasurementMode.OnEar, MeasurementMode.TestBox }.Select(ClfsDeviceExtensions.ToMeasurementMethod).ToArray();
                // The array holds one method for each mode listed.
                return result;
            }
        }

        public bool CanDiscardGain(string fittingSessionId, StrictSide side)
        {
            LogMemberCall(fittingSessionId);
            return CanApplyOrDiscard(fittingSessionId, side);
        }

        // Mirrors ApplyGain. It marks the sides as discarded and commits with a settings requery
        // only when the discard succeeds, otherwise it rolls back.
        public void DiscardGain(string fittingSessionId, StrictSide[] sides)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(DiscardGain)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                using (var dataTransaction = sessionContext.StartTransaction())
                {
                    sessionContext.SetDiscardedSidesParameter(sides, true);
                    if (sessionContext.DiscardGain(sides))
                    {
                        dataTransaction.Commit();
                        EventBroker.InstrumentSettingsRequerySuggested(fittingSessionId);
                    }
                    else
                    {
                        dataTransaction.Rollback();
                    }
                }
            }
        }

        // Reads the audiograms from session storage unchanged.
        public Sideable<VerifitSpectrum[]> GetAudiograms(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(GetAudiograms)))
            {
                var result = CreateSessionDataContext(fittingSessionId).GetAudiograms();
                return result;
            }
        }

        // Combines live and stored measurement results for display, preferring live data on any
        // side that has it.
        public BusinessLogic.VerifitMeasurementResult[] GetMeasurementResult(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(GetMeasurementResult)))
            {
                var result = CreateSessionDataContext(fittingSessionId).GetMeasurementResults();
                var liveMeasurements = result.Live;
                var storedMeasurements = result.Stored;

                // When both lists are null, an empty array is returned.
                if (storedMeasurements == null && liveMeasurements == null)
                {
                    return Array.Empty<VerifitMeasurementResult>();
                }

                // Both lists pass through ConvertMpoLevels before they are compared and merged.
                liveMeasurements = VerifitMeasurementResultExtensions.ConvertMpoLevels(liveMeasurements);
                storedMeasurements = VerifitMeasurementResultExtensions.ConvertMpoLevels(storedMeasurements);

                // Some applications (scm) are slower at requesting data then others (verifit), and will thus request measurement data while the LIVE inputs are present.
                // Ensure that SCM does not see both LIVE and STORED inputs, since the livedata will be preferred, leaving out all but a single measured curve.
                if (storedMeasurements != null && liveMeasurements != null && liveMeasurements.Length > 0)
                {
                    Logging?.Debug("Measurement results contains both measured and live curves");
                    // Store sides with live input, and prefer these, since new data to be presented should override the stored data
                    var liveSides = liveMeasurements.Select(c => c.Side).Distinct().ToArray();
                    foreach (var side in liveSides)
                    {
                        // Each live item is changed in place. For example, a live Left Avg65
                        // result gets the stored Left Avg65 Stapes or Avg65 spectrum appended
                        // after its live curves.
                        foreach (var item in liveMeasurements.Where<VerifitMeasurementResult>((c) => c.Side == side))
                        {
                            // Collect live/measured curves
                            var updatedMeasurements = item.Measurements.ToList();
                            // Find matching stored measured result
                            var measurement = storedMeasurements.FirstOrDefault(c => c.Side == side && c.InputLevelKey == item.InputLevelKey)?.Measurements?.FirstOrDefault(x => x.SpectrumType == VerifitSpectrumType.Stapes || x.SpectrumType == VerifitSpectrumType.Avg65);
                            // The spectrum type 'Stapes' is always the primary spectrum for measured levels, so we always present the stored one if available, and otherwise the live curve.
                            if (measurement != null)
                            {
                                updatedMeasurements.Add(measurement);
                            }
                            item.Measurements = updatedMeasurements.ToArray();
                        }
                    }
                    // Merge the lists, and use the domain models from the live list in case of duplicates to ensure that the curves are presented
                    var mergedList = storedMeasurements.Where(c => !liveSides.Contains(c.Side)).Union(liveMeasurements);
                    // Stored results for sides with live data are dropped; stored results for
                    // other sides are kept alongside all the live results.
                    return mergedList.ToArray();
                }
                else if (storedMeasurements != null)
                {
                    Logging?.Debug("Measurement results contains only measured curves");
                    return storedMeasurements;
                }

                // Reached only when stored is null, and live is then non-null because the case
                // where both are null returned earlier. When live is empty but stored exists, the
                // branch above returned stored.
                Logging?.Debug("Measurement results contains only live curves");
                return liveMeasurements;
            }
        }

        // Asks the device to retry for this session.
        public void Retry(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(Retry)))
            {
                var internalSessionId = ManagerBase.GetClfsSessionId(fittingSessionId);
                ClfsDeviceManager.Retry(internalSessionId);
            }
        }

        // Reads the SII measurements from session storage unchanged.
        public BusinessLogic.SiiMeasurement[] GetSiiMeasurements(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);

            using (Sensor(nameof(GetSiiMeasurements)))
            {
                var result = CreateSessionDataContext(fittingSessionId).GetSiiData();
                return result;
            }
        }

        // Logs the data-collected event only when some side had gain applied. The closed event is
        // always logged, with whatever sides were applied.
        public void FinishVerifitLink(string fittingSessionId)
        {
            LogMemberCall(fittingSessionId);
            using (Sensor(nameof(FinishVerifitLink)))
            {
                var sessionContext = CreateSessionDataContext(fittingSessionId);
                var appliedSides = sessionContext.GetAppliedSides();

                LogVerifitDataCollectedEvents(fittingSessionId, appliedSides);
                
                AddUsageLogPoint(() => VerifitUsageLoggingEventFactory.CreateVerifitClosedEvent(fittingSessionId, appliedSides));
            }
        }

        #endregion IClfsManager members

        #region Help methods
        /// <summary>
        /// Represcribes the gain of the given sides based on the speechmapping target and
        /// notifies that the instrument settings changed when any gain unit was updated.
        /// </summary>
        private void ReprescribeHiGain(ISessionDataContext sessionDataContext, StrictSide[] sides)
        {
            using (var transaction = sessionDataContext.StartTransaction())
            {
                var sidesToUpdate = SpeechmappingReprescribe.GetReprescribedGainUnits(transaction.Session, sides);

                foreach (var gainUnit in sidesToUpdate)
                {
                    // Each unit is written into the transaction's session by side, program id and
                    // unit index, replacing the unit stored there.
                    transaction.Session.HISystemConfiguration.HIProdRegs.Value(gainUnit.Side)[gainUnit.ProgramId].ProgramUnits[gainUnit.Index] = gainUnit.Unit;
                }

                transaction.Commit();

                // Listeners are asked to requery only when at least one unit was actually written.
                if (sidesToUpdate.Any())
                {
                    EventBroker.InstrumentSettingsRequerySuggested(transaction.Session.SessionId);
                }
            }
        }

        // True when the side's temporary data marks a manual gain change, or when the side has a
        // measurement. Missing temporary data counts as no manual change.
        private bool CanApplyOrDiscard(string fittingSessionId, StrictSide side)
        {
            var sessionContext = CreateSessionDataContext(fittingSessionId);
            return sessionContext.GetTemporaryData(side)?.IsGainManuallyChanged == true
                || sessionContext.HasMeasurement(side);
        }

        // Returns true when connection data is missing or at least one side is connected. It
        // returns false only when the data exists and no side is connected.
        public bool IsInHisSimulationMode(string fittingSessionId)
        {
            var connectedInstruments = CreateSessionDataContext(fittingSessionId).ConnectedInstruments();
            if (connectedInstruments != null)
            {
                return connectedInstruments.SidesWhere(isConnected => isConnected).Any();
            }
            else
            {
                return true;
            }
        }

        // Collects the sides whose temporary data marks a manual gain change and clears that flag
        // as it goes. It expects temporary data to exist for every side given.
        private StrictSide[] GainHasBeenManuallyAdjustedOnSides(StrictSide[] sides, ISessionDataContext sessionDataContext)
        {
            var manuallyAdjustedSides = new List<StrictSide>(2);

            foreach (var side in sides)
            {
                var sideHasBeenManuallyAdjustedSide = sessionDataContext.GetTemporaryData(side);
                if (sideHasBeenManuallyAdjustedSide.IsGainManuallyChanged)
                {
                    manuallyAdjustedSides.Add(side);
                    sideHasBeenManuallyAdjustedSide.IsGainManuallyChanged = false;
                }
            }

            return manuallyAdjustedSides.ToArray();
        }

        //Unmute the selected instruments and wait for the call back
        private void UnmuteInstruments(string fittingSessionId, IEnumerable<StrictSide> sides)
        {
            // The event starts signalled, so with no sides WaitOne returns at once. Each side
            // resets it before its unmute request, and the wait ends at the first Set after the
            // last Reset, from whichever callback makes it. There is no timeout.
            var waitForUnMute = new AutoResetEvent(true);
            foreach (var side in sides)
            {
                waitForUnMute.Reset();
                ConnectionFacade.UnmuteInstrument(fittingSessionId, side, () => waitForUnMute.Set());
            }
            waitForUnMute.WaitOne();
        }

        // Keeps the order of the preferred levels from the session data, drops those the device
        // does not offer, and marks a level mandatory when it is in the automatic mandatory set.
        private Level[] GetAutomaticLevels(LevelClass[] allLevels, ISessionDataContext sessionDataContext)
        {
            return ClfsConfiguration.GetPreferredLevels(sessionDataContext.GetSessionData())
                .Where(l => allLevels.Any(c => c.Id == l))
                .Select(x => new Level
                {
                    Key = x.ToLevelName(),
                    IsMandatory = ClfsConfiguration.AutomaticMandatoryLevels.Contains(x)
                })               
                .ToArray();
        }

        // Builds the same filtered preferred list without mandatory marks, then appends a single
        // Mpo entry when the device offers at least one MPO measurement level.
        private Level[] GetManualLevels(LevelClass[] allLevels, ISessionDataContext sessionDataContext)
        {
            var result = ClfsConfiguration.GetPreferredLevels(sessionDataContext.GetSessionData())
                .Where(l => allLevels.Any(c => c.Id == l))
                .Select(l => new Level
                {
                    Key = l.ToLevelName()
                })
                .ToList();

            if (allLevels.Any(l => ClfsConfiguration.MpoMeasurementLevels.Contains(l.Id)))
            {
                result.Add(new Level { Key = "Mpo" });
            }

            return result.ToArray();
        }

        // Builds the report only when debug logging is on. Each part of the print data adds one
        // line per side, or a single line saying that part is missing.
        private void LogPrintData(BusinessLogic.VerifitPrintData result)
        {
            if (Logging?.IsDebugEnabled != true)
            {
                return;
            }

            if (result == null)
            {
                Logging.Debug("No print data available");
                return;
            }

            var debugData = new StringBuilder(Invariant($"CLFS print data. {Environment.NewLine}"));
            if (HasAny(result.AcousticOptions))
            {
                foreach (var side in result.AcousticOptions.StrictSides())
                {
                    var data = result.AcousticOptions.Value(side);
                    debugData.Append(Invariant($"Acoustics on {side} side: {string.Join(",", data.Select(c => $"{c.Name}={c.Value}"))} {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No acoustics found {Environment.NewLine}"));
            }

            if (HasAny(result.InstrumentData))
            {
                foreach (var side in result.InstrumentData.StrictSides())
                {
                    var data = result.InstrumentData.Value(side);
                    debugData.Append(Invariant($"Instrument on {side} side: Family={data.FamilyName}, Style={data.Style}, FittingLevel={data.FittingLevel}, Battery={data.BatterySize}, ProgramName={data.ProgramTemplateName}, Rationale={data.FittingSoftwareRationale}, SerialNumber={data.SerialNumber} {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No instrument data found {Environment.NewLine}"));
            }

            if (result.MeasurementResults?.Length > 0)
            {
                foreach (var item in result.MeasurementResults)
                {
                    debugData.Append(Invariant($"Measurement Side={item.Side}, InputLevel={item.InputLevelKey}, Slot={item.Slot}, Curves={string.Join(",", item.Measurements.Select(c => c.SpectrumType.ToString()))} {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No measurement results found {Environment.NewLine}"));
            }

            if (HasAny(result.MeasurementSetups))
            {
                foreach (var side in result.MeasurementSetups.StrictSides())
                {
                    var data = result.MeasurementSetups.Value(side);
                    debugData.Append(Invariant($"Measurement setup on {side} side: MeasurementDate={data.MeasurementDate}, Signal={data.MeasurementSignal}, Rationale={data.RemSystemRationale}, System={data.MeasurementSystem}, Mode={data.VerifitMode}  {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No measurement setup found {Environment.NewLine}"));
            }

            if (HasAny(result.RemFeatures))
            {
                foreach (var side in result.RemFeatures.StrictSides())
                {
                    var data = result.RemFeatures.Value(side);
                    debugData.Append(Invariant($"REM features: {string.Join(",", data.Select(c => $"{c.Name}={c.Value}"))} {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No REM features found {Environment.NewLine}"));
            }

            if (HasAny(result.VerifitRECDs))
            {
                foreach (var side in result.VerifitRECDs.StrictSides())
                {
                    var data = result.VerifitRECDs.Value(side);
                    debugData.Append(Invariant($"RECD on {side} side: Source={data.Source}, Earpiece={data.Earpiece}, RecdType={data.RecdType}, Data = {data.Spectrum} {Environment.NewLine}"));
                }
            }
            else
            {
                debugData.Append(Invariant($"No RECD found {Environment.NewLine}"));
            }

            Logging?.Debug(debugData.ToString);
        }

        // True when the input is non-null and holds a value for at least one side.
        private static bool HasAny<T>(Sideable<T> input) where T : class
        {
            return input != null && (input.HasSide(StrictSide.Left) || input.HasSide(StrictSide.Right));
        }

        // True only when a stored result on the side, at the given level, has an Avg65 spectrum
        // with at least one value. A stored result at that level whose Avg65 spectrum has no
        // values counts as no target.
        private bool HasAnyTarget(string fittingSessionId, StrictSide side, LevelId level)
        {
            var measurements = CreateSessionDataContext(fittingSessionId).GetMeasurementResults()?.Stored;
            if (measurements.IsNullOrEmpty())
            {
                return false;
            }
            var levelMeasurements = measurements.Where(c => c.Side == side
                && c.InputLevelKey == level.ToLevelName())
                .ToArray();

            if (levelMeasurements.Length == 0)
            {
                return false;
            }

            return levelMeasurements.Any(l => l.Measurements.Any(m => m.SpectrumType == VerifitSpectrumType.Avg65 && m.Spectrum.Values.Length > 0));
        }

        // With no applied sides no event is logged, and no further session context is created.
        private void LogVerifitDataCollectedEvents(string fittingSessionId, StrictSide[] appliedSides)
        {
            if (!appliedSides.Any())
            {
                return;
            }
            var sessionDataContext = CreateSessionDataContext(fittingSessionId);
            AddUsageLogPoint(() => VerifitUsageLoggingEventFactory.CreateVerifitDataCollectedEvent(fittingSessionId, sessionDataContext, appliedSides));
        }
        #endregion

        #region Common methods and props
        // CallerMemberName fills in the public method's name. This logs through this.Log() and
        // only when info logging is enabled.
        private void LogMemberCall(string fittingSessionId, [CallerMemberName] string callerName = null)
        {
            if (this.Log().IsInfoEnabled && callerName != null)
            {
                this.Log().Info($"{nameof(ClfsManager)}.{callerName} (session: {fittingSessionId})");
            }
        }

        // The logger is cast to ISensorLogging to create the sensor; callers dispose it in a using
        // block, so the sensor spans the body of that block.
        private IDisposable Sensor([CallerMemberName] string callerName = null)
        {
            return ((ISensorLogging)this.Log()).CreatePerformanceSensor(PerformanceSensorName, callerName);
        }
        #endregion
    }
}
