/*
 * Provides the installation identifier as a Guid.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstallationId;

public interface IRemoteAssistanceInstallationIdProvider
{
    Guid GetInstallationId();
}
