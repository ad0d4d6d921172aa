/*
 * Reads the eight microphone equaliser band gains from the activated equalizer UTL service of each
 * hearing instrument and returns one array. ExecuteAsync fans the request out through the session
 * state. DispatchData picks out services of type EqualiserServiceV1V1, and GetInstrumentData
 * builds, runs and decodes one service operation per instrument. Each result is tagged with its
 * instrument's side so that one side can be preferred.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone.Utl;

public sealed class GetMicrophoneBandGainsUtlCommand(IMfDServiceManager serviceManager)
    : IGetMicrophoneBandGainsCommand
{
    private IMfDServiceManager _serviceManager = serviceManager;

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<int[]> ExecuteAsync(
        ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        var data = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer", DispatchData);

        // Each instrument yields a (side, gains) tuple, with null gains for non-equaliser
        // services. Left is preferred, then right, then an empty array. A missing side gives a
        // default tuple whose null Item2 lets the chain fall through.
        return data.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2
               ?? data.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2
               ?? Array.Empty<int>();
    }

    private async Task<(Side, int[]?)> DispatchData(
        string sessionId,
        IHearingInstrument hi,
        UtlService service)
    {
        switch (service)
        {
            case EqualiserServiceV1V1 equalizer:
                return await GetInstrumentData(sessionId, hi, equalizer);
            default:
                return (hi.Side, null);
        }
    }

    private async Task<(Side, int[]?)> GetInstrumentData(
        string sessionId,
        IHearingInstrument hi,
        EqualiserServiceV1V1 service)
    {
        var operation = _serviceManager.GetOperationDeclaration(service.GetMicrophoneBandGains, sessionId, hi.Port);
        var builder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

        builder.AddOperation(
            operation,
            new Dictionary<string, object>(),
            out var outputInfoOperation);

        var operationPackage = builder.Build();
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

        // The output entry keyed by service.Level holds the gains. If it is missing or is not a
        // uint array, eight zeros are used, so the returned array always has eight entries.
        var values = outputInfoOperation.Output.FirstOrDefault(d => d.Key == service.Level).Value as uint[] ??
                     new uint[8];

        var bandGains = new int[8];
        for (int i = 0; i < values.Length; i++)
        {
            // Each raw uint is cast to sbyte and then passed through ToByte before being stored.
            bandGains[i] = ((sbyte)values[i]).ToByte();
        }

        return (hi.Side, bandGains);
    }
}
