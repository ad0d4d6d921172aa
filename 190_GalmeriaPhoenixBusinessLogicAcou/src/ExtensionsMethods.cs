/*
 * Reads acoustic option values from an instrument key and writes them back, substituting the
 * ".None" placeholders from Constants when a value is absent. SetAcoustics uses GetValue to pick
 * five option values out of a configuration and has the HIPC model apply them to the instrument.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

using System;

/// <summary>
/// Extension methods to simplify handling of AcousticsManager types.
/// </summary>
internal static class ExtensionsMethods
{
    public static AcousticOption GetAcousticOption(this HipcConfiguration key, AcousticType acousticType)
    {
        // Each arm reads the key's own value for that type and falls back to its placeholder when
        // the accessor returns null. The Receiver value comes from the key's fitting level, and
        // any type outside the six listed throws.
        var value = acousticType switch
        {
            AcousticType.Earpiece => key.Earpiece() ?? Constants.UndefinedEarpiece.Value,
            AcousticType.Hook => key.Hook() ?? Constants.UndefinedHook.Value,
            AcousticType.Tubing => key.Tubing() ?? Constants.UndefinedTubing.Value,
            AcousticType.Vent => key.Vent() ?? Constants.UndefinedVent.Value,
            AcousticType.Receiver => key.FittingLevel() ?? Constants.UndefinedReceiver.Value,
            AcousticType.AttachmentMethod => key.AttachmentMethod() ?? Constants.UndefinedAttachmentMethod.Value,
            _ => throw new InvalidOperationException("GetAcousticOption: Unknown acoustic type " + acousticType),
        };
        return new AcousticOption { AcousticType = acousticType, Value = value };
    }

    public static string GetValue(this Galmeria.Phoenix.BusinessLogic.AcousticOption[] options, Galmeria.Phoenix.BusinessLogic.AcousticType type)
    {
        // Array.Find returns the first option of the requested type, so later duplicates are
        // ignored. When no option matches, it returns null.
        var option = Array.Find(options, o => o.AcousticType == type);

        if (option != null)
        {
            return option.Value;
        }
        else
        {
            // Only five types have a placeholder here, so an absent option of any other type,
            // Receiver included, throws.
            return type switch
            {
                Galmeria.Phoenix.BusinessLogic.AcousticType.Earpiece => Constants.UndefinedEarpiece.Value,
                Galmeria.Phoenix.BusinessLogic.AcousticType.Hook => Constants.UndefinedHook.Value,
                Galmeria.Phoenix.BusinessLogic.AcousticType.Tubing => Constants.UndefinedTubing.Value,
                Galmeria.Phoenix.BusinessLogic.AcousticType.Vent => Constants.UndefinedVent.Value,
                Galmeria.Phoenix.BusinessLogic.AcousticType.AttachmentMethod => Constants.UndefinedAttachmentMethod.Value,
                _ => throw new InvalidOperationException("GetValue: Unknown acoustic type " + type),
            };
        }
    }

    public static void SetAcoustics(this InstrumentSelectionData instrument, Syrora.MpConfig.IQueryHipcModel hipcModel, Galmeria.Phoenix.BusinessLogic.AcousticsConfiguration acoustics)
    {
        var key = instrument?.InstrumentKey;
        // A null instrument or key leaves the instrument untouched, including AcousticsVerified.
        if (key == null)
        {
            return;
        }

        var options = acoustics.AcousticOptions;
        // When options are null, the key's properties stay as they are, but the verified flag
        // below is still copied.
        if (options != null)
        {
            var earpiece = GetValue(options, Galmeria.Phoenix.BusinessLogic.AcousticType.Earpiece);
            var hook = GetValue(options, Galmeria.Phoenix.BusinessLogic.AcousticType.Hook);
            var vent = GetValue(options, Galmeria.Phoenix.BusinessLogic.AcousticType.Vent);
            var tubing = GetValue(options, Galmeria.Phoenix.BusinessLogic.AcousticType.Tubing);
            var attachmentMethod = GetValue(options, Galmeria.Phoenix.BusinessLogic.AcousticType.AttachmentMethod);

            // Only these five values reach the model, not the receiver. The model's result
            // replaces the key's whole Properties value.
            instrument.InstrumentKey.Properties = hipcModel.ApplyAcousticsToInstrument(key.ToHearingDeviceConfiguration(), earpiece, hook, vent, tubing, attachmentMethod).ToHipcConfiguration().Properties;
        }

        instrument.AcousticsVerified = acoustics.AcousticsVerified;
    }
}
