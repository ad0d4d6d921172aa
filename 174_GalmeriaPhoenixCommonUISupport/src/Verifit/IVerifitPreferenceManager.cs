using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

public interface IVerifitPreferenceManager
{
    /// <summary>
    /// The method is nullable and null means none has been chosen; rationale and stimulus always
    /// hold a value.
    /// </summary>
    public MeasurementMethod? GetMeasurementMethod();
    public void SetMeasurementMethod(MeasurementMethod? newValue);

    public Rationale GetRationale();
    public void SetRationale(Rationale newValue);

    public Stimulus GetStimulus();
    public void SetStimulus(Stimulus newValue);
}
