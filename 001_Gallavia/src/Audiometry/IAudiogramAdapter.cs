/*
 * Contract for rendering a curve as a single text string.
 */
namespace Gallavia.Audiometry
{
    public interface IAudiogramAdapter
    {
        string generate(ICurve audiogram);
    }
}
