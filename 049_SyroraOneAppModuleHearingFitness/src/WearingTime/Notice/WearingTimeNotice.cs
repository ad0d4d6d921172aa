/*
 * Turns a hearing-fitness trend (none, decreasing or increasing) and a reporting period into the
 * notice's state, icon and localized text. Each of the five bindable properties uses the same
 * change callback, and that callback rebuilds all three outputs from the current values. Because
 * of this, the order in which a caller sets the properties does not affect the final result. The
 * icons come from whoever uses the control, so a period and trend whose icon has not been set
 * leave IconSource null.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Notice;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Notice;

public partial class WearingTimeNotice : Lib.UI.VisualLayer.Controls.Notice
{
    #region BindableProperty
    [BindableProperty(typeof(HearingFitnessNoticeType),
        OnPropertyChanged = nameof(OnPropertyChanged))]
    public static readonly BindableProperty NoticeTypeProperty;

    [BindableProperty(typeof(DateRangeType),
        OnPropertyChanged = nameof(OnPropertyChanged))]
    public static readonly BindableProperty DateRangeTypeProperty;

    [BindableProperty(typeof(ImageSource),
        OnPropertyChanged = nameof(OnPropertyChanged))]
    public static readonly BindableProperty InfoIconProperty;

    [BindableProperty(typeof(ImageSource),
        OnPropertyChanged = nameof(OnPropertyChanged))]
    public static readonly BindableProperty SuccessIconProperty;

    [BindableProperty(typeof(ImageSource),
        OnPropertyChanged = nameof(OnPropertyChanged))]
    public static readonly BindableProperty TrophyIconProperty;

    /// <summary>
    /// The cast with a null-conditional call means a bindable that is not a WearingTimeNotice is
    /// ignored, and no exception is thrown.
    /// </summary>
    private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        (bindable as WearingTimeNotice)?.Refresh();
    }

    #endregion BindableProperty

    /// <summary>
    /// Runs once for every property change. While a notice is being set up, earlier runs may
    /// therefore work from partly assigned values, and the last run settles the result.
    /// </summary>
    private void Refresh()
    {
        NoticeState = GetNoticeState(NoticeType);
        IconSource = GetIcon(DateRangeType, NoticeType);
        Text = GetText(DateRangeType, NoticeType);
    }

    /// <summary>
    /// Only an increasing trend gets a distinct icon, and that icon depends on the period. For
    /// example, Day with Increasing gives TrophyIcon, Week with Increasing gives SuccessIcon, and
    /// any Decreasing or None trend gives InfoIcon.
    /// </summary>
    private ImageSource GetIcon(DateRangeType dateRangeType, HearingFitnessNoticeType noticeType)
    {
        if (dateRangeType == DateRangeType.Day)
        {
            return noticeType == HearingFitnessNoticeType.Increasing
                ? TrophyIcon
                : InfoIcon;
        }
        return noticeType == HearingFitnessNoticeType.Increasing
            ? SuccessIcon
            : InfoIcon;
    }

    /// <summary>
    /// None and Decreasing both map to Neutral, so only an increasing trend produces the Success
    /// state.
    /// </summary>
    private static NoticeState GetNoticeState(HearingFitnessNoticeType noticeType)
    {
        return noticeType switch
        {
            HearingFitnessNoticeType.Increasing => NoticeState.Success,
            _ => NoticeState.Neutral,
        };
    }

    /// <summary>
    /// Picks one localized string for each pairing of period and trend. Any period or trend outside
    /// the listed values falls through to an empty string.
    /// </summary>
    private static string GetText(DateRangeType dateRangeType, HearingFitnessNoticeType noticeType)
    {
        return dateRangeType switch
        {
            DateRangeType.Day => noticeType switch
            {
                HearingFitnessNoticeType.None => Strings.HearingFitness_WearTimeNotice_DailyProgressNone,
                HearingFitnessNoticeType.Decreasing => Strings.HearingFitness_WearTimeNotice_DailyProgressDecreased,
                HearingFitnessNoticeType.Increasing => Strings.HearingFitness_WearTimeNotice_DailyProgressIncreased,
                _ => string.Empty
            },
            DateRangeType.Week => noticeType switch
            {
                HearingFitnessNoticeType.None => Strings.HearingFitness_WearTimeNotice_WeeklyProgressNone,
                HearingFitnessNoticeType.Decreasing => Strings.HearingFitness_WearTimeNotice_WeeklyProgressDecreased,
                HearingFitnessNoticeType.Increasing => Strings.HearingFitness_WearTimeNotice_WeeklyProgressIncreased,
                _ => string.Empty
            },
            DateRangeType.Month => noticeType switch
            {
                HearingFitnessNoticeType.None => Strings.HearingFitness_WearTimeNotice_MonthlyProgressNone,
                HearingFitnessNoticeType.Decreasing => Strings.HearingFitness_WearTimeNotice_MonthlyProgressDecreased,
                HearingFitnessNoticeType.Increasing => Strings.HearingFitness_WearTimeNotice_MonthlyProgressIncreased,
                _ => string.Empty
            },
            DateRangeType.Year => noticeType switch
            {
                HearingFitnessNoticeType.None => Strings.HearingFitness_WearTimeNotice_YearlyProgressNone,
                HearingFitnessNoticeType.Decreasing => Strings.HearingFitness_WearTimeNotice_YearlyProgressDecreased,
                HearingFitnessNoticeType.Increasing => Strings.HearingFitness_WearTimeNotice_YearlyProgressIncreased,
                _ => string.Empty
            },
            _ => string.Empty
        };
    }
}
