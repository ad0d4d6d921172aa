using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// The user instruction report module that provides overview views presenting user instructions on how to use the devices local controls.
/// </summary>
public abstract class UserInstructionReportModule : Module
{
    /// <summary>
    /// Abstract; concrete modules supply the module support and register the overview views.
    /// </summary>
    protected UserInstructionReportModule(IModuleSupport moduleSupport)
        : base(moduleSupport) { }
}
