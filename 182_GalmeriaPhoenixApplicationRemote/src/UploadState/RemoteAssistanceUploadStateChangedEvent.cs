/*
 * Event reporting a changed upload state, carrying whether upload can now be executed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState;

public class RemoteAssistanceUploadStateChangedEvent : PhoenixEvent<RemoteAssistanceUploadStateChangedEvent>
{
    public bool CanExecuteUpload { get; set; }
}
