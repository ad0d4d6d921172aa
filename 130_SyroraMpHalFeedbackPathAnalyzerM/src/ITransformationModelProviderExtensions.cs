/*
 * Adds a lookup to ITransformationModelProvider that tries constant names in order and returns the
 * first one the model defines for the given instrument.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;

using System;
using System.Collections.Generic;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    public static class ITransformationModelProviderExtensions
    {
        public static T GetFirstExistingConstant<T>(this ITransformationModelProvider transformationModelProvider, IReadOnlyDictionary<string, object> instrumentId, params string[] constantNames) {
            foreach (var constantName in constantNames) {
                if (transformationModelProvider.TryGetConstant<T>(constantName, instrumentId, out var actualLevel)) {
                    return actualLevel;
                }
            }
            // Reached when no name matches, including when no names are passed. The message lists
            // every name that was tried.
            throw new ArgumentException("The given constant name(s) where not found in the constants model! [" + String.Join(", ", constantNames) + "]");
        }
    }
}
