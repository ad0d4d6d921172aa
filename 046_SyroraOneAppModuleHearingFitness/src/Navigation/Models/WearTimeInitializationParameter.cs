/*
 * Date range and period shift used to open the wearing-time screen.
 */
using Syrora.OneApp.Lib.UI.Core.Enums;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;

public sealed record WearTimeInitializationParameter(DateRangeType DateRangeType, int PeriodShift = 0);
