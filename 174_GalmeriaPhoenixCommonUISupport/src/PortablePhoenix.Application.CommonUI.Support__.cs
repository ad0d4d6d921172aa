/*
 * Keeps side-coupling state in step across views, plays configured sounds, and provides support
 * types for trimmer-based toggle commands and indicator pages. A singleton SideCouplingManager
 * holds one on/off flag per coupling context and publishes a SideCouplingChangedEvent on every
 * write. Each SideCouplingData instance reads that manager, writes to it, and listens on the event
 * aggregator so that views sharing a context stay consistent. SoundManager loads the sound
 * configuration document, turns file ids into local paths, and drives a lazily created SoundPlayer
 * around a WPF MediaPlayer. The player reports status changes and errors back to the manager,
 * which republishes them on the aggregator.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Media;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System.Collections.Concurrent;



#pragma warning disable 1591

namespace Galmeria.Phoenix.CommonUI.Support
{
    #region Represcribe/Reconfigure handling
    /// <summary>
    /// Pairs a subscription with the represcription event held back for it; the class only holds
    /// data, so whoever uses it decides when PendingEvent is set or cleared.
    /// </summary>
    public class SubscriberState
    {
        public Subscription Subscription { get; set; }
        public ReprescriptionSuggestedEvent PendingEvent { get; set; }
    }

    /// <summary>
    /// Holds one subscriber's registration: the method and causes it covers, plus callbacks that
    /// are invoked by whatever code processes represcription events.
    /// </summary>
    public class Subscription
    {
        public Subscriber Subscriber { get; set; }
        public ReprescriptionMethod ReprescriptionMethod { get; set; }
        public ReprescriptionCause[] KnownCauses { get; set; }
        public Func<ReprescriptionSuggestedEvent, bool> HandledBySubscriber { get; set; }
        public Action<ReprescribeSettingsConfirmationResult> ConfirmationResult { get; set; }
        public Action<ReprescriptionSuggestedEvent> PendingReprescriptionAdded { get; set; }
        public ReprescriptionCause? ReprescriptionCause { get; set; }
        public string ContextName { get; set; }
    }
    #endregion
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// IsSingleton = false makes every import a fresh instance, so each view model gets its own
    /// flags and its own aggregator subscriptions.
    /// </summary>
    [Export(typeof(SideCouplingData), IsSingleton = false)]
    public class SideCouplingData : NotifyPropertyChanged, IInitializing
    {
        /// <summary>
        /// The dependencies are wrapped in Lazy, but the constructor already reads
        /// sideCouplingManager.Value; the other two are first resolved in Initialize or in the
        /// event handlers.
        /// </summary>
        private readonly Lazy<ISideCouplingManager> sideCouplingManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Func<bool> isEnabledFunc;
        /// <summary>
        /// This is the coupling context that this instance reads and writes, and the one it filters
        /// incoming SideCouplingChangedEvents by.
        /// </summary>
        private readonly SideCouplingContext context;
        private bool isSideCouplingAvailable;
        /// <summary>
        /// Holds the raw coupling flag. The public IsSideCouplingOn hides it behind availability,
        /// so the two can differ.
        /// </summary>
        private bool isSideCouplingOn;
        private readonly Func<bool> isAvailableDelegate;
        /// <summary>
        /// This flag is true only while the IsSideCouplingOn setter runs, so that
        /// OnSideCouplingChanged ignores the event this instance's own write publishes.
        /// </summary>
        private bool suppressUpdate;
        private bool isEnabled;

        /// <summary>
        /// The empty initial handler lets StateChanged be invoked without a null check, even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler StateChanged = delegate {
        };

        [ImportingFactory]
        // Context and isEnabledFunc default (the global context; null = always enabled, as the constructor reads it):
        // 179's accessory, adaptation-manager and basic-fitting view models pass only isAvailable, others the context too
        public delegate SideCouplingData Factory(Func<bool> isAvailable, SideCouplingContext context = SideCouplingContext.Global, Func<bool> isEnabledFunc = null);

        /// <summary>
        /// The isAvailable delegate is required; isEnabledFunc may be null and is then treated as
        /// always enabled. Only the raw coupling flag is read here; availability and enabled stay
        /// false until Initialize runs.
        /// </summary>
        [ImportingConstructor]
        public SideCouplingData(Func<bool> isAvailable, SideCouplingContext context, Func<bool> isEnabledFunc, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IFittingSupport> fittingSupport, Lazy<IEventAggregator> eventAggregator)
        {
            this.sideCouplingManager = sideCouplingManager;
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
            this.isEnabledFunc = isEnabledFunc;
            // A null availability delegate is rejected here, with an ArgumentException rather than
            // an ArgumentNullException.
            this.isAvailableDelegate = isAvailable ?? throw new ArgumentException("Invalid delegate for checking if side coupling is available.");

            this.context = context;
            this.isSideCouplingOn = this.sideCouplingManager.Value.IsSideCoupled(context);
        }

        public bool IsSideCouplingAvailable
        {
            get { return this.isSideCouplingAvailable; }
            // This setter is private: availability changes only through RefreshState, since
            // Initialize writes the field directly.
            private set
            {
                if (this.isSideCouplingAvailable != value)
                {
                    this.isSideCouplingAvailable = value;
                    this.RaisePropertyChanged(null, () => this.IsSideCouplingAvailable);
                    // IsSideCouplingOn is also notified, because its getter depends on
                    // availability; toggling availability can flip the visible coupling state
                    // without touching the raw flag.
                    this.RaisePropertyChanged(() => this.IsSideCouplingOn, () => this.IsSideCouplingAvailable);
                    this.StateChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            // The equality guard means that assigning the current value raises neither
            // PropertyChanged nor StateChanged.
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.RaisePropertyChanged(() => this.IsEnabled, () => this.IsEnabled);
                    this.StateChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsSideCouplingOn
        {
            get
            {
                // When coupling is unavailable, the getter returns false whatever the raw flag
                // holds. For example, available false and raw true gives false; available true and
                // raw true gives true.
                return this.IsSideCouplingAvailable && this.isSideCouplingOn;
            }
            set
            {
                // The comparison is against the raw field, not the getter. Setting true while
                // unavailable with the raw flag already true therefore does nothing.
                if (this.isSideCouplingOn != value)
                {
                    // The guard is raised before SetSideCoupling, because the manager publishes
                    // SideCouplingChangedEvent from inside that call. Other instances sharing the
                    // context still process it.
                    this.suppressUpdate = true;
                    this.isSideCouplingOn = value;
                    // This writes through to the shared singleton, so later IsSideCoupled reads
                    // from any instance see the new value.
                    this.sideCouplingManager.Value.SetSideCoupling(this.context, value);
                    this.RaisePropertyChanged(null, () => this.IsSideCouplingOn);
                    this.StateChanged(this, EventArgs.Empty);
                    this.suppressUpdate = false;
                }
            }
        }

        // Recalculate the properties
        public void RefreshState()
        {
            // The raw flag is refreshed first, so the notification raised by the availability
            // setter already sees the new value. A change in the raw flag alone raises no
            // notification from this line.
            this.isSideCouplingOn = this.sideCouplingManager.Value.IsSideCoupled(this.context);
            this.IsSideCouplingAvailable = this.isAvailableDelegate.Invoke();
            // Going through the property means PropertyChanged and StateChanged fire only when the
            // computed value actually differs.
            this.IsEnabled = this.isEnabledFunc == null || this.isEnabledFunc.Invoke();
        }

        public void Initialize()
        {
            // The fields are seeded directly, so no PropertyChanged or StateChanged is raised
            // during initialization.
            this.isSideCouplingAvailable = this.isAvailableDelegate.Invoke();
            this.isEnabled = this.isEnabledFunc == null || this.isEnabledFunc.Invoke();

            // Aggregated events from other views within same context e.g. Tinnitus in AMT Performance  view:
            this.eventAggregator.Value.Subscribe<SideCouplingChangedEvent>(
                this.OnSideCouplingChanged, EventThread.MainThread);

            // Selection and settings-requery events both lead to a full RefreshState, but only for
            // this instance's fitting session.
            this.eventAggregator.Value.Subscribe<SelectionChangedEvent>(
                this.OnInstrumentSelectionChanged, EventThread.MainThread);

            this.eventAggregator.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(
               this.OnInstrumentSettingsRequerySuggested, EventThread.MainThread);
        }

        /// <summary>
        /// This removes the same three handlers that Initialize added. If it is skipped, the
        /// handlers keep running RefreshState for a view that is no longer used.
        /// </summary>
        public void Uninitialize()
        {
            this.eventAggregator.Value.Unsubscribe<SideCouplingChangedEvent>(
                this.OnSideCouplingChanged);

            this.eventAggregator.Value.Unsubscribe<SelectionChangedEvent>(
                this.OnInstrumentSelectionChanged);

            this.eventAggregator.Value.Unsubscribe<InstrumentSettingsRequerySuggestedEvent>(
                this.OnInstrumentSettingsRequerySuggested);
        }

        private void OnSideCouplingChanged(SideCouplingChangedEvent e)
        {
            // The update is skipped while this instance's own setter is running; the raw flag was
            // already set before the publish.
            if (this.suppressUpdate)
            {
                return;
            }

            // Check if the event is meant for this given context
            if (e.Context != this.context)
            {
                return;
            }

            // Only the local flag and notifications are updated here; the manager has already
            // stored the value before publishing, so nothing is written back.
            this.isSideCouplingOn = e.IsSideCouplingOn;
            this.RaisePropertyChanged(() => this.IsSideCouplingOn);
            this.StateChanged(this, EventArgs.Empty);
        }

        private void OnInstrumentSelectionChanged(SelectionChangedEvent e)
        {
            // Events from other fitting sessions are ignored by comparing session ids with the
            // current FittingSupport session.
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.RefreshState();
            }
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.RefreshState();
            }
        }

        /// <inheritdoc/>
        public void Reinitialize()
        {
        }

        /// <inheritdoc/>
        public void SubscribeToEvents()
        {
        }

        /// <inheritdoc/>
        public void UnsubscribeFromEvents()
        {
        }
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// There is one shared instance (IsSingleton = true), so every SideCouplingData and every
    /// caller sees the same per-context dictionary.
    /// </summary>
    [Export(typeof(ISideCouplingManager), IsSingleton = true)]
    public class SideCouplingManager : ISideCouplingManager
    {
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Holds one flag per context. Only Global and Tinnitus are seeded; any other context is
        /// absent until SetSideCoupling adds it.
        /// </summary>
        private readonly Dictionary<SideCouplingContext, bool> state;
        private readonly PreferencePath tinnitusSideCouplingPath = new PreferencePath
        {
            Category = "Tinnitus",
            Element = "DefaultSideCouplingState",
        };

        [ImportingConstructor]
        public SideCouplingManager(Lazy<IPreferenceManager> preferenceManager, Lazy<IEventAggregator> eventAggregator)
        {
            this.preferenceManager = preferenceManager;
            this.eventAggregator = eventAggregator;

            // The Tinnitus default comes from the preference store when the manager is
            // constructed, while Global always starts coupled.
            var isTinnitusSideCouplingOn = this.preferenceManager.Value.GetPreference<bool>(this.tinnitusSideCouplingPath);

            this.state = new Dictionary<SideCouplingContext, bool>
            {
                { SideCouplingContext.Global, true },
                { SideCouplingContext.Tinnitus, isTinnitusSideCouplingOn }
            };

            this.eventAggregator.Value.Subscribe<FittingContextChangedEvent>(
                this.OnFittingContextChanged,
                EventThread.Any);

            this.eventAggregator.Value.Subscribe<PreferenceChangedEvent>(
                this.OnPreferenceChanged,
                EventThread.Any);
        }

        /// <summary>
        /// A context missing from the dictionary reads as not coupled. For example, a context never
        /// set returns false, while Global returns true until it is changed.
        /// </summary>
        public bool IsSideCoupled(SideCouplingContext context)
        {
            if (this.state.TryGetValue(context, out var result))
            {
                return result;
            }

            return false;
        }

        /// <summary>
        /// It stores the value and publishes even when the value is unchanged.
        /// OnFittingContextChanged relies on this to push a refresh to every listener.
        /// </summary>
        public void SetSideCoupling(SideCouplingContext context, bool value)
        {
            this.state[context] = value;
            this.eventAggregator.Value.Publish(new SideCouplingChangedEvent { Context = context, IsSideCouplingOn = value });
        }

        /// <summary>
        /// After a fitting context change, Tinnitus is reset from the preference and Global is
        /// reset to true. Both are published, so every SideCouplingData in those contexts updates
        /// its raw flag.
        /// </summary>
        private void OnFittingContextChanged(FittingContextChangedEvent _)
        {
            // Triggering all SideCouplingData.StateChanged so that every client can refresh the ui
            var isTinnitusSideCouplingOn = this.preferenceManager.Value.GetPreference<bool>(this.tinnitusSideCouplingPath);
            this.SetSideCoupling(SideCouplingContext.Tinnitus, isTinnitusSideCouplingOn);
            this.SetSideCoupling(SideCouplingContext.Global, true);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Only the tinnitus default preference matters here. Its new value is read back from
            // the preference manager rather than taken from the event.
            if (e.Path.Equals(this.tinnitusSideCouplingPath))
            {
                var isTinnitusSideCouplingOn = this.preferenceManager.Value.GetPreference<bool>(this.tinnitusSideCouplingPath);
                this.SetSideCoupling(SideCouplingContext.Tinnitus, isTinnitusSideCouplingOn);
            }
        }
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    #region Event argument and enum type definitions
    /// <summary>
    /// Carries the exception that a SoundPlayer reports through PlaybackError; the value is set
    /// only in the constructor.
    /// </summary>
    public class PlaybackErrorEventArgs : EventArgs
    {
        public Exception Exception
        {
            get;
        }

        public PlaybackErrorEventArgs(Exception exception)
        {
            this.Exception = exception;
        }
    }

    /// <summary>
    /// Carries the new status that a SoundPlayer raises whenever its PlaybackStatus actually
    /// changes.
    /// </summary>
    public class PlaybackStatusEventArgs : EventArgs
    {
        public SoundPlaybackStatus PlaybackStatus
        {
            get;
        }

        public PlaybackStatusEventArgs(SoundPlaybackStatus playbackStatus)
        {
            this.PlaybackStatus = playbackStatus;
        }
    }

    #endregion
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    #region Configuration file type definitions
    /// <summary>
    /// This is the root type for XML serialization; each SoundConfigurationElement child becomes
    /// one list entry. The constructor creates the list, so a document with no elements gives an
    /// empty list rather than null.
    /// </summary>
    [Serializable()]
    public class SoundConfiguration
    {
        [System.Xml.Serialization.XmlElement("SoundConfigurationElement")]
        public List<SoundConfigurationElement> ConfigurationElements
        {
            get;
            set;
        }

        public SoundConfiguration()
        {
            this.ConfigurationElements = new List<SoundConfigurationElement>();
        }
    }

    /// <summary>
    /// Describes one sound: an id attribute, which SoundManager matches exactly, and its SoundFile
    /// children. SoundPlayer plays only the first of these children.
    /// </summary>
    [Serializable()]
    public class SoundConfigurationElement
    {
        [System.Xml.Serialization.XmlAttribute("id")]
        public string Id
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElement("SoundFile")]
        public List<SoundFile> SoundFiles
        {
            get;
            set;
        }

        public SoundConfigurationElement()
        {
            this.SoundFiles = new List<SoundFile>();
        }
    }

    /// <summary>
    /// Level and Pan feed SoundPlayer. Level scales the user volume as a percentage, and Pan is
    /// divided by 10 to give MediaPlayer.Balance.
    /// </summary>
    [Serializable()]
    public class SoundFile
    {
        [System.Xml.Serialization.XmlAttribute("level")]
        public double Level
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttribute("pan")]
        public double Pan
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttribute("fileId")]
        public String FileId
        {
            get;
            set;
        }

        /// <summary>
        /// This path is excluded from XML and is filled in at runtime by
        /// SoundManager.ResolveConfigurationFileNames from FileId.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string LocalFilePath
        {
            get;
            set;
        }
    }

    #endregion
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// There is one shared instance, which publishes SoundManagerStatusChangedEvent and
    /// SoundManagerErrorEvent on the aggregator for all listeners.
    /// </summary>
    [Export(typeof(ISoundManager), IsSingleton = true)]
    public class SoundManager : ISoundManager
    {
        private const string DefaultSoundId = "Sound.Default";
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<SoundPlayer> soundPlayer;
        /// <summary>
        /// The list is static, so it is shared across instances and replaced on every configuration
        /// load. It is null if the document load returns null.
        /// </summary>
        private static IList<String> soundIdList;
        private bool looping;
        private bool isMuted;

        /// <summary>
        /// Maps FileId values to local file names through the sound file map; it is created on
        /// first use.
        /// </summary>
        private readonly Lazy<ExternalResourceFilePathResolver> filePathResolver =
            new Lazy<ExternalResourceFilePathResolver>(() => new ExternalResourceFilePathResolver("Media/Sound/SoundFileMap.xml", null));

        private double volume = 100.0;

        public IList<string> SoundIdList
        {
            get
            {
                return soundIdList;
            }
        }

        /// <summary>
        /// Gets the status of the sound manager.
        /// </summary>
        public SoundManagerStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to loop the sound
        /// during playback.
        /// </summary>
        public bool Looping
        {
            get
            {
                return this.looping;
            }

            set
            {
                if (this.looping != value)
                {
                    this.looping = value;

                    // A player that has not been created yet needs no push, because the lazy
                    // factory copies Looping and Volume when the player is built.
                    if (this.soundPlayer.IsValueCreated)
                    {
                        this.soundPlayer.Value.Looping = value;
                    }

                    this.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume during playback.
        /// </summary>
        /// <value>
        /// A double between 0 and 100 representing the volume as a percentage.
        /// </value>
        public double Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                if (this.volume != value)
                {
                    this.volume = value;

                    if (this.soundPlayer.IsValueCreated)
                    {
                        this.soundPlayer.Value.Volume = value;
                    }

                    // Volume zero mutes and any other volume unmutes. For example, with IsMuted
                    // true, setting Volume to 50 turns IsMuted false.
                    this.IsMuted = this.volume == 0;
                    this.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the sound has been muted.
        /// </summary>
        /// <value>
        /// A boolean value specifying if this is a muted sound.
        /// </value>
        public bool IsMuted
        {
            get
            {
                return this.isMuted;
            }

            set
            {
                if (this.isMuted != value)
                {
                    this.isMuted = value;

                    if (this.soundPlayer.IsValueCreated)
                    {
                        this.soundPlayer.Value.IsMuted = value;
                    }

                    this.UpdateStatus();
                }
            }
        }

        [ImportingConstructor]
        public SoundManager(Lazy<IEventAggregator> eventAggregator, Lazy<IConfigurationManagerSupport> configurationManagerSupport)
        {
            this.eventAggregator = eventAggregator;
            this.configurationManagerSupport = configurationManagerSupport;

            // The player is created on first use of Value. Its factory copies Volume and Looping
            // and hooks both player events back into this manager.
            this.soundPlayer = new Lazy<SoundPlayer>(() =>
            {
                var player = new SoundPlayer { Volume = this.Volume, Looping = this.Looping };
                player.PlaybackStatusChanged += this.OnSoundPlayerPlaybackStatusChanged;
                player.PlaybackError += this.OnSoundPlayerPlaybackError;
                return player;
            });

            // The constructor checks that the default sound's configuration and files resolve. If
            // not, it records a status with a null sound id instead of failing; exceptions other
            // than FileNotFoundException propagate.
            try
            {
                var soundConfig = this.LoadConfiguration(SoundManager.DefaultSoundId);

                this.ResolveConfigurationFileNames(soundConfig);

                this.Status = new SoundManagerStatus(SoundPlaybackStatus.Stopped, SoundManager.DefaultSoundId, this.Looping, this.Volume, this.IsMuted);
            }
            catch (FileNotFoundException)
            {
                this.Status = new SoundManagerStatus(SoundPlaybackStatus.Stopped, null, this.Looping, this.Volume, this.IsMuted);
            }
        }

        /// <summary>
        /// A player failure stops playback and is republished as a SoundManagerErrorEvent.
        /// </summary>
        private void OnSoundPlayerPlaybackError(object sender, PlaybackErrorEventArgs e)
        {
            this.Stop();
            this.PublishError(e.Exception);
        }

        private void OnSoundPlayerPlaybackStatusChanged(object sender, PlaybackStatusEventArgs e)
        {
            // The new status keeps the current sound id and the current loop, volume and mute
            // settings, changing only the playback state. It is published only if it differs from
            // the old status.
            var newStatus = new SoundManagerStatus(e.PlaybackStatus, this.Status.SoundId, this.Looping, this.Volume, this.IsMuted);

            if (newStatus != this.Status)
            {
                this.Status = newStatus;
                this.PublishStateChanged();
            }
        }

        /// <summary>
        /// Plays the sound identified by the given sound ID.
        /// </summary>
        /// <param name="soundId">Identifies the sound to play.</param>
        public void Play(string soundId)
        {
            // Calling Stop creates the player if needed and ends any current sound before the
            // configuration document is reloaded.
            this.Stop();

            try
            {
                var soundConfig = this.LoadConfiguration(soundId);

                this.ResolveConfigurationFileNames(soundConfig);

                // The sound id is recorded without publishing. The player's transition to Playing
                // then publishes a status that already carries the new id.
                this.Status = new SoundManagerStatus(this.Status.PlaybackStatus, soundId, this.Looping, this.Volume, this.IsMuted);

                this.soundPlayer.Value.Play(soundConfig);
            }
            catch (FileNotFoundException ex)
            {
                // A missing configuration or an unresolvable file leaves playback stopped and is
                // reported as an error event, not thrown to the caller.
                this.Stop();
                this.PublishError(ex);
            }
        }

        /// <summary>
        /// Pauses the currently playing sound.
        /// </summary>
        public void Pause()
        {
            // Pause, Resume and Stop each create the player on first call. The player itself
            // ignores Pause unless it is Playing, and Resume unless it is Paused.
            this.soundPlayer.Value.Pause();
        }

        /// <summary>
        /// Resumes the sound.
        /// </summary>
        public void Resume()
        {
            this.soundPlayer.Value.Resume();
        }

        /// <summary>
        /// Stops playback of the currently playing sound.
        /// </summary>
        public void Stop()
        {
            this.soundPlayer.Value.Stop();
        }

        private void UpdateStatus()
        {
            // Settings changes reuse the current playback state and sound id, and publish only
            // when the resulting status differs.
            var newStatus = new SoundManagerStatus(this.Status.PlaybackStatus, this.Status.SoundId, this.Looping, this.Volume, this.IsMuted);

            if (newStatus != this.Status)
            {
                this.Status = newStatus;
                this.PublishStateChanged();
            }
        }

        private void PublishStateChanged()
        {
            var e = new SoundManagerStatusChangedEvent { Status = this.Status };
            this.eventAggregator.Value.Publish(e);
        }

        private void PublishError(Exception exception)
        {
            var e = new SoundManagerErrorEvent { Exception = exception };
            this.eventAggregator.Value.Publish(e);
        }

        private SoundConfiguration LoadConfiguration()
        {
            // Every call reloads the whole document and, as a side effect, refreshes the static
            // SoundIdList.
            var soundConfiguration = this.configurationManagerSupport.Value.LoadConfigurationDocument<SoundConfiguration>("SoundConfiguration", "CommonUI");

            soundIdList = soundConfiguration?.ConfigurationElements.Select(probe => probe.Id).ToList();

            return soundConfiguration;
        }

        /// <summary>
        /// An id with no matching element becomes a FileNotFoundException. Two elements with the
        /// same id make SingleOrDefault throw InvalidOperationException instead, which the
        /// FileNotFoundException handlers do not catch.
        /// </summary>
        private SoundConfigurationElement LoadConfiguration(string soundId)
        {
            var soundConfiguration = this
                .LoadConfiguration()?
                .ConfigurationElements
                .SingleOrDefault(probe => probe.Id == soundId);

            if (soundConfiguration is null)
            {
                throw new FileNotFoundException("Cannot load sound configuration for the soundId = \"" + soundId + "\"");
            }

            return soundConfiguration;
        }

        /// <summary>
        /// This writes LocalFilePath into the loaded entries in place. The first file that cannot
        /// be resolved throws, and entries before it keep their resolved paths.
        /// </summary>
        private void ResolveConfigurationFileNames(SoundConfigurationElement configuration)
        {
            foreach (var entry in configuration.SoundFiles)
            {
                var fileName = this.filePathResolver.Value.GetFileName(entry.FileId, null, null);
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new FileNotFoundException("Cannot resolve the path to the file specified by fileId = \"" + entry.FileId + "\"");
                }

                entry.LocalFilePath = fileName;
            }
        }
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Published by SoundManager when loading, resolving or playing a sound fails.
    /// </summary>
    public class SoundManagerErrorEvent : PhoenixEvent<SoundManagerErrorEvent>
    {
        public Exception Exception
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Published by SoundManager each time its status value changes.
    /// </summary>
    public class SoundManagerStatusChangedEvent : PhoenixEvent<SoundManagerStatusChangedEvent>
    {
        public SoundManagerStatus Status
        {
            get;
            set;
        }
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Wraps a single MediaPlayer that is reused for every sound. Its status changes and failures
    /// are raised as plain .NET events for SoundManager to handle.
    /// </summary>
    public class SoundPlayer
    {
        private readonly MediaPlayer mediaPlayer = new MediaPlayer();
        private bool subscribedToEvents;
        private SoundPlaybackStatus playbackStatus = SoundPlaybackStatus.Stopped;
        /// <summary>
        /// Holds the per-file level from the configuration (0-100). It is multiplied with the user
        /// volume in UpdateVolume.
        /// </summary>
        private double level = 100;
        private double volume = 100;
        private bool isMuted;

        /// <summary>
        /// Gets the status of the sound player.
        /// </summary>
        public SoundPlaybackStatus PlaybackStatus
        {
            get
            {
                return this.playbackStatus;
            }

            // The setter raises PlaybackStatusChanged only on an actual change, so repeated Stop
            // calls raise no extra events.
            set
            {
                if (this.playbackStatus != value)
                {
                    this.playbackStatus = value;
                    this.PublishStateChanged(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to loop the sound
        /// during playback.
        /// </summary>
        public bool Looping
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the volume during playback.
        /// </summary>
        public double Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                this.volume = value;
                this.UpdateVolume();
            }
        }

        /// <summary>
        /// Gets or sets whether the sound has been muted.
        /// </summary>
        /// <value>
        /// A boolean value specifying if this is a muted sound.
        /// </value>
        public bool IsMuted
        {
            get
            {
                return this.isMuted;
            }

            set
            {
                this.isMuted = value;
                this.UpdateIsMuted();
            }
        }

        /// <summary>
        /// Event raised whenever the playback state has changed.
        /// </summary>
        public event EventHandler<PlaybackStatusEventArgs> PlaybackStatusChanged;

        public event EventHandler<PlaybackErrorEventArgs> PlaybackError;

        /// <summary>
        /// Playback always restarts from a stopped state. An element with no SoundFile entries
        /// plays nothing and raises no further event, since Stop already left the status at
        /// Stopped.
        /// </summary>
        public void Play(SoundConfigurationElement soundConfiguration)
        {
            this.Stop();

            var file = soundConfiguration.SoundFiles.FirstOrDefault();

            if (file != null)
            {
                // The MediaPlayer events are hooked before Open, so a MediaFailed raised for this
                // file reaches MediaPlayer_MediaFailed.
                this.SubscribeToEvents();

                try
                {
                    // MediaPlayer.Balance runs from -1 to 1, so a pan of 5 becomes 0.5 and a pan
                    // of -10 becomes fully left.
                    this.mediaPlayer.Balance = file.Pan / 10.0;

                    this.level = file.Level;

                    //setting the volume understands relative to the preference set volume and the config value read in from the xml for the particular file. Here
                    //we take the user preference volume (0-100) and divide it by 100 to create a percentage and then we
                    //multiply the product of the percentage by the level (0-100) to achieve the final relative percentage that the file should be played at.
                    this.UpdateVolume();

                    this.UpdateIsMuted();

                    // The path must be absolute; a relative path makes the Uri constructor throw,
                    // which the catch below turns into Stop plus a PlaybackError.
                    this.mediaPlayer.Open(new Uri(file.LocalFilePath, UriKind.Absolute));

                    this.mediaPlayer.Play();
                    // The status becomes Playing right after the call is issued; failures found
                    // later while loading the media arrive through MediaFailed.
                    this.PlaybackStatus = SoundPlaybackStatus.Playing;
                }
                catch (Exception ex)
                {
                    this.Stop();
                    this.OnPlaybackError(ex);
                }
            }
        }

        public void Pause()
        {
            if (this.PlaybackStatus == SoundPlaybackStatus.Playing)
            {
                this.mediaPlayer.Pause();
                this.PlaybackStatus = SoundPlaybackStatus.Paused;
            }
        }

        public void Resume()
        {
            if (this.playbackStatus == SoundPlaybackStatus.Paused)
            {
                this.mediaPlayer.Play();
                this.PlaybackStatus = SoundPlaybackStatus.Playing;
            }
        }

        /// <summary>
        /// Handlers are removed before stopping and closing, so MediaEnded and MediaFailed do not
        /// fire for media that is being discarded.
        /// </summary>
        public void Stop()
        {
            this.UnsubscribeFromEvents();
            this.mediaPlayer.Stop();
            this.mediaPlayer.Close();
            this.PlaybackStatus = SoundPlaybackStatus.Stopped;
        }

        private void OnPlaybackError(Exception exception)
        {
            this.PublishPlaybackError(exception);
        }

        private void SubscribeToEvents()
        {
            // The flag keeps the handlers from being attached twice when Play is called again
            // before a Stop.
            if (!this.subscribedToEvents)
            {
                this.mediaPlayer.MediaEnded += this.MediaPlayer_MediaEnded;
                this.mediaPlayer.MediaFailed += this.MediaPlayer_MediaFailed;
                this.subscribedToEvents = true;
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (this.subscribedToEvents)
            {
                this.mediaPlayer.MediaEnded -= this.MediaPlayer_MediaEnded;
                this.mediaPlayer.MediaFailed -= this.MediaPlayer_MediaFailed;
                this.subscribedToEvents = false;
            }
        }

        private void PublishStateChanged(SoundPlaybackStatus status)
        {
            var changedEvent = this.PlaybackStatusChanged;

            if (changedEvent != null)
            {
                changedEvent(this, new PlaybackStatusEventArgs(status));
            }
        }

        private void PublishPlaybackError(Exception exception)
        {
            var playbackErrorEvent = this.PlaybackError;

            if (playbackErrorEvent != null)
            {
                playbackErrorEvent(this, new PlaybackErrorEventArgs(exception));
            }
        }

        /// <summary>
        /// A media failure stops playback, which unhooks the handlers and sets Stopped, and then
        /// hands the exception to PlaybackError subscribers.
        /// </summary>
        private void MediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
            this.Stop();
            this.OnPlaybackError(e.ErrorException);
        }

        private void MediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            // Looping rewinds Position to zero without calling Play again, so the status stays
            // Playing. Without looping, the end of the media leads to Stop.
            if (this.Looping)
            {
                this.mediaPlayer.Position = new TimeSpan(0);
            }
            else
            {
                this.Stop();
            }
        }

        /// <summary>
        /// For example, volume 80 and level 50 give 0.8 × 0.5 = 0.4; volume 100 and level 100 give
        /// 1.0, which is capped at 0.99; volume 0 gives 0.
        /// </summary>
        private void UpdateVolume()
        {
            // Avoid 0-100% sounds (XP)
            this.mediaPlayer.Volume = Math.Min(0.99, this.volume / 100.0 * this.level / 100.0);
        }

        private void UpdateIsMuted()
        {
            this.mediaPlayer.IsMuted = this.isMuted;
        }
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// FrequencyCompositionSwitchBase is used for side decoupled Toggle commands.
    /// It maps the two values returned from querying the trimmerManager to DomainQueryResult values
    /// </summary>
    public abstract class FrequencyCompositionSwitchBase : TrimmerBasedToggleCommand
    {
        /// <summary>
        /// These strings are the trimmer values that the base toggle command treats as on and off.
        /// </summary>
        protected override string OnValue => "On";

        protected override string OffValue => "Off";

        /// <summary>
        /// The side is passed to the base constructor last, after the shared services.
        /// </summary>
        protected FrequencyCompositionSwitchBase(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,
                  fittingSupport, selectionSupport, sortingService, side)
        {
        }

        protected override string UnitName => "FrequencyLowering";

        /// <summary>
        /// One format key is shared by all these commands; the label and parameter keys vary by
        /// trimmer.
        /// </summary>
        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(Value)";

        protected override string UndoRedoLabelKey =>
            "String.FrequencyComposition.Command." + this.TrimmerName;

        /// <summary>
        /// The undo/redo text takes a single parameter: the label key of the value being set, for
        /// example the key ending in ".On" for an On value.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            return new[] { this.GetValueLabelKey(data.NewValue) };
        }

        /// <summary>
        /// For a trimmer named Foo and the value Off, this returns
        /// "String.FrequencyComposition.Command.Foo.Off".
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return "String.FrequencyComposition.Command." + this.TrimmerName + "." + value;
        }

        /// <summary>
        /// For the same trimmer and the value On, the id is "Foo.On".
        /// </summary>
        protected override string GetId(string value)
        {
            return this.TrimmerName + "." + value;
        }

        protected override bool IsProgramCoupledTrimmer => false;
    }
}

namespace Galmeria.Phoenix.CommonUI.Support
{
    //Should be used only while handling Indicators page
    public static class IndicatorsTrimmerHelper
    {
        /// <summary>
        /// Returns true when any available side, in either listed unit, has all three audio clip
        /// trimmer paths. It returns false when no sides are available.
        /// </summary>
        public static bool IsAudioclipCompatible(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ISelectionSupport> selectionSupport,
            string sessionId)
        {
            var audioClipUnits = new[] { "IndicatorGeneral", "EndUserSettings" };

            return selectionSupport.Value.AvailableSides.Any(side =>
                audioClipUnits.Any(unit =>
                {
                    var enabledPath = TrimmerPath.Create(SystemPart.RealEar, side, unit, "AudioClipMobileBeepOnOff");
                    var disabledPath = TrimmerPath.Create(SystemPart.RealEar, side, unit, "AudioClipVoIPBeepOnOff");
                    var disabledSecondPath = TrimmerPath.Create(SystemPart.RealEar, side, unit, "AudioClipLandlineBeepOnOff");

                    // The paths returned by the three queries are counted together. For example,
                    // if all three each return one path the total is 3 and the check passes; if
                    // one is missing the total is 2 and the next unit or side is tried.
                    return new List<string> { enabledPath, disabledPath, disabledSecondPath }
                        .SelectMany(q => trimmerManager.Value.QueryTrimmerPaths(sessionId, q))
                        .Count() == 3;
                }));
        }
    }
}
