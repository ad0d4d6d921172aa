/*
 * Builds a ProgrammingProtocol for the connection, port and medium name fixed at construction. A
 * first switch on the upper-cased medium name creates the lower layer for the requested version:
 * an Aurora transport for PIF2/IIC or BLE, or a UTL adaptation over PIF2, a BLE GATT service or
 * SWD. A second switch wraps that layer in either AuroraProgrammingProtocol or
 * UtlProgrammingProtocol. Exactly one of the two layer variables is set for the version that
 * reaches the second switch.
 */
using System;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.BLE;
using Syrora.MpHal.Ninjago.Protocol.PIF2;
using Syrora.MpHal.Ninjago.Protocol.SWD;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logical;

public class ProgrammingProtocolFactory : IProgrammingProtocolFactory
{
	private readonly IMediumService mediumService;

	private readonly IHICommandEventFactoryProvider commandEventFactoryProvider;
	private readonly string protocol;
	private readonly string connectionId;
	private readonly string port;
	private readonly IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch;

	public ProgrammingProtocolFactory(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider, IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string protocol,
		string connectionId, string port)
	{
		// Only the medium service is checked for null; the other arguments are stored as given.
		this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
		this.commandEventFactoryProvider = commandEventFactoryProvider;
		this.protocol = protocol;
		this.connectionId = connectionId;
		this.port = port;
		this.utlMetadataHandlerSwitch = utlMetadataHandlerSwitch;
	}

	/// <summary>
	/// Aurora is the default version when the caller passes none.
	/// </summary>
	public ProgrammingProtocol Create(
		ProgrammingProtocolVersions programmingProtocolVersion = ProgrammingProtocolVersions.Aurora)
	{
		// Unknown is rejected before any medium objects are created.
		if (programmingProtocolVersion == ProgrammingProtocolVersions.Unknown)
			throw new InvalidOperationException("Unknown programming protocol version");
		ITransportProtocol transportProtocol = null;
		IUtlAdaptation utlAdaptation = null;
		// Matching is case-insensitive through invariant upper-casing, so "ble" selects the BLE
		// case.
		switch (protocol.ToUpperInvariant())
		{
			case "PIF":
				throw new NotSupportedException("The PIF protocol is not supported");
			// IIC falls through to the PIF2 path and shares its handling.
			case "IIC":
			case "PIF2":
				var pif2Protocol = new Pif2Protocol(mediumService, connectionId, port);
				switch (programmingProtocolVersion)
				{
					case ProgrammingProtocolVersions.Aurora:
						transportProtocol = new Pif2TransportProtocol(pif2Protocol);
						break;
					case ProgrammingProtocolVersions.Utl:
						utlAdaptation = new UtlAdaptation(new UtlPif2Medium(pif2Protocol, true, 500));
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(programmingProtocolVersion));
				}

				break;
			case "BLE":
				switch (programmingProtocolVersion)
				{
					case ProgrammingProtocolVersions.Aurora:
						IBleProtocol bleProtocol = new BleProtocol(mediumService, connectionId, port);
						transportProtocol = new BleTransportProtocol(bleProtocol);
						break;
					case ProgrammingProtocolVersions.Utl:
						// For UTL over BLE, a GATT service is created from the medium's Gatt and
						// wrapped as the UTL medium.
						var serviceConfigurationProvider = new UtlServiceConfigurationProvider();
						var service = new UtlServiceFactory()
							.Create(mediumService.Gatt, serviceConfigurationProvider, connectionId, port);
						utlAdaptation =
							new UtlAdaptation(new UtlGattMedium(service, mediumService.Gatt, connectionId, port));
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(programmingProtocolVersion));
				}

				break;
			case "SWD":
				//IIC to SWD connection only supports UTL protocol
				ISwdProtocol swdProtocol = new SwdProtocol(mediumService, connectionId, port);
				utlAdaptation = new UtlAdaptation(new UtlSwdMedium(swdProtocol, true, 500));
				// The version is forced to Utl, so an Aurora request over SWD still yields a
				// UtlProgrammingProtocol.
				programmingProtocolVersion = ProgrammingProtocolVersions.Utl;
				break;
			default:
				throw new InvalidOperationException("Unknown protocol: " + protocol);
		}

		switch (programmingProtocolVersion)
		{
			case ProgrammingProtocolVersions.Aurora:
				return new AuroraProgrammingProtocol(transportProtocol, mediumService, connectionId);
			case ProgrammingProtocolVersions.Utl:
				// The UTL stack is layered as adaptation, then UtlTransport, then
				// UtlMessageClient; the medium name is also passed on.
				return new UtlProgrammingProtocol(new UtlMessageClient(new UtlTransport(utlAdaptation)), mediumService,
					commandEventFactoryProvider, utlMetadataHandlerSwitch, connectionId, port, protocol);
			default:
				throw new ArgumentOutOfRangeException(nameof(programmingProtocolVersion), programmingProtocolVersion,
					null);
		}
	}
}
