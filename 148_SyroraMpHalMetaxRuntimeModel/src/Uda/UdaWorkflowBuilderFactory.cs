/*
 * Hands out a fresh, empty UdaWorkflowBuilder on each Create call.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public class UdaWorkflowBuilderFactory : IUdaBuilderFactory<IUdaWorkflow>
    {
        public IUdaBuilder<IUdaWorkflow> Create()
        {
            return new UdaWorkflowBuilder();
        }
    }
}
