/*
 * Stored onboarding flag, kept as a single record under one fixed id that both reads and writes
 * use.
 */
using System;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;

public class OnboardingState : IStoreable
{
    public OnboardingState(bool isOnboardingShown)
    {
        IsOnboardingShown = isOnboardingShown;
    }

    Guid IStoreable.Id => Id;
    public static Guid Id => Guid.Parse("598966DB-322F-43EE-9234-A6EA76E80B30");

    public bool IsOnboardingShown { get; }
}
