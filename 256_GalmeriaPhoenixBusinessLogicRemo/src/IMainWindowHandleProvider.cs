/*
 * Contract that exposes a native window handle to callers as a read-only IntPtr.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public interface IMainWindowHandleProvider {
    IntPtr MainWindowHandle { get; }
  }
}
