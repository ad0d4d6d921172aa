using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Builds the name an undo/redo action is stored under: the label key of the action (or the format key and its
    /// parameter keys), the sides it changed and, for program trimmers, the program(s) it changed. The parts are
    /// written "Key=Value" and joined by '|', so the undo/redo list can read them back for its label.
    /// </summary>
    public static class UndoRedoActionHelper
    {
        private const char PartSeparator = '|';
        private const char ValueSeparator = ',';

        public static string GetUndoRedoActionName(string actionLabelKey, StrictSide[] sides)
        {
            return GetUndoRedoActionName(actionLabelKey, null, sides);
        }

        public static string GetUndoRedoActionName(string actionLabelKey = null, string actionFormattingKey = null, IEnumerable<StrictSide> sides = null, params string[] parameters)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(actionLabelKey))
            {
                parts.Add("Label=" + actionLabelKey);
            }
            if (!string.IsNullOrEmpty(actionFormattingKey))
            {
                parts.Add("Format=" + actionFormattingKey);
            }
            if (parameters != null && parameters.Length > 0)
            {
                parts.Add("Parameters=" + string.Join(ValueSeparator, parameters));
            }
            if (sides != null && sides.Any())
            {
                parts.Add("Sides=" + string.Join(ValueSeparator, sides.Distinct().OrderBy(side => side)));
            }
            return string.Join(PartSeparator, parts);
        }

        /// <summary>The action changed the active program only.</summary>
        public static string ExtendWithProgramString(IProgramManager programManager, string actionName, string sessionId)
        {
            return actionName + PartSeparator + "Program=" + programManager.GetActiveProgram(sessionId);
        }

        /// <summary>The action changed a trimmer coupled across the programs: it names the active program and the others.</summary>
        public static string ExtendWithProgramsString(IProgramManager programManager, string actionName, string sessionId)
        {
            return actionName + PartSeparator + "Programs=" + programManager.GetActiveProgram(sessionId) + ValueSeparator + "*";
        }

        /// <summary>
        /// The sides part of a stored name as a side's name (179's UndoRedoCommands parses it into CommandSide): the one side
        /// named, "Both" for both; empty when the name holds no sides.
        /// </summary>
        public static string GetUndoRedoSidesString(string undoRedoActionName)
        {
            var sides = GetPart(undoRedoActionName, "Sides");
            if (string.IsNullOrEmpty(sides))
            {
                return string.Empty;
            }

            var names = sides.Split(ValueSeparator);
            return names.Length > 1 ? "Both" : names[0];
        }

        /// <summary>
        /// The label of a stored name in the current language (179's UndoRedoCommands' undo/redo entries): the label key's
        /// string, or the format key's string filled with the parameters' strings; a name without parts is itself the key. Unless
        /// <paramref name="removeActionNumber"/>, the program the action changed (its number, as stored) follows in brackets.
        /// </summary>
        public static string GetLocalizedUndoRedoString(string undoRedoActionName, bool removeActionNumber)
        {
            if (string.IsNullOrEmpty(undoRedoActionName) || !undoRedoActionName.Contains('='))
            {
                return undoRedoActionName?.GetString();
            }

            string label = GetPart(undoRedoActionName, "Label")?.GetString();
            string format = GetPart(undoRedoActionName, "Format");
            if (label == null && format != null)
            {
                var parameters = GetPart(undoRedoActionName, "Parameters")?.Split(ValueSeparator).Select(key => (object)key.GetString()).ToArray() ?? new object[0];
                label = string.Format(System.Globalization.CultureInfo.CurrentCulture, format.GetString(), parameters);
            }

            string program = GetPart(undoRedoActionName, "Program") ?? GetPart(undoRedoActionName, "Programs")?.Split(ValueSeparator)[0];
            return removeActionNumber || string.IsNullOrEmpty(program) ? label : label + " (" + program + ")";
        }

        private static string GetPart(string undoRedoActionName, string partName)
        {
            return undoRedoActionName?.Split(PartSeparator)
                .Where(part => part.StartsWith(partName + "=", System.StringComparison.Ordinal))
                .Select(part => part.Substring(partName.Length + 1))
                .FirstOrDefault();
        }
    }
}
