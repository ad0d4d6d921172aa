/*
 * Two volume-control on/off validations share VolumeControlOnOffValidationBase and differ only in
 * their Name and in whether a double push button trimmer action enables both sides automatically.
 * Each is exported both as ITrimmersValidation and under its own concrete type, so other
 * validators can import a specific one.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
    using Galmeria.Phoenix.Composition;

    [Export(
 new[] { typeof(ITrimmersValidation), typeof(VolumeControlOnOffTechnicalValidation), },
 IsSingleton = true)]
    internal class VolumeControlOnOffTechnicalValidation : VolumeControlOnOffValidationBase
    {
        [ImportingConstructor]
        public VolumeControlOnOffTechnicalValidation(
    ControlDirectionValidationHelper controlDirectionValidationHelper,
    BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper,
    [Instance(IsOptional = true)] ILogging<VolumeControlOnOffTechnicalValidation> logging = null)
    : base(controlDirectionValidationHelper, binauralProgramSwitchOnOffValidationHelper, logging)
        {
        }

        public override string Name => nameof(VolumeControlOnOffTechnicalValidation);

        // The technical variant never auto-enables both sides for double push buttons.
        protected override bool ShouldAutoEnableBothSidesForDoublePushButtons(TrimmerAction trimmerAction)
        {
            return false;
        }
    }

    /// <summary>
    /// TinnitusVolumeControlOnOffValidation imports this concrete type to call DisableTrimmers.
    /// </summary>
    [Export(
        new[] { typeof(ITrimmersValidation), typeof(VolumeControlOnOffValidation) },
        IsSingleton = true)]
    internal class VolumeControlOnOffValidation : VolumeControlOnOffValidationBase
    {
        [ImportingConstructor]
        public VolumeControlOnOffValidation(
            ControlDirectionValidationHelper controlDirectionValidationHelper,
            BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper,
            [Instance(IsOptional = true)] ILogging<VolumeControlOnOffValidation> logging = null) 
            : base(controlDirectionValidationHelper, binauralProgramSwitchOnOffValidationHelper, logging)
        {
        }

        public override string Name => nameof(VolumeControlOnOffValidation);

        // Both sides are auto-enabled only when the action's value equals TrimmerNames.Enable; any
        // other value leaves the sides as they are.
        protected override bool ShouldAutoEnableBothSidesForDoublePushButtons(TrimmerAction trimmerAction)
        {
            return trimmerAction.Value == TrimmerNames.Enable;
        }
    }
}
