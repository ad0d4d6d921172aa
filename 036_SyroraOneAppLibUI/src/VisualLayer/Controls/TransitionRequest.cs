/*
 * Pairs an alert bar description with its transition and an animation flag.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

sealed record TransitionRequest(AlertBarUiDescription Description, Transition Transition, bool Animated);
