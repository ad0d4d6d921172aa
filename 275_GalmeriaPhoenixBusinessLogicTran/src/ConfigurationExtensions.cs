/*
 * Reads a typed constant for one instrument, trying the given names in order and returning the
 * first one the constants model holds; otherwise it throws.
 */
using System;

using Syrora.MpConfig;

using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Extenstion down configurations
/// <para>Copied from PC.</para>
/// </summary>
public static class ConfigurationExtensions
{
    internal static T GetFirstExistingConstant<T>(
        this IQueryConstantsModel constantsModel,
        HipcConfiguration instrumentId,
        params string[] constantNames)
    {
        foreach (string constantName in constantNames)
        {
            if (constantsModel.TryGetConstant<T>(constantName, instrumentId.ToHearingDeviceConfiguration(), out var result))
            {
                return result;
            }
        }

        // Reached when no name matched, including an empty name list; the message lists every name
        // tried.
        throw new ArgumentException(
            $"The given constant name(s) where not found in the constants model! " +
            $"[{string.Join(", ", constantNames)}]");
    }
}
