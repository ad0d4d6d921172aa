/*
 * Two marker interfaces that add no members to IExplicitTransformer but give these two
 * transformers types of their own.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Transformers
{
    public interface INoiseSuppressionTransformer : IExplicitTransformer
    {
    }

    public interface IDynamicAmplificationControlTransformer : IExplicitTransformer
    {
    }
}
