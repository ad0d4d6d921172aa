/*
 * One asynchronous call that shows whatever hearing fitness notifications are due; the presenters
 * beside it offer the same PresentIfNeeded call for single notifications, each with a
 * CountersSyncNeeded flag.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;

public interface IHearingFitnessNotificationHub
{
    Task PresentIfNeeded();
}
