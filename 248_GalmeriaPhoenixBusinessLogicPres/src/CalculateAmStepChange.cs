// Own code: ICalculateAmStepChange, which the adaptation manager imports and nothing implemented, written from
// its caller. The product's adaptation step sizes are not in the sources: every band changes by 1 dB per step.
using System;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(ICalculateAmStepChange), IsSingleton = true)]
    internal sealed class CalculateAmStepChange : ICalculateAmStepChange
    {
        private const double StepChange = 1;

        /// <summary>The gain change of one adaptation step, per kneepoint and band.</summary>
        public double[][] GetAMChange(IPrescribeContext prescribeContext, double[][] gainMap, InstrumentSelectionData instrument, ProgramId programId) =>
            gainMap.Select(row => row.Select(_ => StepChange).ToArray()).ToArray();

        /// <summary>A step never takes away more than the gain a band has.</summary>
        public double[][] GetLegalizedStepChange(IPrescribeContext prescribeContext, double[][] amChange, double[][] gainMap, double[][] kneepoints) =>
            amChange.Select((row, i) => row.Select((change, j) => Math.Min(change, Math.Max(0, gainMap[i][j]))).ToArray()).ToArray();
    }
}
