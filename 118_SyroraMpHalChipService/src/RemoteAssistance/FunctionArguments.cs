namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Runtime.Serialization;

/// <summary>
/// Generic function argument
/// </summary>
[KnownType(typeof(ChipCommandFunctionArgument))]
[KnownType(typeof(BooleanFunctionArgument))]
[KnownType(typeof(StringFunctionArgument))]
[KnownType(typeof(IntFunctionArgument))]
[KnownType(typeof(ConnectionStateFunctionArgument))]
[KnownType(typeof(CommunicationStatesFunctionArgument))]
[KnownType(typeof(PortScanModeFunctionArgument))]
[KnownType(typeof(ScanningTypeFunctionArgument))]
[KnownType(typeof(ChipCommand))]
[KnownType(typeof(InstrumentDetailsFunctionArgument))]
[KnownType(typeof(MediumParametersFunctionArgument))]
[KnownType(typeof(ConnectionOptionFunctionArgument))]
[KnownType(typeof(SessionTypeFunctionArgument))]
[KnownType(typeof(ConnectionOptionsFunctionArgument))]
[KnownType(typeof(DisconnectOptionsFunctionArgument))]
[DataContract]
public class FunctionArgument
{
}

/// <summary>
/// Generic function argument
/// </summary>
/// <typeparam name="TValue">type of function argument</typeparam>
[DataContract]
public class FunctionArgument<TValue> : FunctionArgument
{
    /// <summary>
    /// Gets or sets the actual value.
    /// </summary>
    [DataMember]
    public TValue? Value { get; set; }
}

/// <summary>
/// Generic function argument specific for a chip command
/// </summary>
[DataContract]
public class ChipCommandFunctionArgument : FunctionArgument<ChipCommand>
{
}

/// <summary>
/// Generic function argument specific for a string value
/// </summary>
[DataContract]
public class StringFunctionArgument : FunctionArgument<string>
{
}

/// <summary>
/// Generic function argument specific for a integer value
/// </summary>
[DataContract]
public class IntFunctionArgument : FunctionArgument<int>
{
}

/// <summary>
/// Generic function argument specific for a bool value
/// </summary>
[DataContract]
public class BooleanFunctionArgument : FunctionArgument<bool>
{
}

/// <summary>
/// Generic function argument specific for a connection state.
/// </summary>
[DataContract]
public class ConnectionStateFunctionArgument : FunctionArgument<ConnectionState>
{
}

/// <summary>
/// Generic function argument specific for multiple connection states state.
/// </summary>
[DataContract]
public class CommunicationStatesFunctionArgument : FunctionArgument<CommunicationStates>
{
}

/// <summary>
/// Generic function argument specific for port scan mode state.
/// </summary>
[DataContract]
public class PortScanModeFunctionArgument : FunctionArgument<PortScanMode>
{
}

/// <summary>
/// DataMember argument specific for scanning type state.
/// </summary>
[DataContract]
public class ScanningTypeFunctionArgument : FunctionArgument<ScanningType>
{
}

/// <summary>
/// Generic function argument specific for instrument details.
/// </summary>
[DataContract]
public class InstrumentDetailsFunctionArgument : FunctionArgument<InstrumentDetails>
{
}

/// <summary>
/// Generic function argument specific for port medium parameters.
/// </summary>
[DataContract]
public class MediumParametersFunctionArgument : FunctionArgument<MediumParameters>
{
}

/// <summary>
/// Generic function argument specific for connect port parameters.
/// </summary>
[DataContract]
public class ConnectionOptionFunctionArgument : FunctionArgument<ConnectionOption>
{
}

/// <summary>
/// Generic function argument specific for connect port parameters.
/// </summary>
[DataContract]
public class SessionTypeFunctionArgument : FunctionArgument<SessionType>
{
}

/// <summary>
/// Generic function argument specific for connect port parameters.
/// </summary>
[DataContract]
public class ConnectionOptionsFunctionArgument : FunctionArgument<ConnectionOptions>
{
}

/// <summary>
/// Generic function argument specific for disconnect port parameters.
/// </summary>
[DataContract]
public class DisconnectOptionsFunctionArgument : FunctionArgument<DisconnectOptions>
{
}
