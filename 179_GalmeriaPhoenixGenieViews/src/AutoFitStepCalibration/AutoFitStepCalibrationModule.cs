/*
 * Registers the view for the AutoFit calibration step under one fixed name in "MainRegion",
 * picking between two view classes by a feature toggle. Both variants share the same view model,
 * so only the presentation differs.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepCalibration;

[Export( typeof( IPhoenixModule ), IsSingleton = true )]
public class AutoFitStepCalibrationModule : Module
{
    [ImportingConstructor]
    public AutoFitStepCalibrationModule( IModuleSupport moduleSupport )
        : base( moduleSupport )
    {
    }

    public override void Initialize()
    {
        // Name and region match in both branches, so code that resolves
        // "AutoFitStepCalibrationView" does not depend on which variant is registered.
        if( IsFeatureEnabled( Configuration.FeatureToggles.FeatureName.AutoFitCalibrationBinauralMeasurements ) )
        {
            RegisterViewFactory<AutoFitStepCalibrationView, AutoFitStepCalibrationViewModel>( "AutoFitStepCalibrationView", "MainRegion" );
        }
        else
        {
            RegisterViewFactory<AutoFitStepCalibrationOldView, AutoFitStepCalibrationViewModel>( "AutoFitStepCalibrationView", "MainRegion" );
        }
    }
}
