/*
 * Stores the Verifit mode, rationale and stimulus as preferences under the Clfs category, one
 * element each, through a lazily resolved preference manager. Nothing is cached here: every getter
 * reads the store again and every setter writes straight through. As a result,
 * VerifitConfigurationFlow's repeated reads each reflect the latest saved value.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

[Export(new[] { typeof(IVerifitPreferenceManager) }, IsSingleton = true)]
internal class VerifitPreferenceManager : IVerifitPreferenceManager
{
    // Resolved on first use, not at construction.
    private readonly Lazy<IPreferenceManager> preferenceManager;
    // The measurement method is read and written as nullable, so an unset mode can come back as
    // null, which VerifitConfigurationFlow treats as not configured.
    private readonly PreferencePath measurementMethodPreferencePath = new() { Category = "Clfs", Element = "MeasurementMethod" };
    private readonly PreferencePath rationalePreferencePath = new() { Category = "Clfs", Element = "Rationale" };
    private readonly PreferencePath stimulusPreferencePath = new() { Category = "Clfs", Element = "Stimulus" };

    [ImportingConstructor]
    public VerifitPreferenceManager(Lazy<IPreferenceManager> preferenceManager)
    {
        this.preferenceManager = preferenceManager;
    }

    public MeasurementMethod? GetMeasurementMethod()
    {
        return preferenceManager.Value.GetPreference<MeasurementMethod?>(measurementMethodPreferencePath);
    }

    public void SetMeasurementMethod(MeasurementMethod? newValue)
    {
        preferenceManager.Value.SetPreference(measurementMethodPreferencePath, newValue);
    }

    public Rationale GetRationale()
    {
        return preferenceManager.Value.GetPreference<Rationale>(rationalePreferencePath);
    }

    public void SetRationale(Rationale newValue)
    {
        preferenceManager.Value.SetPreference(rationalePreferencePath, newValue);
    }

    public Stimulus GetStimulus()
    {
        return preferenceManager.Value.GetPreference<Stimulus>(stimulusPreferencePath);
    }

    public void SetStimulus(Stimulus newValue)
    {
        preferenceManager.Value.SetPreference(stimulusPreferencePath, newValue);
    }
}
