/*
 * Three adaptation modes; Automatic is an alias with Auto's value zero.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
	internal enum Mode
	{
		Auto,
		Manual,
		Pause,
		Automatic = Auto,
	}
}
