/*
 * Declares an observable of supported hearing fitness features, plus notices that measurement data
 * and learn-more content were presented.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Core.Features;

public interface IHearingFitnessFeaturesTracker : IObservable<HearingFitnessSupportedFeatures>
{
    /// <summary>
    /// A default member returning the tracker itself, so this property and direct subscription give
    /// one stream; it is reachable only through the interface type.
    /// </summary>
    IObservable<HearingFitnessSupportedFeatures> SupportedFeatures => this;

    void MeasurementDataPresented();

    void LearnMorePresented();
}
