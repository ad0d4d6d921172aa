/*
 * Chooses the value set for the automatic phone program from the instrument's magnet detector and
 * telecoil capabilities.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class AutoPhoneProgramProgramValueSelector : IPossibleStringValuesSelector
{
    private const string MagnetDetectionCapability = "HIPC.MagnetDetector.Yes";
    private const string TelecoilCapability = "HIPC.Telecoil.Yes";

    public string Name => "AutoPhoneProgramProgramValueSelector";

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        // Capabilities are compared as exact variant strings, so any other value, including null,
        // counts as absent.
        var hasMagnetDetector = arguments.Instrument.MagnetDetector() == MagnetDetectionCapability;
        var hasTelecoil = arguments.Instrument.Telecoil() == TelecoilCapability;

        // Starts from the default set and then overrides it. Both capabilities give "TelecoilMic"
        // and a magnet detector alone gives "Mic". A telecoil without a magnet detector keeps the
        // default.
        var retValues = new StringTrimmerPossibleValues
        {
            PossibleValues = config.ValuesSet.Single(item => item.Id.Equals(config.DefaultStringValuesSetId)).Values
        };

        if (hasMagnetDetector && hasTelecoil)
        {
            retValues.PossibleValues = config.ValuesSet.Single(item => item.Id.Equals("TelecoilMic")).Values;
        }
        else if (hasMagnetDetector)
        {
            retValues.PossibleValues = config.ValuesSet.Single(item => item.Id.Equals("Mic")).Values;
        }

        return retValues;
    }
}
