/*
 * Asks the speechmap to calculate targets for a stimulus, level and side, and checks the reply.
 * The constructor subscribes and sends the request. OnCalculateTargets stores the reply in Target
 * and signals the base class's wait. The caller then reads the outcome through
 * WaitForExecutionResult.
 */
using Gallavia.Speechmap;
using System.Linq;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class CalcTargetsAction : SpeechmapActionBase
    {
        /// <summary>
        /// The sides the reply must cover, derived once from the requested side.
        /// </summary>
        private readonly StrictSide[] sides;

        public IMeasurementResults Target { get; private set; }

        public CalcTargetsAction(ISpeechmap speechmap, IStimulus stimulus, ILevel level, ISide side)
            : base(speechmap)
        {
            sides = ClfsDataConverter.ToSide(side).ToStrictSides();

            speechmap.onCalculateTargets += OnCalculateTargets;
            speechmap.calculateTargets(stimulus, level, side);
        }

        private void OnCalculateTargets(object sender, IMeasurementResults e)
        {
            Target = e;
            executionResult = HasValidTarget(Target) ? new ExecutionResult { Value = ExecutionResultValue.Success } : new ExecutionResult { Value = ExecutionResultValue.TargetCalculationInvalid };

            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onCalculateTargets -= OnCalculateTargets;
            base.UnsubscribeEventHandlers();
        }

        /// <summary>
        /// Starts true, so a request that covers neither side passes. With Left and Right
        /// requested, 4 left points and null right targets give true and then true &amp; false =
        /// false. A null anywhere in a chain compares as false against zero.
        /// </summary>
        private bool HasValidTarget(IMeasurementResults target)
        {
            var isValidTarget = true;            
            if (sides.Contains(StrictSide.Left))
            {
                isValidTarget = target?.left_targets?.points?.Count > 0;
            }

            if (sides.Contains(StrictSide.Right))
            {
                isValidTarget &= target?.right_targets?.points?.Count > 0;
            }

            return isValidTarget;
        }
    }
}
