// Stand-in for the video call SDK (the Vonage/OpenTok SDK is Android-only and its video service cannot be had here): an in-process video room per session id, no camera, microphone or audio device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DryIoc;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services;

namespace VonageVideoStandIn
{
    /// <summary>A published stream in a video room: whose it is and whether it carries audio and video.</summary>
    public sealed class VideoStream
    {
        public VideoStream(string streamId) => StreamId = streamId;

        public string StreamId { get; }

        public bool HasAudio { get; set; }

        public bool HasVideo { get; set; }
    }

    /// <summary>The publishing end of one participant: the stream it publishes.</summary>
    public sealed class VideoPublisher
    {
        public VideoPublisher(VideoStream stream) => Stream = stream;

        public VideoStream Stream { get; }
    }

    /// <summary>The receiving end of another participant's stream.</summary>
    public sealed class VideoSubscriber : IDisposable
    {
        public VideoSubscriber(VideoStream stream) => Stream = stream;

        public VideoStream Stream { get; private set; }

        public void Dispose() => Stream = null;
    }

    /// <summary>
    /// One participant's connection to a video room. Connecting publishes its stream to the room and
    /// subscribes to the streams the others publish; the room tells every participant when streams
    /// come and go.
    /// </summary>
    public sealed class VideoSession : IDisposable
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<VideoSession, VideoStream>> Rooms = new();

        public VideoSession(string apiKey, string sessionId)
        {
            ApiKey = apiKey;
            SessionId = sessionId;
        }

        public string ApiKey { get; }

        public string SessionId { get; }

        public bool IsConnected { get; private set; }

        public event Action StreamsChanged;

        /// <summary>Joins the room; fails without a token.</summary>
        public bool Connect(string token, VideoStream ownStream)
        {
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            Rooms.GetOrAdd(SessionId, _ => new ConcurrentDictionary<VideoSession, VideoStream>())[this] = ownStream;
            IsConnected = true;
            NotifyRoom();
            return true;
        }

        public IReadOnlyList<VideoStream> OtherStreams() =>
            Rooms.TryGetValue(SessionId, out var room) ? room.Where(pair => pair.Key != this).Select(pair => pair.Value).ToList() : new List<VideoStream>();

        public void Disconnect()
        {
            if (IsConnected && Rooms.TryGetValue(SessionId, out var room))
            {
                room.TryRemove(this, out _);
                IsConnected = false;
                NotifyRoom();
            }
        }

        public void Dispose() => Disconnect();

