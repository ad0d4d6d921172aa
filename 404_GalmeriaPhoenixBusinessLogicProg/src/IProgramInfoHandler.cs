namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
	/// <summary>
	/// Keeps the program information of the product registers in step with the session.
	/// </summary>
	public interface IProgramInfoHandler
	{
		/// <summary>
		/// Brings the tinnitus state of the programs in line with the product registers.
		/// </summary>
		void SynchronizeTinnitusState(HIProdRegs prodRegs);
	}
}
