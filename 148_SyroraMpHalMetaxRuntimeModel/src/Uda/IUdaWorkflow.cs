/*
 * Extends the named workflow with its first step, its parameters and a lookup of steps by name.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaWorkflow : IUdaWorkflowBase
    {
        UdaStep FirstStep { get; }
        IEnumerable<UdaParameter> GetParameters();
        UdaStep GetStep(string name);
    }
}
