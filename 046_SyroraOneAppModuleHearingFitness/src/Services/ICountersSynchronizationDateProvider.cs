/*
 * SetValue takes no date, so the implementation picks what to store; GetValue may return null.
 */
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

public interface ICountersSynchronizationDateProvider
{
    void SetValue();
    DateTime? GetValue();
}
