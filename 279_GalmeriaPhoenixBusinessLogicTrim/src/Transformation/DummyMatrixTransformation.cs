/*
 * A dummy matrix trimmer. Reading returns a zero-filled matrix shaped by the prototype the base
 * class builds from the trimmer definition. Writing stores nothing and reports success, so a later
 * read again returns zeros.
 */
using System;
using System.Linq;
// using Syrora.MpConfig.Contracts;
using JetBrains.Annotations;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class DummyMatrixTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        #region Implementation of ITrimmerTransformation

        [ImportingConstructor]
        public DummyMatrixTransformation(
            IQueryVariabilityModel fvmModel,
            Lazy<ILegalizerEngine> legalizer)
            : base(fvmModel, legalizer)
        {
        }

        public string Name => "DummyMatrixTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.Dummy;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var result = new TrimmerState
            {
                
                MatrixTrimmerValue = this.CreatePrototype(arguments.TrimmerDefinition),
            };

            // Falls back to 16 frequencies and 3 levels when the prototype lacks those arrays,
            // which gives 3 rows of 16 zeros.
            var frequencies = result.MatrixTrimmerValue.Frequencies?.Length ?? 16;
            var levels = result.MatrixTrimmerValue.Levels?.Length ?? 3;

            // Rows are indexed by level and columns by frequency.
            result.MatrixTrimmerValue.Value = new double[levels][];
            for (int i = 0; i < levels; i++)
            {
                result.MatrixTrimmerValue.Value[i] = Enumerable.Repeat(0d, frequencies).ToArray();
            }
            
            return result;

        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Reports success without changing any state.
            return true;
        }
        #endregion
    }
}
