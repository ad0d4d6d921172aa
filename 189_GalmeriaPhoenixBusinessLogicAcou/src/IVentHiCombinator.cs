using Phx = Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    public interface IVentHiCombinator
    {
        /// <summary>
        /// Position unaware vent-HI combination.
        /// 
        /// Pass in values as in hearing instrument P-REF, combines them using electrical addition 
        /// and returns the result as values in hearing instrument P-REF.
        /// </summary>
        Phx.AcousticalSignal CalculateForward(Phx.AcousticalSignal ventSignal, Phx.AcousticalSignal hiSignal);
        /// <summary>
        /// Position unaware vent-HI combination.
        /// 
        /// Pass in an HI output value in P-Ear, reverses the combination process using electrical subtraction 
        /// and returns the result as HI P-REF.
        /// </summary>
        Phx.AcousticalSignal CalculateReverse(Phx.AcousticalSignal ventSignal, Phx.AcousticalSignal outputSignal);
    }
}
