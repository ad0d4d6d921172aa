/*
 * String keys for app-state entries such as boot state and update status, plus the expected string
 * values for those entries.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation;

internal static class AppStateKeys
{
	public const string AppType = "AppState.AppType";
	public const string BootState = "AppState.Boot.State";
	public const string UpdateStatus = "AppState.DFU.UpdateStatus";
	public const string IsActiveUpdate = "AppState.DFU.ActiveUpdate";

	/// <summary>
	/// Each value below pairs with a key above, such as ActiveUpdateFalse with IsActiveUpdate and
	/// BootStateCompleted with BootState.
	/// </summary>
	public const string ActiveUpdateFalse = "False";
	public const string BootStateCompleted = "Completed";
	public const string AppTypePrimary = "Primary";
	public const string UpdateStatusNone = "None";
}
