/*
 * Holds the immutable session data: a required remote assistance id and an optional negotiated
 * version. WithNegotiatedVersion returns a new instance with the same id instead of modifying this
 * one.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

using System;
using Galmeria.RemoteAssistance.CloudSessionInterface;

public class RemoteAssistanceSessionContext
{
   public RemoteAssistanceSessionContext(
      string remoteAssistanceId,
      RemoteAssistanceNegotiatedVersion? negotiatedVersion = null)
   {
      // A null id throws at once, so RemoteAssistanceId is never null.
      RemoteAssistanceId = remoteAssistanceId ?? throw new ArgumentNullException(nameof(remoteAssistanceId));
      NegotiatedVersion = negotiatedVersion;
   }

   public string RemoteAssistanceId { get; }

   public RemoteAssistanceNegotiatedVersion? NegotiatedVersion { get; }

   public override string ToString()
   {
      // Reports only the version fields, not the id; a null version prints empty values for
      // Action, BLVersion and HALVersion.
      return
         $"{nameof(NegotiatedVersion)}: ({nameof(NegotiatedVersion.Action)}: {NegotiatedVersion?.Action}, {nameof(NegotiatedVersion.BLVersion)}: {NegotiatedVersion?.BLVersion}, {nameof(NegotiatedVersion.HALVersion)}: {NegotiatedVersion?.HALVersion})";
   }

   public RemoteAssistanceSessionContext WithNegotiatedVersion(RemoteAssistanceNegotiatedVersion? negotiatedVersion)
   {
      return new RemoteAssistanceSessionContext(RemoteAssistanceId, negotiatedVersion);
   }
}
