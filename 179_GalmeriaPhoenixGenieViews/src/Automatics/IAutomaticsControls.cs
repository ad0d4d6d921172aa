/*
 * Defines a factory that returns one IAutomaticsControl for each of six automatics features,
 * including noise reduction and feedback shield. Each control inherits IInitializing and reports
 * availability through IsAvailable.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.CommonUI.Support;

    public interface IAutomaticsControl : IInitializing
    {
        bool IsAvailable { get; }
    }

    public interface IAutomaticsControlsFactory
    {
        IAutomaticsControl GetBinauralNoiseManagement();
        IAutomaticsControl GetTransientNoiseReduction();
        IAutomaticsControl GetNewWindNoiseReduction();
        IAutomaticsControl GetBinauralBroadband();
        IAutomaticsControl GetSilencerControl();
        IAutomaticsControl GetFeedbackShieldBinaural();
    }
}
