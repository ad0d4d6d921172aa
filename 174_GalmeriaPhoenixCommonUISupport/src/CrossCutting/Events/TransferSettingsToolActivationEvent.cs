using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.Events;

/// <summary>
/// Holds a information that is used to communicate 
/// between transfer settings tool and api box.
/// </summary>
public class TransferSettingsToolActivationEvent : PhoenixEvent<TransferSettingsToolActivationEvent>
{
    /// <summary>
    /// Gets or sets a value indicating whether transfer settings tool is activated or not.
    /// </summary>
    public bool IsActivated { get; set; }
}
