/*
 * Keeps label trimmer text in memory, keyed by side, program slot and trimmer name, and never
 * touches prod regs. Reading returns the stored text, first adding an empty entry for a key it has
 * not seen. Writing overwrites the entry. Both methods throw ArgumentException for trimmer names
 * without "Label".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class DummyProgramLabelTransformation : ITrimmerTransformation
    {
        /// <summary>
        /// A plain Dictionary held by the singleton, so every caller shares these values for the
        /// life of the instance.
        /// </summary>
        private readonly Dictionary<string, string> dummyTrimmerValues = new Dictionary<string, string>();

        #region Implementation of ITrimmerTransformation

        public string Name => "DummyProgramLabelTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.Dummy;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // String.Contains is ordinal and case-sensitive, so "ProgramLabel" passes and
            // "programlabel" throws.
            if (!arguments.TrimmerDefinition.Trimmer.TrimmerName.Contains("Label"))
            {
                throw new ArgumentException("this transformation is only for label trimmers");
            }

            if (!dummyTrimmerValues.ContainsKey(GetKey(arguments.TrimmerDefinition)))
            {
                dummyTrimmerValues.Add(GetKey(arguments.TrimmerDefinition), String.Empty);
            }

            return arguments.CreateDefaultStringTrimmer(dummyTrimmerValues[GetKey(arguments.TrimmerDefinition)]);
        }

        private static string GetKey(TrimmerDefinition trimmerDefinition)
        {
            // Builds "{Side}.{ProgramSlot}.{TrimmerName}" with invariant formatting, giving each
            // side and slot its own value for the same trimmer.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", trimmerDefinition.Side, trimmerDefinition.ProgramSlot, trimmerDefinition.Trimmer.TrimmerName);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            if (!arguments.TrimmerDefinition.Trimmer.TrimmerName.Contains("Label"))
            {
                throw new ArgumentException("this transformation is only for label trimmers");
            }

            if (!dummyTrimmerValues.ContainsKey(GetKey(arguments.TrimmerDefinition)))
            {
                dummyTrimmerValues.Add(GetKey(arguments.TrimmerDefinition), arguments.TrimmerChangeAction.Value);
            }
            else
            {
                dummyTrimmerValues[GetKey(arguments.TrimmerDefinition)] = arguments.TrimmerChangeAction.Value;
            }

            // Returns true even when the stored text was already equal.
            return true;
        }

        #endregion
    }
}
