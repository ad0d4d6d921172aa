/*
 * Converts HalFunctionPackage and HalControlPackage between their in-process and transfer forms.
 * The caller picks the function package version by calling ToDtoV1 or ToDtoV2. The version
 * provider passed in is only handed to FunctionArgumentConverter for each argument, so package
 * version and argument versions are chosen independently. Inbound, FromDtoV1 and FromDtoV2 decode
 * arguments without any provider, and a null package maps to null in every method.
 */
using System.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters;

/// <summary>
/// Maps the function and control packages exchanged with a remote-assistance peer to their transfer
/// objects and back; the version 2 function package differs from version 1 only in its error ids.
/// </summary>
internal static class HalPackageConverter
{
    /// <summary>
    /// Arguments are converted eagerly with ToArray, so an argument without a transfer object
    /// throws NotSupportedException while the package is built; a null argument list stays null and
    /// a null element becomes a null entry.
    /// </summary>
    public static HalFunctionPackageDTOv1 ToDtoV1(HalFunctionPackage package, IRemoteNegotiatedVersionProvider versionProvider)
    {
        return package is null
            ? null
            : new HalFunctionPackageDTOv1
            {
                TransportSessionId = package.TransportSessionId,
                MismatchingTransportSessionId = package.MismatchingTransportSessionId,
                Name = package.Name,
                Port = package.Port,
                OperationCanceledRemotely = package.OperationCanceledRemotely,
                ExceptionType = package.ExceptionType,
                CommunicationException = package.CommunicationException,
                ErrorId = package.ErrorId.ToDtoV1(),
                ExceptionMessage = package.ExceptionMessage,
                Arguments = package.Arguments?.Select(argument => FunctionArgumentConverter.ToDto(argument, versionProvider)).ToArray(),
                RemoteTraceId = package.RemoteTraceId,
                Trigger = package.Trigger,
            };
    }

    /// <summary>
    /// Any field added or renamed must be mirrored in ToDtoV1 and in both FromDto methods, as the
    /// four map the same field list by hand.
    /// </summary>
    public static HalFunctionPackageDTOv2 ToDtoV2(HalFunctionPackage package, IRemoteNegotiatedVersionProvider versionProvider)
    {
        return package is null
            ? null
            : new HalFunctionPackageDTOv2
            {
                TransportSessionId = package.TransportSessionId,
                MismatchingTransportSessionId = package.MismatchingTransportSessionId,
                Name = package.Name,
                Port = package.Port,
                OperationCanceledRemotely = package.OperationCanceledRemotely,
                ExceptionType = package.ExceptionType,
                CommunicationException = package.CommunicationException,
                ErrorId = package.ErrorId.ToDtoV2(),
                ExceptionMessage = package.ExceptionMessage,
                Arguments = package.Arguments?.Select(argument => FunctionArgumentConverter.ToDto(argument, versionProvider)).ToArray(),
                RemoteTraceId = package.RemoteTraceId,
                Trigger = package.Trigger,
            };
    }

    /// <summary>
    /// A missing ErrorId becomes the default value of the error id type instead of failing, so a
    /// package from a peer that omits it decodes as carrying that default.
    /// </summary>
    public static HalFunctionPackage FromDtoV1(HalFunctionPackageDTOv1 dto)
    {
        return dto is null
            ? null
            : new HalFunctionPackage
            {
                TransportSessionId = dto.TransportSessionId,
                MismatchingTransportSessionId = dto.MismatchingTransportSessionId,
                Name = dto.Name,
                Port = dto.Port,
                OperationCanceledRemotely = dto.OperationCanceledRemotely,
                ExceptionType = dto.ExceptionType,
                CommunicationException = dto.CommunicationException,
                ErrorId = dto.ErrorId?.FromDto() ?? default,
                ExceptionMessage = dto.ExceptionMessage,
                Arguments = dto.Arguments?.Select(FunctionArgumentConverter.FromDto).ToArray(),
                RemoteTraceId = dto.RemoteTraceId,
                Trigger = dto.Trigger,
            };
    }

    /// <summary>
    /// Decodes exactly like FromDtoV1; only the declared type of ErrorId differs, and arguments
    /// again need no version provider.
    /// </summary>
    public static HalFunctionPackage FromDtoV2(HalFunctionPackageDTOv2 dto)
    {
        return dto is null
            ? null
            : new HalFunctionPackage
            {
                TransportSessionId = dto.TransportSessionId,
                MismatchingTransportSessionId = dto.MismatchingTransportSessionId,
                Name = dto.Name,
                Port = dto.Port,
                OperationCanceledRemotely = dto.OperationCanceledRemotely,
                ExceptionType = dto.ExceptionType,
                CommunicationException = dto.CommunicationException,
                ErrorId = dto.ErrorId?.FromDto() ?? default,
                ExceptionMessage = dto.ExceptionMessage,
                Arguments = dto.Arguments?.Select(FunctionArgumentConverter.FromDto).ToArray(),
                RemoteTraceId = dto.RemoteTraceId,
                Trigger = dto.Trigger,
            };
    }

    /// <summary>
    /// Control packages have a single transfer form and are copied field for field: timestamp,
    /// transport session id and success flag.
    /// </summary>
    public static HalControlPackageDTOv1 ToDto(HalControlPackage package)
    {
        return package is null
            ? null
            : new HalControlPackageDTOv1
            {
                Timestamp = package.Timestamp,
                TransportSessionId = package.TransportSessionId,
                Success = package.Success,
            };
    }

    /// <summary>
    /// Inverse of ToDto(HalControlPackage) over the same three fields.
    /// </summary>
    public static HalControlPackage FromDto(HalControlPackageDTOv1 dto)
    {
        return dto is null
            ? null
            : new HalControlPackage
            {
                Timestamp = dto.Timestamp,
                TransportSessionId = dto.TransportSessionId,
                Success = dto.Success,
            };
    }
}
