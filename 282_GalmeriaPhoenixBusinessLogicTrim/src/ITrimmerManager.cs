/*
 * WCF service contract for reading and changing the trimmers of a fitting session, where every
 * call takes the session id first. Lookups take string queries and return trimmers, matrix
 * trimmers, metadata or prescribed values. Changes go through the one-way Modify calls.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager;

[ServiceContract]
public interface ITrimmerManager
{
    [OperationContract]
    [SkipQueue]
    string[] QueryTrimmerPaths(string fittingSessionId, string query);

    [OperationContract]
    [SkipQueue]
    Trimmer[] GetTrimmers(string fittingSessionId, string[] queries);

    /// <summary>
    /// Being one-way, the caller gets no reply or fault back and cannot tell when the change has
    /// been applied.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void ModifyTrimmer(string fittingSessionId, Trimmer[] trimmers);

    [OperationContract]
    [SkipQueue]
    MatrixTrimmer[] GetMatrixTrimmers(string fittingSessionId, string[] queries);

    /// <summary>
    /// This generic overload has no OperationContract, so it is not part of the service contract
    /// and only in-process callers can use it.
    /// </summary>
    [SkipQueue]
    MatrixTrimmer<T>[] GetMatrixTrimmers<T>(string fittingSessionId, string[] queries) where T : TrimmerPropertiesBase;

    [OperationContract(IsOneWay = true)]
    void ModifyMatrixTrimmer(string fittingSessionId, MatrixTrimmerDelta[] deltas);

    /// <summary>
    /// Gets the mapping of the trimmer values to the metadata of the trimmers.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    TrimmerMetaData[] GetTrimmerMetaData(string fittingSessionId, string[] queries);

    [OperationContract]
    [SkipQueue]
    Trimmer[] GetPrescribedTrimmers(string fittingSessionId, string[] queries);

    [OperationContract]
    [SkipQueue]
    MatrixTrimmer[] GetPrescribedMatrixTrimmers(string fittingSessionId, string[] queries);

    /// <summary>
    /// The result is wrapped in Sideable rather than returned as a plain array.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    Sideable<Trimmer[]> GetIncompatibleTrimmers(string fittingSessionId);

    [OperationContract]
    [SkipQueue]
    Sideable<MatrixTrimmer[]> GetIncompatibleMatrixTrimmers(string fittingSessionId);
}
