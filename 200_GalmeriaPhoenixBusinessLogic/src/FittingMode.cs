/*
 * The enum's members take implicit values from 0 in declaration order. Pairs such as Initial and
 * InitialFit, or PreFitting and Prefitting, are separate members.
 */
namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The mode the fitting is done in.
/// </summary>
public enum FittingMode
{
    Adapt,
    AdjustmentOff,
    Adult,
    BiModal,
    Default,
    FineTuning,
    HIDeviceNotDetected,
    Initial,
    InitialFit,
    Modify,
    OfficeSession,
    Pediatric,
    Personalized,
    PersonalizedFit,
    Power,
    PreFitting,
    Prefitting,
    RealEar,
    Replicate,
    Represcription,
    Simulation,
    SpeedFit,
    User,
    Verification,
    Test,
}
