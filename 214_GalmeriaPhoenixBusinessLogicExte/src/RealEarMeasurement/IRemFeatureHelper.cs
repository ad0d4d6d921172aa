/*
 * Writes Rem trimmer features into session data. Configurable trimmers take a program slot and a
 * default setting; constant trimmers take neither.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    internal interface IRemFeatureHelper
    {
        void SetRemFeaturesForSetting(SessionData sessionData, ConfigurableRemTrimmer[] configurableRemTrimmers, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting);

        void SetConstantFeatures(SessionData sessionData, ConstantRemTrimmer[] constantRemTrimmers);
    }
}
