using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Strategy for one modifier mode of the feedback limit trimmer. CalcPossibleDeltaSteps fills
    /// the session data that CreatePossibleStateValues then reads, so it should be called first.
    /// </summary>
    internal interface IModifierStrategy
    {
        /// <summary>
        /// Identifies which strategy kind this implementation handles.
        /// </summary>
        FeedbackLimitProgramData.ModifierStrategies ModifierStrategies { get; }

        /// <summary>
        /// calculate the possible deltasteps and determine the middle delta step
        /// with given input arguments
        /// </summary>
        /// <param name="session">configuration data for the session</param>
        /// <param name="reducedGain">reducedGain that is used to calculate the delta steps</param>
        void CalcPossibleDeltaSteps(FeedbackLimitProgramData session, MatrixDoubleProdRegs reducedGain);

        /// <summary>
        /// get the states the trimmer should have
        /// with a given session configuration
        /// </summary>
        /// <param name="sessionData">the configuration of the session</param>
        /// <returns>returns a list of available states</returns>
        string[] CreatePossibleStateValues(FeedbackLimitProgramData sessionData);

        /// <summary>
        /// executes a requested change to the trimmer
        /// </summary>
        /// <param name="arg">wrapper for the config parameters and the prod regs</param>
        /// <returns>bool if requested change was successfull or not</returns>
        bool DoStateChange(TrimmerChangeArguments arg);
    }
}
