/*
 * Adds an update-check menu and toolbar command that talks to a separate updater process over a
 * named pipe named after the brand. When the user flow becomes ready it sends a check-on-open
 * action, and the menu command sends a check-from-menu action. Each send connects asynchronously
 * and writes one length-prefixed string. The command is enabled only after some send has
 * connected; the connect continuation records this and refreshes the command.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.SoftwareUpdater 
{
  [Export(typeof(IPhoenixModule), IsSingleton = true)]
  public class SoftwareUpdaterIntegration : MenuAndToolBarCommandModule
  {
    private readonly Lazy<IAppConfiguration> appConfiguration;
    private UICommand checkForUpdateCommand;
    /// <summary>
    /// This is written from the connect continuation on a pool thread and read by the command's
    /// CanExecute, hence volatile. Nothing in this class sets it back to false.
    /// </summary>
    private volatile bool lastCheckSucceeded = false;

    private const string PipePostFix = "_SoftwareUpdater";
    private const string OnOpenAction = "CheckForUpdateOnOpen";
    private const string OnMenuAction = "CheckForUpdateFromMenu";
    /// <summary>
    /// Milliseconds allowed for the pipe connect before the connect task faults.
    /// </summary>
    private const int Timeout = 5000;

    [ImportingConstructor]
    public SoftwareUpdaterIntegration(Lazy<IViewController> viewController, 
      Lazy<IMenuAndToolBarCommandManager> commandManager,
      Lazy<IFittingSupport> fittingSupport, 
      Lazy<ISelectionSupport> selectionSupport,
      Lazy<IAppConfiguration> appConfiguration,
      IModuleSupport moduleSupport,
      [Instance(IsOptional = true)] Lazy<ILogging<SoftwareUpdaterIntegration>> logging = null)
      : base(viewController,
        commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
    {
      this.appConfiguration = appConfiguration;
    }

    public override void Initialize()
    {
      checkForUpdateCommand = CreateCommand("MenuAndToolBar.UpdateCheck", UpdateCheckFromMenuExecute, CanExecuteUpdateCheck, IsUpdateCheckAvailable);
      RegisterCommand(checkForUpdateCommand);
      SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady, EventThread.CalledOnAnyThread);
    }

    private void UpdateCheckFromMenuExecute()
    {
      SendAction(OnMenuAction, appConfiguration.Value.BrandName);
    }

    private bool CanExecuteUpdateCheck() => lastCheckSucceeded && CanExecute("MenuAndToolBar.UpdateCheck");

    private bool IsUpdateCheckAvailable() => IsAvailable("MenuAndToolBar.UpdateCheck");

    private void OnUserFlowReady(UserFlowReadyEvent e)
    {
      using (this.Log().CreatePerformanceSensor("EventHandler", nameof(UserFlowReadyEvent) + "+" + nameof(SoftwareUpdaterIntegration)))
      {
        if (e.IsReady)
        {
          SendAction(OnOpenAction, appConfiguration.Value.BrandName);
          // The refresh runs right after the send is started; the continuation refreshes again
          // once the connect has succeeded.
          checkForUpdateCommand.Refresh();
        }
      }
    }

    private void SendAction(string action, string pipeNamePrefix)
    {
      string pipeName = pipeNamePrefix + PipePostFix;
      // The pipe name is the brand name plus "_SoftwareUpdater", and the connection stays on the
      // local machine.
      NamedPipeClientStream pipeClient = new NamedPipeClientStream(pipeName);

      pipeClient.ConnectAsync(Timeout).ContinueWith(t =>
      {
        // A timed-out or failed connect skips the write, and the client is disposed in either
        // case.
        if (t.Status != TaskStatus.Faulted)
        {
          WriteString(pipeClient, action);
          lastCheckSucceeded = true;
          checkForUpdateCommand?.Refresh();
        }
        pipeClient.Dispose();
      });
    }

    private static void WriteString(System.IO.Stream ioStream, string outString)
    {
      if (outString == null)
      {
        return;
      }

      // Framing is two bytes of big-endian length followed by UTF-16 little-endian bytes, capped
      // at 65535. For example, "Go" gives 4 bytes, sent as 0x00 0x04 and then the data.
      byte[] outBuffer = new UnicodeEncoding().GetBytes(outString);
      int len = Math.Min(UInt16.MaxValue, outBuffer.Length);
      ioStream.WriteByte((byte)(len / 256));
      ioStream.WriteByte((byte)(len & 255));
      ioStream.Write(outBuffer, 0, len);
      ioStream.Flush();
    }
  }
}
