/*
 * Names one visual-state group and the state names within it as string constants, so code that
 * sets these states can share one set of spellings.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.UI.VisualLayer;

[Open]
public class OneAppCommonStates
{
	public const string GroupName = "OneAppCommonStates";
	public const string Normal = "Normal";
	public const string Disabled = "Disabled";
	public const string Selected = "Selected";
	public const string Pressed = "Pressed";
	public const string Checked = "Checked";
	public const string Unchecked = "Unchecked";
	public const string Success = "Success";
	public const string Warning = "Warning";
	public const string Error = "Error";
	public const string PressedSelected = "PressedSelected";
}
