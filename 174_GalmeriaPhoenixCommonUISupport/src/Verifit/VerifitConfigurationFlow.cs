/*
 * Holds the Verifit measurement setup (mode, rationale, stimulus and RECD source) for the current
 * fitting session and pushes it to the device through the Clfs manager. Mode, rationale and
 * stimulus live in the preference manager. The RECD source is kept only in memory: it is fetched
 * as the session default on first read and cleared when this session's device disconnects. Each
 * Save method writes only when the value changed, raises the matching Selected...Changed event and
 * marks the cache invalid. The flag clears only when a device configuration change is reported for
 * this session, which also raises ConfigurationFlowCompleted. SubscribeToEvents must be called for
 * that reset and for the disconnect handling.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

[Export(new[] { typeof(IVerifitConfigurationFlow) }, IsSingleton = true)]
public class VerifitConfigurationFlow : PhoenixLanguageAwareBase, IVerifitConfigurationFlow
{
    // Used by CurrentMode when no mode preference is stored; CanConfigureVerifit and IsSetupValid
    // read the preference directly and treat that case as not configured.
    private const MeasurementMethod DefaultMode = MeasurementMethod.OnEar;
    private readonly Lazy<IVerifitPreferenceManager> preferenceManager;
    private readonly Lazy<IClfsManager> clfsFitManager;
    private readonly Lazy<IVerifitStateManager> stateManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    // Each event starts with an empty handler, so it can be raised without a null check.
    public event EventHandler SelectedMeasurementModeChanged = (_, _) => { };
    public event EventHandler SelectedRationaleChanged = (_, _) => { };
    public event EventHandler SelectedStimulusChanged = (_, _) => { };
    public event EventHandler SelectedRECDSourceChanged = (_, _) => { };
    public event EventHandler ConfigurationFlowCompleted = (_, _) => { };

    public bool IsCacheInvalid => isCacheInvalid;

    public Stimulus CurrentStimulus => preferenceManager.Value.GetStimulus();
    public Rationale CurrentRationale => preferenceManager.Value.GetRationale();
    public MeasurementMethod CurrentMode => preferenceManager.Value.GetMeasurementMethod() ?? DefaultMode;
    // Cached after the first read. The default is looked up with the session id current at that
    // moment, and it is fetched again only after a disconnect clears it.
    public RECDSource CurrentRECDSource => currentRECDSource ??= clfsFitManager.Value.GetDefaultRECDSource(fittingSupport.Value.SessionId);

    [ImportingConstructor]
    public VerifitConfigurationFlow(Lazy<IClfsManager> clfsManager, Lazy<IVerifitStateManager> stateManager, Lazy<IVerifitPreferenceManager> preferenceManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport)
        : base(eventAggregator)
    {
        clfsFitManager = clfsManager;
        this.stateManager = stateManager;
        this.preferenceManager = preferenceManager;
        this.fittingSupport = fittingSupport;
    }

    public void InvalidateCache()
    {
        isCacheInvalid = true;
    }

    public void SubscribeToEvents()
    {
        SubscribeToEvent<DeviceConfigurationChangedEvent>(OnDeviceConfigurationChanged);
        SubscribeToEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);
    }
	
	public void UnsubscribeFromEvents()
    {
        UnsubscribeFromEvent<DeviceConfigurationChangedEvent>(OnDeviceConfigurationChanged);
        UnsubscribeFromEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);
    }

    public bool CanConfigureVerifit()
    {
        // Callers should check this before ConfigureVerifit, which reads the stored measurement
        // method with .Value and throws InvalidOperationException when it is null.
        return preferenceManager.Value.GetMeasurementMethod() != null &&
            preferenceManager.Value.GetRationale() != null &&
            preferenceManager.Value.GetStimulus() != null;
    }

    public void ConfigureVerifit(string sessionId)
    {
        VerifitConfiguration verifitConfiguration = new()
        {
            MeasurementMethod = preferenceManager.Value.GetMeasurementMethod().Value,
            Rationale = preferenceManager.Value.GetRationale(),
            RECDSource = CurrentRECDSource,
            Stimulus = preferenceManager.Value.GetStimulus(),
        };

        clfsFitManager.Value.SetDeviceSetup(sessionId, verifitConfiguration);
    }

    public void SaveMeasurementMethod(MeasurementMethod measurementMethod)
    {
        MeasurementMethod? previousMode = preferenceManager.Value.GetMeasurementMethod();
        // The state manager is updated on every call, even when the mode is unchanged; the
        // preference write and the event happen only on a change.
        stateManager.Value.SetMeasurementMethod(measurementMethod);

        if (previousMode == null || measurementMethod != previousMode)
        {
            preferenceManager.Value.SetMeasurementMethod(measurementMethod);
            SelectedMeasurementModeChanged(this, EventArgs.Empty);
            isCacheInvalid = true;
        }
    }

    public void SaveRationale(Rationale rationale)
    {
        Rationale previousRationale = preferenceManager.Value.GetRationale();

        // Compares by Key, so a rationale with the same Key but a different LocalizedName counts
        // as unchanged.
        if (previousRationale == null || previousRationale.Key != rationale.Key)
        {
            preferenceManager.Value.SetRationale(rationale);
            // Handlers run before isCacheInvalid is set, so they still see the earlier
            // IsCacheInvalid value.
            SelectedRationaleChanged(this, EventArgs.Empty);
            isCacheInvalid = true;
        }
    }

    public void SaveStimulus(Stimulus stimulus)
    {
        Stimulus previousStimulus = preferenceManager.Value.GetStimulus();

        if (previousStimulus == null || stimulus.Key != previousStimulus.Key)
        {
            preferenceManager.Value.SetStimulus(stimulus);
            SelectedStimulusChanged(this, EventArgs.Empty);
            isCacheInvalid = true;
        }
    }

    public void SaveRECDSource(RECDSource source)
    {
        // Reading CurrentRECDSource may first fetch and cache the session default, so passing a
        // source equal to that default causes no change and no event.
        if (source != CurrentRECDSource)
        {
            currentRECDSource = source;
            isCacheInvalid = true;
            SelectedRECDSourceChanged(this, EventArgs.Empty);
        }
    }

    public bool IsSetupValid(string sessionId)
    {
        Rationale currentRationale = preferenceManager.Value.GetRationale();
        if (currentRationale is null)
        {
            return false;
        }

        Rationale[] rationales = clfsFitManager.Value.GetRationales(sessionId);
        // Fails when the device offers no rationales, or none whose Key matches the stored one.
        if (rationales.IsNullOrEmpty() || rationales.All(c => c.Key != currentRationale.Key))
        {
            return false;
        }

        Stimulus signalType = preferenceManager.Value.GetStimulus();
        if (signalType is null)
        {
            return false;
        }

        MeasurementMethod? measurementMethod = preferenceManager.Value.GetMeasurementMethod();

        if (measurementMethod is null)
        {
            return false;
        }

        // Takes the stimulus list of the first entry for the stored mode; with no such entry the
        // list is null, which the check below treats as invalid.
        Stimulus[] currentSignalTypes = clfsFitManager.Value.GetMeasurementStimuli(sessionId)
            .FirstOrDefault(s => s.MeasurementMethod == measurementMethod)?.Stimulus;

        if (currentSignalTypes.IsNullOrEmpty() || currentSignalTypes.All(c => c.Key != signalType.Key))
        {
            return false;
        }

        return true;
    }

    private void OnDeviceConfigurationChanged(DeviceConfigurationChangedEvent e)
    {
        if (e.FittingSessionId == fittingSupport.Value.SessionId)
        {
            // ConfigurationFlowCompleted is raised while IsCacheInvalid still reads true; the flag
            // clears right after.
            ConfigurationFlowCompleted(this, EventArgs.Empty);
            isCacheInvalid = false;
        }
    }

    private void OnDeviceDisconnected(DeviceDisconnectedEvent e)
    {
        if (e.FittingSessionId == fittingSupport.Value.SessionId)
        {
            // Drops the cached RECD source, so the next read asks for the session default again.
            currentRECDSource = null;
        }
    }

    private bool isCacheInvalid = true;
    private RECDSource? currentRECDSource;
}
