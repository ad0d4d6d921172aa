/*
 * Declares a factory that yields builders, which assemble a result of type T from parsed XML
 * nodes: header information from the root, then inputs, outputs and locals, then one Add call for
 * each step kind, covering tasks, actions, assignments, returns, jumps, loops, branches and
 * throws. BuildOutput returns the T.
 */
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    /// <summary>
    /// Both interfaces are covariant in T, so a factory or builder of a derived type can be used
    /// where one of its base type is expected.
    /// </summary>
    public interface IUdaBuilderFactory<out T>
    {
        IUdaBuilder<T> Create();
    }

    public interface IUdaBuilder<out T>
    {
        void AddHeaderInfo(UdaXmlRoot rootNode);
        void AddInput(InputXmlNode inputNode);
        void AddOutput(OutputXmlNode outputNode);
        void AddLocal(LocalXmlNode localNode);
        void AddFunctionTask(StepXmlNode stepNode);
        void AddProtocolTask(StepXmlNode stepNode);
        void AddWorkflowTask(StepXmlNode stepNode);
        void AddAction(StepXmlNode stepNode);
        T BuildOutput();
        void AddAssignValue(StepXmlNode stepNode);
        void AddAssignSource(StepXmlNode stepNode);
        void AddReturn(StepXmlNode stepNode);
        void AddDo(StepXmlNode stepNode);
        void AddGoto(StepXmlNode stepNode);
        void AddProceed(StepXmlNode stepNode);
        void AddNone(StepXmlNode stepNode);
        void AddIncrease(StepXmlNode stepNode);
        void AddDecrease(StepXmlNode stepNode);
        void AddThrow(StepXmlNode stepNode);
        void AddIf(StepXmlNode stepNode);
        void AddElseIf(StepXmlNode stepNode);
        void AddElse(StepXmlNode stepNode);
        void AddWhile(StepXmlNode stepNode);
        void AddFor(StepXmlNode stepNode);
        void AddBreak(StepXmlNode stepNode);
        void AddContinue(StepXmlNode stepNode);
    }
}
