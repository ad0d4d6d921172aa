/*
 * Immutable description of one alert bar: text, visual state, optional auto-hide delay and
 * standalone flag.
 */
using System;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed record AlertBarUiDescription(
    string Message,
    AlertBarVisualState VisualState,
    TimeSpan? AutoHideDelay = null,
    bool IsStandaloneAlert = true);
