/*
 * Reports a read-only maximum wearing time for one side and one program as a 1×1 matrix trimmer,
 * taking the value from the tinnitus engine. GetTrimmer needs both the side and the program slot
 * in the trimmer locator. It chooses the engine call by the locator's trimmer name and accepts
 * "MaxWearingTime" and "MaxWearingTimeMaxVC". Execute writes nothing and returns false, so changes
 * to these trimmers are not applied.
 */
using Syrora.MpConfig;
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class MaxWearingTimeTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        #region ITrimmerTransformation Members

        public string Name => "MaxWearingTimeTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        #region Get
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var side = GetSide(arguments);
            var programSlot = GetProgram(arguments);

            TrimmerDefinition definition = arguments.TrimmerDefinition;

            // Starts from the definition's prototype so the returned matrix keeps the definition's
            // settings, and then only its value is overwritten.
            var trimmerState = new TrimmerState { MatrixTrimmerValue = CreatePrototype(definition)};

            double maxWearingTime;
            // Side and program are validated before the name, so a missing side or program throws
            // even for an unsupported trimmer name.
            switch (arguments.TrimmerLocator.Name)
            {
                case "MaxWearingTime":
                    maxWearingTime = arguments.TinnitusEngine.GetMaxWearingTime(side, programSlot);
                    break;

                case "MaxWearingTimeMaxVC":
                    maxWearingTime = arguments.TinnitusEngine.GetMaxWearingTimeMaxVC(side, programSlot);
                    break;

                default:
                    throw new ArgumentException("Unsupported trimmer", nameof(arguments));
            }
            // The result is one row with one column holding the engine's value, for example
            // [[8.0]] when the engine returns 8.
            trimmerState.MatrixTrimmerValue.Value = new[] { new[] { maxWearingTime } };

            return trimmerState;
        }
        #endregion // Get

        #region Execute
        public bool Execute(TrimmerChangeArguments arguments)
        {
            return false;
        }
        #endregion // Execute

        #endregion // ITrimmerTransformation Members

        #region Utility methods
        /// <summary>
        /// Throws ArgumentException when the locator carries no program slot, so the caller learns
        /// which part of the arguments was missing.
        /// </summary>
        private static ProgramSlot GetProgram(TrimmerTransformationArguments arguments)
        {
            if (arguments.TrimmerLocator.ProgramSlot == null)
            {
                throw new ArgumentException("Program not specified", nameof(arguments));
            }

            return arguments.TrimmerLocator.ProgramSlot.Value;
        }

        /// <summary>
        /// Applies the same check to the side, and the resulting StrictSide goes straight to the
        /// engine calls.
        /// </summary>
        private static StrictSide GetSide(TrimmerTransformationArguments arguments)
        {
            if (arguments.TrimmerLocator.Side == null)
            {
                throw new ArgumentException("Side not specified", nameof(arguments));
            }

            return arguments.TrimmerLocator.Side.Value;
        }
        #endregion // Utility methods

        #region Constructors
        /// <summary>
        /// Both dependencies are passed unchanged to the base class.
        /// </summary>
        [ImportingConstructor]
        public MaxWearingTimeTransformation(IQueryVariabilityModel fvmModel,
            Lazy<ILegalizerEngine> legalizer)
                : base(fvmModel, legalizer) { }
        #endregion // Constructors
    }
}
