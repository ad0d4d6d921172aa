namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus
{
	/// <summary>
	/// The helper depends on the arguments it is created with, so a new one is made for each set of
	/// trimmer arguments.
	/// </summary>
	internal interface ITinnitusLocalVolumeControlHelperFactory
    {
        /// <summary>
        /// Create a new instance of <see cref="ITinnitusLocalVolumeControlHelper"/>
        /// </summary>
        /// <param name="arguments"><see cref="TrimmerArgumentsBase"/>The trimmer transformation / validate arguments</param>
        /// <returns><see cref="ITinnitusLocalVolumeControlHelper"/></returns>
        ITinnitusLocalVolumeControlHelper Create(TrimmerArgumentsBase arguments);
    }
}
