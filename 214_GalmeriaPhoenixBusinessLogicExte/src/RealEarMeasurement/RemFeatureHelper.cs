/*
 * Builds and executes the trimmer actions that put REM-related trimmers into their default state
 * for a fitting session. SetRemFeaturesForSetting chooses each configurable trimmer's defaults
 * from the active REM default setting. A single default flagged as current value is restored from
 * the snapshot that ISnapshotHelper keeps in temporary session data. A single plain default
 * becomes actions through ITrimmerHelper. Several defaults are matched against each trimmer's
 * possible values. SetConstantFeatures applies each constant trimmer's fixed default on both
 * program slots, and both methods log and skip a failing trimmer so the others still reach the
 * single ExecuteActions call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.CompensationModeHandling;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;

[Export(typeof(IRemFeatureHelper), IsSingleton = true)]
internal class RemFeatureHelper : IRemFeatureHelper, ILoggable
{
    private readonly ITrimmerHelper trimmerHelper;
    private readonly ISnapshotHelper snapshotHelper;

    public ILogging? Logging { get; private set; }

    [ImportingConstructor]
    public RemFeatureHelper(ITrimmerHelper trimmerHelper, ISnapshotHelper snapshotHelper,
        [Instance(IsOptional = true)] ILogging<RemFeatureHelper> logging = null)
    {
        this.trimmerHelper = trimmerHelper;
        this.snapshotHelper = snapshotHelper;
        Logging = logging;
    }

    public void SetRemFeaturesForSetting(SessionData sessionData, ConfigurableRemTrimmer[] configurableRemTrimmers,
        ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting)
    {
        // The snapshot is read once for all trimmers; if it is null, every current-value trimmer
        // yields no actions because GetTrimmerCurrentValue logs and returns null.
        var snapshot = snapshotHelper.GetSnapshotOfRemTrimmersFromTemporarySessionData(sessionData);

        var trimmerActions = new List<TrimmerAction>();
        foreach (var configurableRemTrimmer in configurableRemTrimmers)
        {
            var defaults = GetDefaultsFromConfig(configurableRemTrimmer, defaultRemSetting);
            // A null result (setting not handled) and an empty default list are both logged and
            // skip only this trimmer.
            if (defaults.IsNullOrEmpty())
            {
                this.Log().Error($"REM: Can't read default values for {configurableRemTrimmer.TrimmerName}");
                continue;
            }

            TrimmerAction[] trimmers;
            // Case choice: defaults [{IsCurrentValue}] restore from the snapshot, defaults ["On"]
            // apply "On", and defaults ["On","Off"] go to the multiple-options matcher.
            if (defaults.Length == 1)
            {
                var trimmerDefaultValue = defaults[0];
                if (trimmerDefaultValue.IsCurrentValue)
                {
                    var trimmerPaths = trimmerHelper.GetTrimmerPaths(configurableRemTrimmer, programSlot, sessionData);
                    trimmers = SetCurrentValue(sessionData, snapshot, trimmerPaths);
                }
                else
                {
                    trimmers = GetTrimmerActions(sessionData, trimmerDefaultValue.Value,
                        configurableRemTrimmer, programSlot);
                }
            }
            else
            {
                trimmers =
                    SetDefaultValuesForMultipleOptions(configurableRemTrimmer, sessionData, programSlot, defaults);
            }

            // Helpers may return null or empty arrays; those add nothing.
            if (!trimmers.IsNullOrEmpty()) trimmerActions.AddRange(trimmers);
        }

        // All collected actions run in one call after the loop, even when the list is empty.
        trimmerHelper.ExecuteActions(sessionData, trimmerActions.ToArray());
    }

    public void SetConstantFeatures(SessionData sessionData, ConstantRemTrimmer[] constantRemTrimmers)
    {
        var trimmerActions = new List<TrimmerAction>();
        foreach (var constantTrimmer in constantRemTrimmers)
        {
            var trimmerDefaultValue = constantTrimmer.DefaultValue;
            // Constant features ignore the program slot and always target ProgramSlot.Both.
            var trimmers = GetTrimmerActions(sessionData, trimmerDefaultValue.Value, constantTrimmer,
                ProgramSlot.Both);

            if (!trimmers.IsNullOrEmpty()) trimmerActions.AddRange(trimmers);
        }

        trimmerHelper.ExecuteActions(sessionData, trimmerActions.ToArray());
    }

    /// <summary>
    /// Returns null after logging when the value is null or empty; otherwise the value and slot are
    /// passed through to the trimmer helper unchanged.
    /// </summary>
    private TrimmerAction[]? GetTrimmerActions(SessionData sessionData, string value, RemTrimmer remTrimmer,
        ProgramSlot programSlot)
    {
        if (string.IsNullOrEmpty(value))
        {
            this.Log().Error(
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Default value for {0} is null or empty", remTrimmer.TrimmerName));
            return null;
        }

        return trimmerHelper.GetTrimmerActions(sessionData, remTrimmer, value, programSlot);
    }

    /// <summary>
    /// For each trimmer in the slot, the first default in config order that the trimmer can take
    /// wins. With defaults ["A","B"] and possible values ["B","C"], the trimmer gets "B". Returns
    /// null when no trimmers are found.
    /// </summary>
    private TrimmerAction[]? SetDefaultValuesForMultipleOptions(ConfigurableRemTrimmer configurableRemTrimmer,
        SessionData sessionData,
        ProgramSlot programSlot, DefaultValue[] defaultValues)
    {
        var trimmers = trimmerHelper.GetTrimmers(sessionData, [configurableRemTrimmer], programSlot);
        if (trimmers == null || !trimmers.Any()) return null;

        var locatorValues = new Dictionary<TrimmerLocator, string>();
        foreach (var trimmer in trimmers)
        {
            var possibleValues = trimmer.PossibleValues;
            // Because && binds tighter than ||, a trimmer is skipped when its slot is null, or
            // when its slot differs from the requested one and the request is not Both.
            if (trimmer.Locator.ProgramSlot == null ||
                trimmer.Locator.ProgramSlot != programSlot &&
                programSlot != ProgramSlot.Both)
            {
                this.Log().Error(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Trimmer {0}.{1} has null program slot", trimmer.Locator.Unit, trimmer.Locator.Name));
                continue;
            }

            var defaultValue = defaultValues.FirstOrDefault(d => possibleValues.Contains(d.Value));
            // No default matches this trimmer's possible values, so only this trimmer is left
            // unchanged.
            if (defaultValue?.Value == null)
            {
                this.Log().Error(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Trimmer {0}.{1} doesn't have possible value that fit default REM setting requirement",
                    trimmer.Locator.Unit, trimmer.Locator.Name));
                continue;
            }

            // Locators must be distinct, since Dictionary.Add throws on a repeated key.
            locatorValues.Add(trimmer.Locator, defaultValue.Value);
        }

        return trimmerHelper.SetStringTrimmerValues(locatorValues);
    }

    /// <summary>
    /// Each path takes its value from the snapshot; paths that are missing there or hold an empty
    /// value are skipped rather than reset.
    /// </summary>
    private TrimmerAction[] SetCurrentValue(SessionData sessionData,
        RealEarMeasurementBinauralData? remTrimmersSnapshot, string[] trimmerPaths)
    {
        var trimmerActions = new List<TrimmerAction>();
        foreach (var trimmerPath in trimmerPaths)
        {
            var currentValue = GetTrimmerCurrentValue(remTrimmersSnapshot, trimmerPath);
            if (string.IsNullOrEmpty(currentValue)) continue;
            var trimmers = trimmerHelper.GetTrimmerActions(sessionData, trimmerPath, currentValue);
            if (!trimmers.IsNullOrEmpty()) trimmerActions.AddRange(trimmers);
        }

        return trimmerActions.ToArray();
    }

    private string? GetTrimmerCurrentValue(RealEarMeasurementBinauralData? remTrimmersSnapshot, string trimmerPath)
    {
        if (remTrimmersSnapshot == null)
        {
            this.Log().Error("REM: Trimmers snapshot is null!");
            return null;
        }

        // TryGetValue leaves currentValue null when the path was not captured, and the caller
        // treats that as skip.
        remTrimmersSnapshot.Trimmers.TryGetValue(trimmerPath, out var currentValue);
        return currentValue;
    }

    private static DefaultValue[]? GetDefaultsFromConfig(ConfigurableRemTrimmer configurableRemTrimmer,
        RealEarMeasurementDefaultSetting defaultRemSetting)
    {
        // AutoFit uses its own list when it is non-null and otherwise falls back to the Speech
        // list; Noise uses the Noise list; any other setting gives null.
        return defaultRemSetting switch
        {
            RealEarMeasurementDefaultSetting.AutoFit when configurableRemTrimmer.DefaultValuesAutoFit != null => configurableRemTrimmer
                .DefaultValuesAutoFit,
            RealEarMeasurementDefaultSetting.AutoFit or RealEarMeasurementDefaultSetting.Speech => configurableRemTrimmer.DefaultValuesSpeech,
            RealEarMeasurementDefaultSetting.Noise => configurableRemTrimmer.DefaultValuesNoise,
            _ => null
        };
    }
}
