// Stand-in for WixToolset.BootstrapperApplicationApi: the arguments of the engine's events.
using System;

namespace WixToolset.BootstrapperApplicationApi
{
    public abstract class CancellableEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public sealed class CreateEventArgs : EventArgs
    {
        public CreateEventArgs(IEngine engine, IBootstrapperCommand command) { Engine = engine; Command = command; }
        public IEngine Engine { get; }
        public IBootstrapperCommand Command { get; }
    }

    public sealed class ShutdownEventArgs : EventArgs
    {
        public BOOTSTRAPPER_SHUTDOWN_ACTION Action { get; set; }
    }

    public sealed class DetectBeginEventArgs : CancellableEventArgs
    {
        public DetectBeginEventArgs(bool installed) { Installed = installed; }
        public bool Installed { get; }
    }

    public sealed class DetectRelatedBundleEventArgs : CancellableEventArgs
    {
        public DetectRelatedBundleEventArgs(string productCode, string bundleTag, string version, RelationType relationType)
        { ProductCode = productCode; BundleTag = bundleTag; Version = version; RelationType = relationType; }
        public string ProductCode { get; }
        public string BundleTag { get; }
        public string Version { get; }
        public RelationType RelationType { get; }
    }

    public sealed class DetectRelatedMsiPackageEventArgs : CancellableEventArgs
    {
        public DetectRelatedMsiPackageEventArgs(string packageId, string productCode, string version)
        { PackageId = packageId; ProductCode = productCode; Version = version; }
        public string PackageId { get; }
        public string ProductCode { get; }
        public string Version { get; }
    }

    public sealed class DetectPackageBeginEventArgs : CancellableEventArgs
    {
        public DetectPackageBeginEventArgs(string packageId) { PackageId = packageId; }
        public string PackageId { get; }
    }

    public sealed class DetectPackageCompleteEventArgs : EventArgs
    {
        public DetectPackageCompleteEventArgs(string packageId, int status, PackageState state) { PackageId = packageId; Status = status; State = state; }
        public string PackageId { get; }
        public int Status { get; }
        public PackageState State { get; }
    }

    public sealed class DetectCompleteEventArgs : EventArgs
    {
        public DetectCompleteEventArgs(int status) { Status = status; }
        public int Status { get; }
    }

    public sealed class PlanBeginEventArgs : CancellableEventArgs
    {
        public PlanBeginEventArgs(int packageCount) { PackageCount = packageCount; }
        public int PackageCount { get; }
    }

    public sealed class PlanRelatedBundleEventArgs : CancellableEventArgs
    {
        public PlanRelatedBundleEventArgs(string bundleId, RequestState state) { BundleId = bundleId; State = state; }
        public string BundleId { get; }
        public RequestState State { get; set; }
    }

    public sealed class PlanPackageBeginEventArgs : CancellableEventArgs
    {
        public PlanPackageBeginEventArgs(string packageId, PackageState currentState, RequestState state) { PackageId = packageId; CurrentState = currentState; State = state; }
        public string PackageId { get; }
        public PackageState CurrentState { get; }
        public RequestState State { get; set; }
    }

    public sealed class PlannedPackageEventArgs : EventArgs
    {
        public PlannedPackageEventArgs(string packageId, ActionState execute) { PackageId = packageId; Execute = execute; }
        public string PackageId { get; }
        public ActionState Execute { get; }
    }

    public sealed class PlanPackageCompleteEventArgs : EventArgs
    {
        public PlanPackageCompleteEventArgs(string packageId, int status, RequestState requested) { PackageId = packageId; Status = status; Requested = requested; }
        public string PackageId { get; }
        public int Status { get; }
        public RequestState Requested { get; }
    }

    public sealed class PlanCompleteEventArgs : EventArgs
    {
        public PlanCompleteEventArgs(int status) { Status = status; }
        public int Status { get; }
    }

    public sealed class ApplyBeginEventArgs : CancellableEventArgs
    {
        public ApplyBeginEventArgs(int phaseCount) { PhaseCount = phaseCount; }
        public int PhaseCount { get; }
    }

    public sealed class ApplyCompleteEventArgs : EventArgs
    {
        public ApplyCompleteEventArgs(int status, ApplyRestart restart) { Status = status; Restart = restart; }
        public int Status { get; }
        public ApplyRestart Restart { get; }
    }