        private void NotifyRoom()
        {
            if (!Rooms.TryGetValue(SessionId, out var room))
            {
                return;
            }

            foreach (var member in room.Keys.Append(this).Distinct())
            {
                member.StreamsChanged?.Invoke();
            }
        }
    }

    /// <summary>
    /// The app's video service on the stand-in video room: the wearer's stream carries audio and video
    /// as permitted and switched; the professional's streams arrive as subscribers.
    /// </summary>
    public sealed class StandInVonageService : BaseVonageService<VideoSession, VideoSubscriber, VideoPublisher>
    {
        private bool _isVideoSubscriptionEnabled = true;
        private bool _isAudioSubscriptionEnabled = true;

        public override bool IsVideoPublishingEnabled
        {
            get => PublisherKit?.Stream.HasVideo == true;
            set => Publish(stream => stream.HasVideo = value && HasCameraPermission);
        }

        public override bool IsAudioPublishingEnabled
        {
            get => PublisherKit?.Stream.HasAudio == true;
            set => Publish(stream => stream.HasAudio = value && HasAudioPermission);
        }

        public override bool IsVideoSubscriptionEnabled
        {
            get => _isVideoSubscriptionEnabled;
            set => _isVideoSubscriptionEnabled = value;
        }

        public override bool IsAudioSubscriptionEnabled
        {
            get => _isAudioSubscriptionEnabled;
            set => _isAudioSubscriptionEnabled = value;
        }

        protected override VideoSession CreateSession() => new(ApiKey, SessionId);

        protected override void SubscribeToSession()
        {
            Session.StreamsChanged += OnStreamsChanged;
        }

        protected override bool ConnectSession()
        {
            PublisherKit = new VideoPublisher(new VideoStream(Guid.NewGuid().ToString("N"))
            {
                HasAudio = HasAudioPermission,
                HasVideo = HasCameraPermission,
            });
            IsPublishingStarted = true;
            PublisherUpdateSubject.OnNext(Unit.Default);
            return Session.Connect(UserToken, PublisherKit.Stream);
        }

        protected override void DisconnectSession(VideoSession session)
        {
            session.StreamsChanged -= OnStreamsChanged;
            session.Disconnect();
        }

        protected override void ClearSubscriber(VideoSubscriber subscriber) => subscriber.Dispose();

        protected override void ClearPublisher() => PublisherKit = null;

        private void Publish(Action<VideoStream> change)
        {
            if (PublisherKit != null)
            {
                change(PublisherKit.Stream);
                PublisherUpdateSubject.OnNext(Unit.Default);
            }
        }

        private void OnStreamsChanged()
        {
            var session = Session;
            if (session == null)
            {
                return;
            }

            foreach (var subscriber in SubscribersInternal.ToList())
            {
                subscriber.Dispose();
            }

            SubscribersInternal.Clear();
            foreach (var stream in session.OtherStreams())
            {
                SubscribersInternal.Add(new VideoSubscriber(stream));
            }

            SubscriberUpdateSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>Audio and video of both sides, read from the stand-in video service whenever it changes.</summary>
    public sealed class StandInAudioVideoTrackers : IRemoteAssistanceAudioVideoTrackers
    {
        private readonly StandInVonageService _service;
        private readonly IObservable<Unit> _changes;

        public StandInAudioVideoTrackers(IVonageService service)
        {
            _service = (StandInVonageService)service;
            _changes = _service.PublisherUpdated.Merge(_service.SubscriberUpdated).StartWith(Unit.Default);
        }

        public IObservable<bool> EuHasVideoStream => Read(() => _service.PublisherKit?.Stream.HasVideo == true);

        public IObservable<bool> EuHasVideoDisabled => Read(() => !_service.IsSessionStarted);

        public IObservable<bool> EuHasAudioStream => Read(() => _service.PublisherKit?.Stream.HasAudio == true);

        public IObservable<bool> EuHasAudioDisabled => Read(() => !_service.IsSessionStarted);

        public IObservable<bool> HcpHasVideoStream => Read(() => HcpStream()?.HasVideo == true);

        public IObservable<bool> HcpHasVideoStreamDisabled => Read(() => HcpStream()?.HasVideo == false);

        public IObservable<string> HcpStreamId => _changes.Select(_ => HcpStream()?.StreamId).Where(id => id != null).DistinctUntilChanged();

        private VideoStream HcpStream() => _service.Subscribers.Select(subscriber => subscriber.Stream).LastOrDefault(stream => stream != null);

        private IObservable<bool> Read(Func<bool> value) => _changes.Select(_ => value()).DistinctUntilChanged();
    }

    /// <summary>The phone's audio routing and audio focus: no audio device here, only whether they are held.</summary>
    public sealed class StandInAudioSettings : IPrepareAudioSettingsForVonageService, IAudioVideoInterruptionService
    {
        public bool IsListening { get; private set; }

        public void StartListen() => IsListening = true;

        public void StopListen() => IsListening = false;
    }

    public static class VideoStandIn
    {
        /// <summary>Registers the stand-in video service, its trackers and the audio services where the app head registers the platform's.</summary>
        public static void Register(IRegistrator registrator)
        {
            registrator.Register<IVonageService, StandInVonageService>(Reuse.Singleton);
            registrator.Register<IRemoteAssistanceAudioVideoTrackers, StandInAudioVideoTrackers>(Reuse.Singleton);
            registrator.RegisterMany(new[] { typeof(IPrepareAudioSettingsForVonageService), typeof(IAudioVideoInterruptionService) }, typeof(StandInAudioSettings), Reuse.Singleton);
        }
    }
}
