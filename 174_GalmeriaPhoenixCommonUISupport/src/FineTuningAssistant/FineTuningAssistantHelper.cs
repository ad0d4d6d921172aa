/*
 * Extension helpers used by the fine-tuning assistant for text and resource keys, for picking one
 * value out of a per-side Sideable, and for checking which sides are present. Several of them
 * rewrite resource-key strings, and two mutate or copy the FormattedText parameters of a Solution.
 */
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.CommonUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

public static class FineTuningAssistantHelper
{
    /// <summary>
    /// Returns the parameter unchanged unless isAdvancedNext is set. Otherwise the first mapping
    /// whose "from" occurs in it wins, and Replace changes every occurrence. Example: "X.Gain" with
    /// ("Gain","GainAdv") and advancedKey "Adv" gives "X.GainAdv"; a second call leaves it alone
    /// because it now contains "Adv".
    /// </summary>
    public static string ConvertToAdvancedNextKey(
        this string parameter,
        bool isAdvancedNext,
        List<(string from, string to)> resourceKeyMapping,
        string advancedKey)
    {
        if (!isAdvancedNext)
        {
            return parameter;
        }

        foreach (var (from, to) in resourceKeyMapping)
        {
            if (parameter.Contains(from) && !parameter.Contains(advancedKey))
            {
                return parameter.Replace(from, to);
            }
        }

        return parameter;
    }

    /// <summary>
    /// Rewrites parameters in place on the solution's own FormattedText objects. Only pairs of
    /// trimmer name and parameter found in the dictionary change; the rest stay as they are.
    /// </summary>
    public static void StringKeySubstitution(
        this Solution solution,
        IDictionary<(string, string), string> toolSubstitution,
        string trimmerName)
    {
        foreach (var formattedText in solution.TextIds)
        {
            foreach (var parameter in formattedText.Parameters)
            {
                if (toolSubstitution.ContainsKey((trimmerName, parameter.Parameter)))
                {
                    parameter.Parameter = toolSubstitution[(trimmerName, parameter.Parameter)];
                }
            }
        }
    }

    /// <summary>
    /// Prefers the first side whose IsEnabled is true, otherwise takes the first side. First throws
    /// if the Sideable yields no entries.
    /// </summary>
    public static Solution GetAny(this Sideable<Solution> solutions)
    {
        var allSolutions = solutions.AsEnumerable().ToList();

        if (allSolutions.Any(s => s.IsEnabled.HasValue && s.IsEnabled.Value))
        {
            return allSolutions.First(s => s.IsEnabled.HasValue && s.IsEnabled.Value);
        }
        else
        {
            return allSolutions.First();
        }
    }

    public static string GetAny(this Sideable<string> strings)
    {
        // Returns null when every side is null or empty.
        return strings.
            AsEnumerable().
            FirstOrDefault(s => !string.IsNullOrEmpty(s));
    }

    public static IEnumerable<FormattedText> AvailableTextIds(
        this Solution solution,
        IDictionary<string, string> businessLogicFeatureNameToUiStringResourceMapping)
    {
        // Removes the unavailable ids but keeps the order of TextIds and any duplicates. Because
        // the result is lazy, the KeyNotFoundException below is raised only when it is enumerated.
        var availableTextIds = solution.TextIds
            .Select(t => t.TextId)
            .Except(solution.UnavailableTextIds);

        return ConvertFeatureKeysToUiKeys(
            businessLogicFeatureNameToUiStringResourceMapping,
            solution.TextIds.Where(t => availableTextIds.Contains(t.TextId)));
    }

    private static IEnumerable<FormattedText> ConvertFeatureKeysToUiKeys(
        IDictionary<string, string> businessLogicFeatureNameToUiStringResourceMapping,
        IEnumerable<FormattedText> inputTexts)
    {
        return inputTexts.Select(inputText =>
        {
            // The parameter mapping is applied to the object that Clone returns, never to
            // inputText itself.
            var mappedText = inputText.Clone();
            foreach (var textId in mappedText.Parameters)
            {
                if (businessLogicFeatureNameToUiStringResourceMapping.TryGetValue(textId.Parameter, out var uiKeys))
                {
                    textId.Parameter = uiKeys;
                }
                else
                {
                    throw new KeyNotFoundException("The key given from BL \"" + textId.Parameter +
                        "\" was not found in the UI resource dictionary. It should be added in" +
                                                    " the branded solution implementation.");
                }
            }

            return mappedText;
        });
    }

    public static Sideable<T> ToSideable<T>(this IEnumerable<StrictSide> sides, T sideableContent)
    {
        var sideable = new Sideable<T>();
        // Every side gets the same content value; for a reference type all sides share one
        // instance.
        sides.ForEach(s => sideable.Assign(s, sideableContent));

        return sideable;
    }

    public static FormattedText HeaderText(this IEnumerable<FormattedText> formattedTexts)
    {
        // By convention the first text is the header and the rest are trimmer lines; First throws
        // on an empty sequence.
        return formattedTexts.First();
    }

    public static IEnumerable<FormattedText> TrimmerLines(this IEnumerable<FormattedText> formattedTexts)
    {
        return formattedTexts.Skip(1);
    }

    public static bool IsEmpty(this string str)
    {
        // Define "empty" in terms of null or empty only. Whitespace-only strings are always considered content/valid to display !!!!
        return string.IsNullOrEmpty(str);
    }

    public static string ExtendLabelWithUndoRedoParameters(
        this string basicLabelKey,
        int numberOfSettings)
    {
        // Example: "A.Label.B)" with 2 settings becomes "A.Label.UndoRedo.2.B)", then
        // "A.Label.UndoRedo.2.B", and finally "A.Label.UndoRedo.2.B.setting1.setting2)". A key
        // without ".Label." gets no tag, and 0 settings adds only the closing bracket.
        string undoRedoTag = $".Label.UndoRedo.{numberOfSettings}.";
        string undoRedoLabel = basicLabelKey.Replace(".Label.", undoRedoTag);

        undoRedoLabel = undoRedoLabel.TrimEnd(')'); // add another one, but must be last bracket char we remove

        for (int i = 1; i <= numberOfSettings; i++)
        {
            undoRedoLabel += $".setting{i}";
        }

        undoRedoLabel += ")";

        return undoRedoLabel;
    }

    internal static bool HasLeft(this StrictSide[] sides)
    {
        return sides.Any(s => s == StrictSide.Left);
    }

    internal static bool HasRight(this StrictSide[] sides)
    {
        return sides.Any(s => s == StrictSide.Right);
    }
}
