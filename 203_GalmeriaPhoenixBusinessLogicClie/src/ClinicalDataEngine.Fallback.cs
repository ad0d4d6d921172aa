using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

public partial class ClinicalDataEngine
{
    /// <summary>
    /// A rationale the instrument offers when the HCP's default is not available for it: for a
    /// child a pediatric one if the instrument has one, else the instrument's first rationale.
    /// </summary>
    private string? GetFallbackRationale(ClientData? clientData, HipcConfiguration instrumentKey)
    {
        var rationales = variabilityModel.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), "FVM.FittingRationale")?.ToArray() ?? [];
        if (IsChild(clientData))
        {
            var pediatric = rationales.FirstOrDefault(rationale => rationale.Contains("Paed") || rationale.Contains("Child"));
            if (pediatric != null)
            {
                return pediatric;
            }
        }

        return rationales.FirstOrDefault();
    }
}
