/*
 * Declares decibels-full-scale conversion for one amplitude value, and for a whole float array.
 */
namespace Syrora.SoundStudio.SoundStatistics
{
    public interface IDeciBelFullScaleConverter
    {

        void ToDbfs(float[] amplitudeData);
        float ToDbfs(float amplitude);
    }
}
