using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// Publishes the toolbox entries shown for the current program.
/// </summary>
public interface IToolboxTracker : IObservable<IEnumerable<ToolboxItem>>
{
}
