/*
 * Chooses the detection protocol implementation for a connection from the programming protocol
 * version it was given. It holds the connection details and collaborators needed to build any of
 * them.
 */
using System;

using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical.Command;

namespace Syrora.MpHal.Ninjago.Logical.Detection;

internal class DetectionProtocolFactory(
    string connectionId,
    string port,
    IMediumService mediumService,
    ProgrammingProtocolVersions programmingProtocolVersion,
    ProgrammingProtocol programmingProtocol,
    IHiidFactory hiidFactory,
    IHICommandEventFactoryProvider commandEventFactoryProvider
) : IDetectionProtocolFactory
{
    readonly string connectionId = connectionId;
    readonly string port = port;
    readonly IMediumService mediumService = mediumService;
    readonly ProgrammingProtocolVersions programmingProtocolVersion = programmingProtocolVersion;
    readonly ProgrammingProtocol programmingProtocol = programmingProtocol;
    readonly IHiidFactory hiidFactory = hiidFactory;
    readonly IHICommandEventFactoryProvider commandEventFactoryProvider = commandEventFactoryProvider;

    /// <summary>
    /// Each call builds a new instance. Only the Aurora and Utl protocols receive isWireless, the
    /// programming protocol and the HIID factory. Any enum value other than the three handled
    /// throws ArgumentException.
    /// </summary>
    public IDetectionProtocol Create(bool isWireless) =>
        programmingProtocolVersion switch
        {
            ProgrammingProtocolVersions.Unknown => new UnknownDetectionProtocol(),
            ProgrammingProtocolVersions.Aurora => new AuroraDetectionProtocol(connectionId, port, mediumService, programmingProtocol, hiidFactory, isWireless),
            ProgrammingProtocolVersions.Utl => new UtlDetectionProtocol(connectionId, port, mediumService, programmingProtocol, hiidFactory, commandEventFactoryProvider, isWireless),
            _ => throw new ArgumentException("Unknown programming protocol version"),
        };
}
