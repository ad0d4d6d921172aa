namespace Syrora.OneApp.Module.Troubleshooting.Core.Configuration;

/// <summary>
/// Whether the troubleshooting screens show the connection messages in their alert bar; the
/// troubleshooting flow sets it from the parameter it was started with.
/// </summary>
public interface ITroubleshootingAlertBarRunMode
{
    bool ShouldShowConnectionMessagesAlertBar { get; }
}
