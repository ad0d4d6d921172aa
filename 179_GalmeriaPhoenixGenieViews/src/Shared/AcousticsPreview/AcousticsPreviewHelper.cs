/*
 * Turns an acoustics setup into display data for the acoustics a user can actually choose between.
 * Both methods apply the same filter and order and differ only in their output: plain value
 * strings, or label and value pairs.
 */
namespace Galmeria.Phoenix.GenieViews.Shared.AcousticsPreview;

using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.AcousticsPreview;

internal class AcousticsPreviewHelper
{
    /// <summary>
    /// Only these acoustic types are shown; any other type is filtered out even when several
    /// options exist for it.
    /// </summary>
    private static readonly AcousticType[] AcousticsPossibleToChange = new[] { AcousticType.Micmode, AcousticType.Noisereduction, AcousticType.SoundOverview };

    public static string[] PrepareSelectedAcousticOptions(AcousticsSetup? acousticsSetup, Func<string, string> resolveGenerationStrings)
    {
        // Keeps an option when its type is listed above and more than one possible option has that
        // type. If PossibleAcousticOptions is null, the count is null and the comparison is false,
        // so nothing is kept. For example, Micmode with two possible options stays, while
        // Noisereduction with one is dropped. Returns null when the setup or its nested acoustics
        // are null.
        return acousticsSetup?.Acoustics?.Acoustics?.Where(ao => AcousticsPossibleToChange.Contains(ao.AcousticType) && acousticsSetup.PossibleAcousticOptions?.Count(pao => pao.AcousticType == ao.AcousticType) > 1).OrderBy(ao => ao.AcousticType).Select(ao => resolveGenerationStrings($"String.{ao.Value}").GetString()).ToArray();
    }

    public static AcousticsPreviewData[]? PrepareAcousticsPreviewData(AcousticsSetup? acousticsSetup, Func<string, string> resolveGenerationStrings)
    {
        // The label key is built from the enum name and bypasses the resolver; only the value key
        // goes through resolveGenerationStrings.
        return acousticsSetup?.Acoustics?.Acoustics?.Where(ao => AcousticsPossibleToChange.Contains(ao.AcousticType) && acousticsSetup.PossibleAcousticOptions?.Count(pao => pao.AcousticType == ao.AcousticType) > 1).OrderBy(ao => ao.AcousticType).Select(ao => new AcousticsPreviewData { AcousticType = $"String.Acoustics.AcousticsType.{ao.AcousticType}.Label".GetString(), Value = resolveGenerationStrings($"String.{ao.Value}").GetString() }).ToArray();
    }
}
