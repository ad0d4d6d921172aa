/*
 * Turns a hearing session state into localized title and caption text for a connectivity bottom
 * sheet, and declares the sheet's popup class and one visual state name. Both converters are
 * one-way and first return null for any value that isn't an ISessionState. They then split on
 * IsBinaural: mono sessions are checked by status precedence, and binaural sessions by matching
 * the left and right connection statuses as a pair. Any combination without a matching branch
 * yields null. Each converter is also a markup extension that returns itself, so XAML can use it
 * inline without a resource entry.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Lib.UI.Translations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;

/// <summary>
/// BottomSheet that monitors connection states
/// </summary>
public sealed partial class ConnectivityBottomSheet : OneAppBottomSheetPopup
{
}

/// <summary>
/// Produces the explanatory line under the title, so it only has text for waiting or disconnected
/// cases; a fully connected session gets null.
/// </summary>
public sealed class ConnectivityPopupCaptionConverter : IValueConverter, IMarkupExtension
{
    /// <inheritdoc />
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A null binding value fails this type test too, so an unset binding simply shows no
        // caption.
        if (value is not ISessionState state)
        {
            return null;
        }

        if (!state.IsBinaural())
        {
            // Connecting is tested before disconnected, so a session reporting both kinds of
            // status shows the please-wait caption. A mono session that is connected matches
            // neither and returns null.
            return state.AnyStatusIs<ConnectingStatus>()
                ? Strings.Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait
                : state.AnyStatusIs<DisconnectedStatus>()
                    ? Strings.Troubleshooting_ConnectivityBottomSheet_Caption_MonoDisconnected
                    : null;
        }
        
        // Binaural states
        return state switch
        {
            _ when state.AnyStatusIs<ConnectingStatus>() => Strings
                .Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait,
            { LeftConnectionStatus: ConnectedStatus, RightConnectionStatus: DisconnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Caption_LeftConnected_RightDisconnected,
            { LeftConnectionStatus: DisconnectedStatus, RightConnectionStatus: ConnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Caption_LeftDisconnected_RightConnected,
            { LeftConnectionStatus: DisconnectedStatus, RightConnectionStatus: DisconnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Caption_BothDisconnected,
            _ => null
        };
    }

    /// <inheritdoc />
    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) =>
        throw new NotSupportedException("One-way converter");
	
	/// <summary>
	/// The converter keeps no state, so handing back this same instance is all the markup extension
	/// needs to do.
	/// </summary>
	public object ProvideValue(IServiceProvider serviceProvider) => this;
}

/// <summary>
/// Unlike the caption converter, this gives text for connected states as well, including mixed
/// connecting and connected pairs.
/// </summary>
public sealed class ConnectivityPopupTitleConverter : IValueConverter, IMarkupExtension
{
    /// <inheritdoc />
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is not ISessionState state)
        {
            // Non-session values, null included, produce no title.
            return null;
        }

        // For binaural sessions, pairs not listed fall to the last arm. For example, left
        // disconnected with right connecting matches no pattern, but AnyStatusIs<ConnectingStatus>
        // is true, so the both-connecting title is returned.
        if (!state.IsBinaural())
        {
            // Precedence is connecting, then connected, then disconnected. A mono disconnected
            // session reuses the all-disconnected title rather than having its own string.
            return state.AnyStatusIs<ConnectingStatus>()
                ? Strings.Troubleshooting_ConnectivityBottomSheet_Title_MonoConnecting
                : state.AnyStatusIs<ConnectedStatus>()
                    ? Strings.Troubleshooting_ConnectivityBottomSheet_Title_MonoConnected
					:state.AnyStatusIs<DisconnectedStatus>()
						? Strings.Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected
						: null;
        }

        // Binaural states
        return state switch
        {
            { LeftConnectionStatus: ConnectingStatus, RightConnectionStatus: ConnectingStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting,
            { LeftConnectionStatus: ConnectedStatus, RightConnectionStatus: DisconnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightDisconnected,
            { LeftConnectionStatus: ConnectedStatus, RightConnectionStatus: ConnectingStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightConnecting,
            { LeftConnectionStatus: DisconnectedStatus, RightConnectionStatus: ConnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_LeftDisconnected_RightConnected,
            { LeftConnectionStatus: ConnectingStatus, RightConnectionStatus: ConnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_LeftConnecting_RightConnected,
            { LeftConnectionStatus: DisconnectedStatus, RightConnectionStatus: DisconnectedStatus} => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected,
			{ LeftConnectionStatus: ConnectedStatus, RightConnectionStatus: ConnectedStatus } => Strings
                .Troubleshooting_ConnectivityBottomSheet_Title_BothConnected,
            _ => state.AnyStatusIs<ConnectingStatus>()
                ? Strings.Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting
                : null
        };
    }

    /// <inheritdoc />
    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) =>
        throw new NotSupportedException("One-way converter");
	
	/// <summary>
	/// Returns itself for the same reason as the caption converter: it holds no per-use state.
	/// </summary>
	public object ProvideValue(IServiceProvider serviceProvider) => this;
}

/// <summary>
/// Visual states of the connectivity bottom sheet.
/// </summary>
public static class ConnectivityBottomSheetVisualState
{
    /// <summary>
    /// Name of the visual state for single-device (mono) sessions, kept as a constant so code and
    /// XAML refer to the same string.
    /// </summary>
    public const string MonoVisualState = "Mono";
}
