/*
 * Creates the command that opens the sound studio, or returns an existing one.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface ISoundStudioIntegration
{
    UICommand CreateOrGetOpenSoundStudioCommand();
}