    public sealed class CacheAcquireResolvingEventArgs : CancellableEventArgs
    {
        public CacheAcquireResolvingEventArgs(string packageOrContainerId, string payloadId, CacheResolveOperation action)
        { PackageOrContainerId = packageOrContainerId; PayloadId = payloadId; Action = action; }
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        /// <summary>
        /// This engine never reads a changed Action, so a handler cannot switch the operation to a
        /// download, as it can with the engine.
        /// </summary>
        public CacheResolveOperation Action { get; set; }
    }

    public sealed class CacheAcquireProgressEventArgs : CancellableEventArgs
    {
        public CacheAcquireProgressEventArgs(string packageOrContainerId, string payloadId, int overallPercentage)
        { PackageOrContainerId = packageOrContainerId; PayloadId = payloadId; OverallPercentage = overallPercentage; }
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int OverallPercentage { get; }
    }

    public sealed class CacheContainerOrPayloadVerifyProgressEventArgs : CancellableEventArgs
    {
        public CacheContainerOrPayloadVerifyProgressEventArgs(string packageOrContainerId, string payloadId, int overallPercentage)
        { PackageOrContainerId = packageOrContainerId; PayloadId = payloadId; OverallPercentage = overallPercentage; }
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int OverallPercentage { get; }
    }

    public sealed class CachePayloadExtractProgressEventArgs : CancellableEventArgs
    {
        public CachePayloadExtractProgressEventArgs(string containerId, string payloadId, int overallPercentage)
        { ContainerId = containerId; PayloadId = payloadId; OverallPercentage = overallPercentage; }
        public string ContainerId { get; }
        public string PayloadId { get; }
        public int OverallPercentage { get; }
    }

    public sealed class CacheVerifyProgressEventArgs : CancellableEventArgs
    {
        public CacheVerifyProgressEventArgs(string packageOrContainerId, string payloadId, int overallPercentage)
        { PackageOrContainerId = packageOrContainerId; PayloadId = payloadId; OverallPercentage = overallPercentage; }
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int OverallPercentage { get; }
    }

    public sealed class CacheVerifyCompleteEventArgs : EventArgs
    {
        public CacheVerifyCompleteEventArgs(string packageOrContainerId, string payloadId, int status)
        { PackageOrContainerId = packageOrContainerId; PayloadId = payloadId; Status = status; }
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int Status { get; }
        public BOOTSTRAPPER_CACHEVERIFYCOMPLETE_ACTION Action { get; set; }
    }

    public sealed class CachePackageCompleteEventArgs : EventArgs
    {
        public CachePackageCompleteEventArgs(string packageId, int status) { PackageId = packageId; Status = status; }
        public string PackageId { get; }
        public int Status { get; }
    }

    public sealed class CacheCompleteEventArgs : EventArgs
    {
        public CacheCompleteEventArgs(int status) { Status = status; }
        public int Status { get; }
    }

    public sealed class ExecutePackageBeginEventArgs : CancellableEventArgs
    {
        public ExecutePackageBeginEventArgs(string packageId, bool shouldExecute, ActionState action) { PackageId = packageId; ShouldExecute = shouldExecute; Action = action; }
        public string PackageId { get; }
        public bool ShouldExecute { get; }
        public ActionState Action { get; }
    }

    public sealed class ExecuteMsiMessageEventArgs : EventArgs
    {
        public ExecuteMsiMessageEventArgs(string packageId, InstallMessage messageType, string message, string[] data)
        { PackageId = packageId; MessageType = messageType; Message = message; Data = data; }
        public string PackageId { get; }
        public InstallMessage MessageType { get; }
        public string Message { get; }
        public string[] Data { get; }
        public Result Result { get; set; }
    }

    public sealed class ExecuteProgressEventArgs : CancellableEventArgs
    {
        public ExecuteProgressEventArgs(string packageId, int progressPercentage, int overallPercentage)
        { PackageId = packageId; ProgressPercentage = progressPercentage; OverallPercentage = overallPercentage; }
        public string PackageId { get; }
        public int ProgressPercentage { get; }
        public int OverallPercentage { get; }
    }

    public sealed class ExecutePackageCompleteEventArgs : EventArgs
    {
        public ExecutePackageCompleteEventArgs(string packageId, int status, ApplyRestart restart) { PackageId = packageId; Status = status; Restart = restart; }
        public string PackageId { get; }
        public int Status { get; }
        public ApplyRestart Restart { get; }
        public BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION Action { get; set; }
    }

    public sealed class ProgressEventArgs : CancellableEventArgs
    {
        public ProgressEventArgs(int progressPercentage, int overallPercentage) { ProgressPercentage = progressPercentage; OverallPercentage = overallPercentage; }
        public int ProgressPercentage { get; }
        public int OverallPercentage { get; }
    }
}
