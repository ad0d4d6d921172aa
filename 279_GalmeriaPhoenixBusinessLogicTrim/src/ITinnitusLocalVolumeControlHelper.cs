using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	/// <summary>
	/// Reads and switches tinnitus local volume control per side; the validate and transformation
	/// overloads cover the same checks for the two argument kinds.
	/// </summary>
	internal interface ITinnitusLocalVolumeControlHelper
    {
        /// <summary>
        /// Set the tinnitus local volume control state.
        /// </summary>
        /// <param name="arguments">trimmer validate arguments</param>
        /// <param name="side">side to change the tinnitus state</param>
        /// <param name="state">tinnitus state, can be "On" or "Off"</param>
        /// <returns>true if the state is set</returns>
        bool SetTinnitusLocalVolumeControlState(TrimmerValidateArguments arguments, StrictSide side, string state);

        /// <summary>
        /// Set the tinnitus local volume control state.
        /// </summary>
        /// <param name="arguments">trimmer transformation arguments</param>
        /// <param name="side">side to change the tinnitus state</param>
        /// <param name="state">tinnitus state, can be "On" or "Off"</param>
        /// <returns>true if the state is set</returns>
        bool SetTinnitusLocalVolumeControlState(TrimmerTransformationArguments arguments, StrictSide side, string state);

        /// <summary>
        /// Update volume control resp. match volume to tinnitus level after a change in the tinnitus state.
        /// </summary>
        /// <param name="arguments">trimmer validate arguments</param>
        /// <param name="id">program id, the id of the program on which the tinnitus state should be changed</param>
        /// <param name="tinnitusState">tinnitus state, can be "On" or "Off"</param>
        bool UpdateVolumeControlAfterTinnitusStateChange(TrimmerValidateArguments arguments, ProgramId id, string tinnitusState);

        /// <summary>
        /// Check if Tinnitus Volume Control is enabled.
        /// </summary>
        /// <param name="arguments">trimmer validate arguments</param>
        /// <param name="side">side to check the tinnitus state</param>
        /// <returns>does the specific side have Tinnitus Volume Control enabled</returns>
        bool IsTinnitusLocalVolumeControlEnabled(TrimmerValidateArguments arguments, StrictSide side);

        /// <summary>
        /// Check if Tinnitus Volume Control is enabled.
        /// </summary>
        /// <param name="arguments">trimmer transformation arguments</param>
        /// <returns>does the specific side have Tinnitus Volume Control enabled</returns>
        bool IsTinnitusLocalVolumeControlEnabled(TrimmerTransformationArguments arguments);

        /// <summary>
        /// Check if Tinnitus Volume Control is enabled.
        /// </summary>
        /// <param name="arguments">trimmer transformation arguments</param>
        /// <param name="side">side to check the tinnitus state</param>
        /// <returns>does the specific side have Tinnitus Volume Control enabled</returns>
        bool IsTinnitusLocalVolumeControlEnabled(TrimmerTransformationArguments arguments, StrictSide side);

        /// <summary>
        /// Get correct local volume control prodregs
        /// </summary>
        /// <param name="arguments">trimmer transformation arguments.</param>
        /// <param name="side">side to check the tinnitus state</param>
        /// <returns>local volume control StringProdReg</returns>
        StringProdRegs TinnitusLocalVolumeControlProdRegs(TrimmerTransformationArguments arguments, StrictSide side);

        /// <summary>
        /// Get correct local volume control prodregs
        /// </summary>
        /// <param name="prodRegs">ProdRegs containing all program data to check for local volume control</param>
        /// <param name="programId">Active program id for getting program data</param>
        /// <returns>local volume control StringProdReg</returns>
        StringProdRegs TinnitusLocalVolumeControlProdRegs(HIProdRegs prodRegs, ProgramId programId);
    }
}
