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
    }
}
