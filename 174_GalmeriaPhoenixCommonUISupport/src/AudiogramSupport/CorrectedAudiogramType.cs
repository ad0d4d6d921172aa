/*
 * Names the corrected counterpart of each audiogram kind, with values 0 to 3.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public enum CorrectedAudiogramType
    {
        AcCorrected,
        BcCorrected,
        UclCorrected,
        InSituCorrected
    }
}
