/*
 * Runs a scan for programming media. Start and Abort control the scan, and IsDetecting reports
 * whether it is running. Events report the start, errors, media found, an abort and completion,
 * and carry the devices found where relevant.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IMediumFullScanSupport
{
    void Start();

    void Abort();

    bool IsDetecting { get; }

    event EventHandler DetectionStarted;

    event EventHandler<MediumDetectionErrorInfo> DetectionError;

    event EventHandler<ProgrammingMediumDevice[]> MediumDetected;
    event EventHandler DetectionAborted;

    event EventHandler<ProgrammingMediumDevice[]> DetectionCompleted;
}
