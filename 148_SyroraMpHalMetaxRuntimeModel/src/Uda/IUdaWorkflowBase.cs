/*
 * Common workflow contract that exposes only the workflow name.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaWorkflowBase
    {
        string Name { get; }
    }
}
