/*
 * Computes acoustic option combinations and fitting levels by querying the HIPC model. It also
 * converts and compares acoustic options between the BusinessLogic types and the unqualified types
 * used here. BuildOptionsList gathers fitting levels through GetFittingLevels, which can widen
 * them with GetFilteredFittingLevels. It then expands each level into every combination of
 * earpiece, hook, tubing, vent and attachment method.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;

/// <summary>
/// Utilities type to provide common functions.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// Attachment methods are fetched once for the instrument and reused for every level, while
    /// earpieces are queried per fitting level. Each earpiece multiplies its own hooks, tubings and
    /// vents. For example, one level with one earpiece having 2 hooks, 1 tubing and 3 vents, plus 2
    /// attachment methods, gives 2×1×3×2 = 12 setups. An empty list at any step yields no setups
    /// for that earpiece.
    /// </summary>
    public static IList<OptionSetup> BuildOptionsList(HipcConfiguration hipcConfiguration, IQueryHipcModel hipcModel, bool getAllOptions = false)
    {
        var instrument = hipcConfiguration.ToHearingDeviceConfiguration();
        var attachmentMethods = hipcModel.GetAvailableAttachmentMethods(instrument);

        return
            (from fittingLevel in GetFittingLevels(hipcConfiguration, hipcModel, getAllOptions)
            from earpiece in hipcModel.GetAvailableAcoustics(instrument, fittingLevel).AvailableEarpieces
            from hook in earpiece.AvailableHooks
            from tubing in earpiece.AvailableTubings
            from vent in earpiece.AvailableVents
            from attachmentMethod in attachmentMethods
            select new OptionSetup
            {
                Earpiece = new AcousticOption { AcousticType = AcousticType.Earpiece, Value = earpiece.Earpiece },
                Hook = new AcousticOption { AcousticType = AcousticType.Hook, Value = hook },
                Tubing = new AcousticOption { AcousticType = AcousticType.Tubing, Value = tubing },
                Vent = new AcousticOption { AcousticType = AcousticType.Vent, Value = vent },
                Receiver = new AcousticOption { AcousticType = AcousticType.Receiver, Value = fittingLevel },
                AttachmentMethod = new AcousticOption { AcousticType = AcousticType.AttachmentMethod, Value = attachmentMethod },
            }).ToList();
    }

    /// <summary>
    /// With getAllOptions false, only the model's levels are used. Otherwise the style's levels are
    /// appended, and Distinct removes repeats while keeping first-seen order.
    /// </summary>
    private static IEnumerable<string> GetFittingLevels(HipcConfiguration hipcConfiguration, IQueryHipcModel hipcModel, bool getAllOptions)
    {
        var availableLevels = new List<string>();

        availableLevels.AddRange(hipcModel.GetAvailableFittingLevels(hipcConfiguration.ToHearingDeviceConfiguration()));

        if (getAllOptions)
        {
            availableLevels.AddRange(GetFilteredFittingLevels(hipcConfiguration, hipcModel));
        }

        return availableLevels.Distinct().ToArray();
    }

    public static string[] GetFilteredFittingLevels(HipcConfiguration hipcConfiguration, IQueryHipcModel? hipcModel)
    {
        // A null model yields no levels instead of throwing.
        if (hipcModel is null)
        {
            return Array.Empty<string>();
        }

        var allAvailableLevels = new List<string>();

        // The instrument tree is looked up by the configuration's product model and full release
        // package version.
        InstrumentsTree? instrument = hipcModel.GetAvailableInstruments(new VersionedModel
        {
            InternalInstrumentModel = hipcConfiguration.ProductModel(),
            ReleasePackageVersion = hipcConfiguration.ReleasePackageVersionFull(),
        });

        // SingleOrDefault gives null when no style matches and throws if more than one does.
        var level = instrument?.AvailableStyles.SingleOrDefault(p => p.Style == hipcConfiguration.Style());
        if (instrument == null || level == null)
        {
            // With a removable speaker, the model's levels for the configuration are returned
            // directly. Otherwise the method falls through and, with no style found, returns an
            // empty array.
            if (hipcConfiguration.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes")
            {
                return hipcModel.GetAvailableFittingLevels(hipcConfiguration.ToHearingDeviceConfiguration());
            }
        }

        if (level != null)
        {
            foreach (var platform in level.HardwarePlatforms)
            {
                // First throws if a platform has no "HIPC.FittingLevel" variation.
                var fittingLevelArray = platform.AvailableVariations.First(p => p.Variation == "HIPC.FittingLevel").AvailableVariants;

                // Variants already collected from earlier platforms are skipped, so the result is
                // a union of all platforms' levels in first-seen order.
                allAvailableLevels.AddRange(fittingLevelArray.Where(p => !allAvailableLevels.Contains(p)));
            }
        }

        return allAvailableLevels.ToArray();
    }

    /// <summary>
    /// Each acoustic type maps to the one of the same name, the receiver too, in either direction.
    /// </summary>
    public static AcousticType BusinessLogicAcousticTypeToAcousticType(Galmeria.Phoenix.BusinessLogic.AcousticType acousticType)
    {
        switch (acousticType)
        {
            case Galmeria.Phoenix.BusinessLogic.AcousticType.Hook:
                return AcousticType.Hook;
            case Galmeria.Phoenix.BusinessLogic.AcousticType.Earpiece:
                return AcousticType.Earpiece;
            case Galmeria.Phoenix.BusinessLogic.AcousticType.Tubing:
                return AcousticType.Tubing;
            case Galmeria.Phoenix.BusinessLogic.AcousticType.Vent:
                return AcousticType.Vent;
            case Galmeria.Phoenix.BusinessLogic.AcousticType.AttachmentMethod:
                return AcousticType.AttachmentMethod;
            case Galmeria.Phoenix.BusinessLogic.AcousticType.Receiver:
                return AcousticType.Receiver;
            default:
                throw new ArgumentOutOfRangeException("BusinessLogicAcousticTypeToAcousticType: Unknown acoustic type " + acousticType);
        }
    }

    public static Galmeria.Phoenix.BusinessLogic.AcousticType AcousticTypeToBusinessLogicAcousticType(AcousticType acousticType)
    {
        switch (acousticType)
        {
            case AcousticType.Hook:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.Hook;
            case AcousticType.Earpiece:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.Earpiece;
            case AcousticType.Tubing:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.Tubing;
            case AcousticType.Vent:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.Vent;
            case AcousticType.AttachmentMethod:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.AttachmentMethod;
            case AcousticType.Receiver:
                return Galmeria.Phoenix.BusinessLogic.AcousticType.Receiver;
            default:
                throw new ArgumentOutOfRangeException("AcousticTypeToBusinessLogicAcousticType: Unknown acoustic type " + acousticType);
        }
    }

    /// <summary>
    /// A null option converts to null. The value string is carried over unchanged, and only the
    /// type is mapped.
    /// </summary>
    public static AcousticOption? Convert(Galmeria.Phoenix.BusinessLogic.AcousticOption valueToConvert)
    {
        if (valueToConvert != null)
        {
            return new AcousticOption() { Value = valueToConvert.Value, AcousticType = BusinessLogicAcousticTypeToAcousticType(valueToConvert.AcousticType) };
        }

        return null;
    }

    public static Galmeria.Phoenix.BusinessLogic.AcousticOption? Convert(AcousticOption valueToConvert)
    {
        if (valueToConvert != null)
        {
            return new Galmeria.Phoenix.BusinessLogic.AcousticOption() { Value = valueToConvert.Value, AcousticType = AcousticTypeToBusinessLogicAcousticType(valueToConvert.AcousticType) };
        }

        return null;
    }

    public static bool AreEqual(Galmeria.Phoenix.BusinessLogic.AcousticOption? option1, AcousticOption? option2)
    {
        // Unlike the array overload, two nulls count as unequal here.
        if (option1 == null || option2 == null)
        {
            return false;
        }

        // The type of option2 is mapped into the BusinessLogic enum before comparing. Values are
        // compared with string Equals, which is case-sensitive.
        return AcousticTypeToBusinessLogicAcousticType(option2.AcousticType).Equals(option1.AcousticType) && option1.Value.Equals(option2.Value);
    }

    public static bool AreEqual(AcousticOption[]? options1, AcousticOption[]? options2)
    {
        if (options1 == null ||
            options2 == null)
        {
            // Two null arrays are equal, but exactly one null array is not.
            return options1 == options2;
        }

        if (options1.Length != options2.Length)
        {
            return false;
        }

        // Sorting both arrays by type, then value, makes the comparison order-independent, so
        // [Hook A, Vent B] equals [Vent B, Hook A]. Duplicates must still occur the same number of
        // times in both.
        var current1 = options1.OrderBy(p => p.AcousticType).ThenBy(p => p.Value);
        var current2 = options2.OrderBy(p => p.AcousticType).ThenBy(p => p.Value);

        // Paired elements are compared with the default equality of AcousticOption.
        return current1.SequenceEqual(current2);
    }
}
