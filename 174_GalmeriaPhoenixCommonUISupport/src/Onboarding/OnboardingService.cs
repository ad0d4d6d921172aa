/*
 * Runs an onboarding tour through the coachmark center: it shows either an initial window offering
 * start and skip, or goes straight to the first step callout, then moves between callouts through
 * Next, Back and Finish commands built for each step. Each command is a closure capturing the
 * OnboardingData and a step number, so the current position lives in the commands, not in fields.
 * Closing, skipping or finishing logs a usage click and stores a per-onboarding finished flag in
 * preferences, which LaunchOnboardingOnTrigger reads to pick an unfinished onboarding. Steps are
 * numbered from 1, and step n reads StepsData[n - 1].
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Onboarding;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding;

[Export(typeof(IOnboardingService), IsSingleton = true)]
public class OnboardingService : IOnboardingService
{
    private const string onboardingCommandIdPrefix = "OnboardingService.Command.";
    private const string onboardingCommandLabelKeyPrefix = "String.Onboarding.Command.";
    private const string StartCommandId = "OnboardingService.Command.StartOnboarding";
    private const string SkipCommandId = "OnboardingService.Command.Skip";
    private const string NextCommandId = "OnboardingService.Command.Next";
    private const string BackCommandId = "OnboardingService.Command.Back";
    private const string CloseCoachmarkCommandId = "OnboardingService.Command.Close";
    private const string FinishCommandId = "OnboardingService.Command.Finish";

    private readonly Lazy<ICoachmarkCenter> coachmarkCenter;
    private readonly Lazy<IOnboardingDataProvider> onboardingDataProvider;
    private readonly Lazy<IUsageLoggingCommon> usageLoggingCommon;
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<IOnboardingSafeExecutor> onboardingSafeExecutor;

    [ImportingConstructor]
    public OnboardingService(
        Lazy<ICoachmarkCenter> coachmarkCenter,
        Lazy<IOnboardingDataProvider> onboardingDataProvider,
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<IUsageLoggingCommon> usageLoggingCommon,
        Lazy<IOnboardingSafeExecutor> onboardingSafeExecutor)
    {
        this.coachmarkCenter = coachmarkCenter;
        this.onboardingDataProvider = onboardingDataProvider;
        this.usageLoggingCommon = usageLoggingCommon;
        this.preferenceManager = preferenceManager;
        this.onboardingSafeExecutor = onboardingSafeExecutor;
    }

    public void LaunchOnboarding(OnboardingId onboardingId)
    {
        // Launching by id does not check the finished flag, so it shows the tour again even after
        // the user finished it.
        var onboardingData = onboardingDataProvider.Value.LoadOnboardingData(onboardingId);
        LaunchOnboardingInternal(onboardingData);
    }

    public void LaunchOnboardingOnTrigger(OnboardingTrigger onboardingTrigger)
    {
        // Reads the finished preference for each candidate in configuration order until one is
        // unfinished; gives null when none are configured or all are finished.
        var onboardingData = onboardingDataProvider.Value.LoadOnboardingsOnTrigger(onboardingTrigger).FirstOrDefault(o => !GetIsOnboardingFinishedPreference(o.OnboardingId));

        if (onboardingData != null)
        {
            LaunchOnboardingInternal(onboardingData);
        }
    }

    private void LaunchOnboardingInternal(OnboardingData onboardingData)
    {
        // The callout is initialized on both paths, because the initial window's Start command
        // later shows callouts too.
        coachmarkCenter.Value.InitializeCallout(onboardingData.CalloutId);

        if (onboardingData.InitialWindowData != null)
        {
            TryShowInitialWindow(onboardingData);
        }
        else
        {
            // With zero steps the search loop never runs, so nothing is shown.
            TryChangeForNextStep(onboardingData, 1);
        }
    }

    private ICoachmarkRequest GetInitialWindowRequest(OnboardingData onboardingData)
    {
        return new InitialWindowCoachmarkRequest
        {
            Data = onboardingData.InitialWindowData,
            StartOnboardingCommand = CreateStartOnboardingCommand(onboardingData),
            SkipOnboardingCommand = CreateSkipOnboardingCommand(onboardingData.OnboardingId),
            CloseCoachmarkCommand = CreateCloseInitialWindowCommand(onboardingData.OnboardingId),
        };
    }

    private CalloutCoachmarkRequest GetCalloutRequest(OnboardingData onboardingData, int stepNumber, ICoachmarkRequestData stepData)
    {
        return new CalloutCoachmarkRequest
        {
            StepNumber = stepNumber,
            NumberOfSteps = onboardingData.StepsData.Count,
            Data = stepData,
            CloseCoachmarkCommand = CreateCloseCalloutCommand(onboardingData.OnboardingId, stepNumber, stepData.Header.Label),
            NextCalloutCommand = stepNumber == onboardingData.StepsData.Count ? CreateFinishCommand(onboardingData.OnboardingId) : CreateNextCalloutCommand(onboardingData, stepNumber),
            PreviousCalloutCommand = stepNumber == 1 ? null : CreatePreviousCalloutCommand(onboardingData, stepNumber),
        };
    }

    /// <summary>
    /// Next moves to currentStepNumber + 1; the search then moves past steps that cannot be shown.
    /// </summary>
    private IUICommand CreateNextCalloutCommand(OnboardingData onboardingData, int currentStepNumber)
    {
        return new UICommand(
            () => TryChangeForNextStep(onboardingData, currentStepNumber + 1))
        {
            Id = NextCommandId,
            GraphicKey = "Icon.Chevron.Right"
        };
    }

    private IUICommand CreateFinishCommand(OnboardingId onboardingId)
    {
        return new UICommand(
            () => FinishOnbording(onboardingId))
        {
            Id = FinishCommandId,
            LabelKey = "String.Common.Command.Finish.Label"
        };
    }

    /// <summary>
    /// Back targets currentStepNumber - 1 and searches downward from there.
    /// </summary>
    private IUICommand CreatePreviousCalloutCommand(OnboardingData onboardingData, int currentStepNumber)
    {
        return new UICommand(
            () => TryChangeForPreviousStep(onboardingData, currentStepNumber - 1))
        {            
            Id = BackCommandId,
            GraphicKey = "Icon.Chevron.Left"
        };
    }

    /// <summary>
    /// Start begins the forward search at step 1, like launching without an initial window.
    /// </summary>
    private IUICommand CreateStartOnboardingCommand(OnboardingData onboardingData)
    {
        return new UICommand(
            () => TryChangeForNextStep(onboardingData, 1))
        {
            Id = StartCommandId,
            LabelKey = $"{onboardingCommandLabelKeyPrefix}StartOnboarding"
        };
    }

    private IUICommand CreateSkipOnboardingCommand(OnboardingId onboardingId)
    {
        return new UICommand(
            () => SkipOnbording(onboardingId))
        {
            Id = SkipCommandId,
            LabelKey = "String.Common.Command.Skip.Label"
        };
    }

    private IUICommand CreateCloseInitialWindowCommand(OnboardingId onboardingId)
    {
        return new UICommand(
            () => CloseInitialWindow(onboardingId))
        {
            Id = CloseCoachmarkCommandId
        };
    }

    /// <summary>
    /// Shares its command id with the initial window close; the usage-log source tells the two
    /// apart.
    /// </summary>
    private IUICommand CreateCloseCalloutCommand(OnboardingId onboardingId, int stepNumber, string stepHeader)
    {
        return new UICommand(
            () => CloseCallout(onboardingId, stepNumber, stepHeader))
        {
            Id = CloseCoachmarkCommandId
        };
    }

    private void TryShowInitialWindow(OnboardingData onboardingData)
    {
        coachmarkCenter.Value.InitializeInitialWindow(onboardingData.InitialWindowId);

        var initialWindowRequest = GetInitialWindowRequest(onboardingData);

        coachmarkCenter.Value.TryShowInitialWindow(initialWindowRequest);
    }

    private void TryChangeForNextStep(OnboardingData onboardingData, int nextStepNumber)
    {
        System.Windows.Application.Current?.MainWindow?.Activate();

        // Closes the open callout, then tries each step from nextStepNumber onward until
        // TryShowCallout succeeds. Example: with 4 steps, Next from step 1 tries step 2, and if
        // step 2 cannot be shown, tries 3. If none succeed, no callout stays open and the finished
        // flag is left unset.
        onboardingSafeExecutor.Value.Execute(() =>
        {
            coachmarkCenter.Value.CloseCallout();

            for (int i = nextStepNumber; i <= onboardingData.StepsData.Count; i++)
            {
                var stepData = onboardingData.StepsData[i - 1];
                var calloutRequest = GetCalloutRequest(onboardingData, i, stepData);

                //if TryShowCallout is successful stop looking further
                if (coachmarkCenter.Value.TryShowCallout(calloutRequest))
                {
                    break;
                }
            }
        });
    }

    private void TryChangeForPreviousStep(OnboardingData onboardingData, int previousStepNumber)
    {
        System.Windows.Application.Current?.MainWindow?.Activate();

        onboardingSafeExecutor.Value.Execute(() =>
        {
            coachmarkCenter.Value.CloseCallout();

            // Mirror of the forward search: from step 3, Back tries step 2, then step 1; if
            // neither shows, no callout stays open.
            for (int i = previousStepNumber; i >= 1; i--)
            {
                var stepData = onboardingData.StepsData[i - 1];
                var calloutRequest = GetCalloutRequest(onboardingData, i, stepData);

                //if TryShowCallout is successful stop looking further
                if (coachmarkCenter.Value.TryShowCallout(calloutRequest))
                {
                    break;
                }
            }
        });
    }

    private void CloseInitialWindow(OnboardingId onboardingId)
    {
        onboardingSafeExecutor.Value.Execute(() =>
        {
            LogButtonClick(CloseCoachmarkCommandId, nameof(InitialWindowCoachmarkRequest), $"OnboardingId:{onboardingId}");

            // Closing counts as finished, the same as Skip or Finish, so trigger launches will not
            // offer this onboarding again.
            SetIsOnboardingFinishedPreference(onboardingId, true);

            coachmarkCenter.Value.CloseInitialWindow();
        });
    }

    private void CloseCallout(OnboardingId onboardingId, int stepNumber, string stepHeader)
    {
        onboardingSafeExecutor.Value.Execute(() =>
        {
            LogButtonClick(CloseCoachmarkCommandId, nameof(CalloutCoachmarkRequest), $"OnboardingId:{onboardingId};StepNb:{stepNumber};StepHeader:{stepHeader}");

            SetIsOnboardingFinishedPreference(onboardingId, true);

            coachmarkCenter.Value.CloseCallout();
        });
    }

    private void FinishOnbording(OnboardingId onboardingId)
    {
        onboardingSafeExecutor.Value.Execute(() =>
        {
            LogButtonClick(FinishCommandId, nameof(CalloutCoachmarkRequest), $"OnboardingId:{onboardingId}");

            SetIsOnboardingFinishedPreference(onboardingId, true);

            coachmarkCenter.Value.CloseCallout();
        });
    }
    
    private void SkipOnbording(OnboardingId onboardingId)
    {
        onboardingSafeExecutor.Value.Execute(() =>
        {
            LogButtonClick(SkipCommandId, nameof(InitialWindowCoachmarkRequest), $"OnboardingId:{onboardingId}");

            SetIsOnboardingFinishedPreference(onboardingId, true);

            coachmarkCenter.Value.CloseInitialWindow();
        });
    }

    /// <summary>
    /// The source is logged as "Onboarding." followed by the request type name, for example
    /// "Onboarding.CalloutCoachmarkRequest".
    /// </summary>
    private void LogButtonClick(string buttonName, string source, string extraParams)
    {
        usageLoggingCommon.Value.ButtonClicked(buttonName, nameof(Onboarding) + "." + source, extraParams);
    }

    private void SetIsOnboardingFinishedPreference(OnboardingId onboardingId, bool isFinished)
    {
        var path = CreateIsOnboardingFinishedPreferencePath(onboardingId);
        preferenceManager.Value.SetPreference(path, isFinished);
    }

    private bool GetIsOnboardingFinishedPreference(OnboardingId onboardingId)
    {
        var path = CreateIsOnboardingFinishedPreferencePath(onboardingId);
        return preferenceManager.Value.GetPreference<bool>(path);
    }

    /// <summary>
    /// The category must equal OnboardingFinishedPreferenceProvider.CategoryName; Element is the
    /// enum member name, giving one flag per onboarding.
    /// </summary>
    private PreferencePath CreateIsOnboardingFinishedPreferencePath(OnboardingId onboardingId)
    {
        return new PreferencePath()
        {
            Category = "OnboardingFinished",
            Element = onboardingId.ToString()
        };
    }
}
