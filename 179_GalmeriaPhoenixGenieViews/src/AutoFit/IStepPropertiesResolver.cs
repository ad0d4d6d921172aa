/*
 * Declares one parameterless, result-less ResolveProperties operation; the interface is marked
 * ZENTATRAObsolete.
 */
namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [ZENTATRAObsolete]
    public interface IStepPropertiesResolver
    {
        void ResolveProperties();
    }
}
