/*
 * Computes upper and lower stimulus bound arrays for one side of a session.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    public interface IIsaBoundsCalculator
    {
        double[] CalculateUpperBound(SessionData session, StrictSide side);
        double[] CalculateLowerBound(SessionData session, StrictSide side);
    }
}
