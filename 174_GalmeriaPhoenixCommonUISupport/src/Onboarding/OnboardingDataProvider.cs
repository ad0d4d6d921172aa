/*
 * Reads the onboarding configuration document once, in the constructor, and keeps it as a
 * dictionary keyed by parsed OnboardingId for lookups by id or by trigger. Each XML entry becomes
 * an OnboardingData: Id and Trigger are parsed as enum names, missing callout and initial-window
 * ids fall back to defaults, and each step becomes callout request data. A missing document is
 * logged as an error and leaves the dictionary empty, so every later lookup by id throws.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Support.Onboarding.Configuration;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding;

[Export(typeof(IOnboardingDataProvider), IsSingleton = true)]
public class OnboardingDataProvider : IOnboardingDataProvider, ILoggable
{
    public ILogging Logging { get; }

    /// <summary>
    /// Used only when an entry has no CalloutId attribute.
    /// </summary>
    private const string DefaultOnboardingCalloutId = "MainWindowOnboardingCallout";
    private const string DefaultOnboardingInitialWindowId = "MainWindowOnboardingInitialWindow";
    private const string OnboardingsConfigurationName = "OnboardingsConfiguration";
    private const string PerformanceSensorName = "OnboardingDataProvider";

    private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
    /// <summary>
    /// Filled once by InitializeOnboardings and only read afterwards.
    /// </summary>
    private readonly Dictionary<OnboardingId, OnboardingData> onboardings;

    [ImportingConstructor]
    public OnboardingDataProvider(Lazy<IConfigurationManagerSupport> configurationManagerSupport, [Instance(IsOptional = true)] ILogging<OnboardingDataProvider> logging = null)
    {
        this.configurationManagerSupport = configurationManagerSupport;
        Logging = logging;

        // Loading runs at construction, so the configuration manager is resolved here and parse or
        // duplicate-id errors surface from the constructor.
        onboardings = InitializeOnboardings();
    }

    public OnboardingData LoadOnboardingData(OnboardingId onboardingId)
    {
        // An unknown id throws instead of returning null, so callers launching by id need the id
        // to be configured.
        if (!onboardings.ContainsKey(onboardingId))
        {
            throw new InvalidOperationException($"Onboarding {onboardingId} not found!");
        }

        return onboardings[onboardingId];
    }

    public IEnumerable<OnboardingData> LoadOnboardingsOnTrigger(OnboardingTrigger onboardingTrigger)
    {
        // Deferred query: Any enumerates it once here and the caller enumerates it again; no match
        // yields an empty sequence, not null.
        var onboardingData = onboardings.Values.Where(o => o.Trigger == onboardingTrigger);

        if (!onboardingData.Any())
        {
            this.Log().Debug($"Onboarding for trigger: {onboardingTrigger} not found!");
        }

        return onboardingData;
    }

    private Dictionary<OnboardingId, OnboardingData> InitializeOnboardings()
    {
        // Disposed at the end of the method, so the sensor times the whole load.
        using var performanceSensor = this.Log().CreatePerformanceSensor(PerformanceSensorName, "LoadOnboardingsFromXml");

        var onboardings = new Dictionary<OnboardingId, OnboardingData>();
        var onboardingsConfiguration = configurationManagerSupport.Value.LoadConfigurationDocument<OnboardingsConfiguration>(OnboardingsConfigurationName, nameof(CommonUI));

        if (onboardingsConfiguration == null)
        {
            this.Log().Error("OnboardingsConfiguration configuration document not found!");
        }
        else
        {
            // A document with no OnboardingData elements yields an empty dictionary without
            // logging.
            if (onboardingsConfiguration.OnboardingsList != null)
            {
                foreach (var onboardingData in onboardingsConfiguration.OnboardingsList)
                {
                    // Dictionary.Add throws ArgumentException if two entries share an Id, which
                    // aborts the whole load.
                    onboardings.Add(ParseStringToEnum<OnboardingId>(onboardingData.Id), CreateOnboardingDataFromConfiguration(onboardingData));
                }
            }
        }

        return onboardings;
    }

    private OnboardingData CreateOnboardingDataFromConfiguration(OnboardingDataConfiguration onboardingDataConfiguration)
    {
        return new OnboardingData
        {
            OnboardingId = ParseStringToEnum<OnboardingId>(onboardingDataConfiguration.Id),
            Trigger = ParseStringToEnum<OnboardingTrigger>(onboardingDataConfiguration.Trigger),
            CalloutId = onboardingDataConfiguration.CalloutId ?? DefaultOnboardingCalloutId,
            InitialWindowId = onboardingDataConfiguration.InitialWindowId ?? DefaultOnboardingInitialWindowId,
            HeaderKey = onboardingDataConfiguration.HeaderKey,
            ContentKey = onboardingDataConfiguration.ContentKey,
            InitialWindowData = onboardingDataConfiguration.InitialWindowData != null ? new InitialWindowCoachmarkRequestData(onboardingDataConfiguration.InitialWindowData.TargetId, onboardingDataConfiguration.InitialWindowData.HeaderKey, onboardingDataConfiguration.InitialWindowData.ContentKey) : null,
            StepsData = new List<ICoachmarkRequestData>(onboardingDataConfiguration.StepsData?.Select(s => new CalloutCoachmarkRequestData(s.TargetId, s.HeaderKey, s.ContentKey)) ?? Enumerable.Empty<CalloutCoachmarkRequestData>()),
        };
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on null or an unknown name, so a bad Id or Trigger
    /// attribute stops initialization.
    /// </summary>
    private static T ParseStringToEnum<T>(string stringToParse) where T : struct
    {
        return (T)Enum.Parse(typeof(T), stringToParse);
    }
}
