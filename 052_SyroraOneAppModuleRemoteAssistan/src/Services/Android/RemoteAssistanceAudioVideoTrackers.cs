/*
 * Exposes the local user's and the remote party's audio and video state as boolean streams for a
 * remote assistance session. One 100 ms interval is shared by every property. Each tick re-reads
 * publisher flags, system permissions or the subscriber streams held by the Vonage service. The
 * remote stream is chosen once per tick and cached, so all Hcp properties see the same choice.
 * Each property emits only when its value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android;
using Android.Content.PM;
using Syrora.OneApp.Module.RemoteAssistance.Android;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using Microsoft.Maui.ApplicationModel;
using OpenTok.Android;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

public class RemoteAssistanceAudioVideoTrackers : IRemoteAssistanceAudioVideoTrackers
{
    private readonly TimeSpan _pollingInterval = TimeSpan.FromMilliseconds(100);
    private readonly IObservable<long> _polling;
    private readonly IObservable<Stream?> _hcpStream;

    private readonly PlatformVonageService _vonageService;

    public RemoteAssistanceAudioVideoTrackers(IVonageService vonageService)
    {
        // The cast requires the platform implementation; any other IVonageService makes the
        // constructor throw.
        _vonageService = (PlatformVonageService)vonageService;
        // Publish().AutoConnect() starts a single timer on the first subscription and shares it,
        // rather than running one timer per observer.
        _polling = Observable.Interval(_pollingInterval).Publish().AutoConnect();
        
        // The newest stream wins, and among equal creation times a stream carrying video or audio
        // comes first. FirstOrDefault yields null when there is no stream. Retry(1) resubscribes
        // once after an error, and Replay(1) gives the latest choice to late subscribers.
        _hcpStream = _polling
            .TrySelect(_ => _vonageService.Subscribers
                                          .TrySelect(otSubscriber => otSubscriber.Stream)
                                          .WithValue()
                                          .OrderByDescending(
                                              stream => stream.CreationTime,
                                              Comparer<Java.Util.Date>.Create(CompareDate))
                                          .ThenByDescending(
                                              stream => stream.HasVideo ||
                                                        stream.HasAudio) 
                                          .FirstOrDefault())
            .Retry(1).Replay(1)
            .AutoConnect();
    }

    public IObservable<bool> EuHasVideoStream =>
        _polling.Select(_ =>
                    _vonageService.PublisherKit?.PublishVideo == true)
                .DistinctUntilChanged();

    public IObservable<bool> EuHasVideoDisabled =>
        _polling.Select(
                    _ =>
                    {
                        // A null PackageManager counts as having a camera, since only an explicit
                        // false fails this check.
                        var hasVideoFeature =
                            Platform.AppContext.PackageManager?.HasSystemFeature(PackageManager.FeatureCamera) != false;
                        var hasPermission = Platform.AppContext.CheckSelfPermission(Manifest.Permission.Camera) ==
                                            Permission.Granted;
                        return !hasVideoFeature || !hasPermission;
                    })
                .DistinctUntilChanged();

    public IObservable<bool> EuHasAudioStream =>
        _polling.Select(_ =>
                    _vonageService.PublisherKit?.PublishAudio == true)
                .DistinctUntilChanged();
    
    public IObservable<bool> EuHasAudioDisabled =>
        _polling.Select(
                    _ => Platform.AppContext.CheckSelfPermission(Manifest.Permission.RecordAudio) == Permission.Denied)
                .DistinctUntilChanged();
    
    public IObservable<bool> HcpHasVideoStream =>
        _hcpStream
            .Select(stream => stream?.HasVideo == true)
            .DistinctUntilChanged();

    /// <summary>
    /// True only when a remote stream exists without video; with no stream, both this and
    /// HcpHasVideoStream report false.
    /// </summary>
    public IObservable<bool> HcpHasVideoStreamDisabled =>
        _hcpStream
            .Select(stream => stream?.HasVideo == false)
            .DistinctUntilChanged();
    
    public IObservable<string?> HcpStreamId =>
        _hcpStream
            .Select(stream => stream?.StreamId)
            .WhereNotNull()
            .DistinctUntilChanged();
    
    /// <summary>
    /// Null dates rank below any real date, e.g. (date, null) returns 1. Under the descending sort
    /// in the constructor, streams without a creation time are therefore picked last.
    /// </summary>
    private int CompareDate(Java.Util.Date? date1, Java.Util.Date? date2)
    {
        if (date1 != null && date2 != null)
        {
            return date1.CompareTo(date2);
        }

        if (date1 == null && date2 == null)
        {
            return 0;
        }

        if (date1 != null)
        {
            return 1;
        }

        return -1;
    }
}
