/*
 * Decides from a DemoUserChangedInput whether a demo instrument's user changed.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface INewDemoUserDetector
{
    bool HasUserChangedForDemoInstrument(DemoUserChangedInput input);
}
