/*
 * Stack layout arranged by OneAppVerticalLayoutManager, which pins End-aligned children to the
 * bottom.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace Syrora.OneApp.Lib.UI.VisualLayer;

[Open]
public class OneAppVerticalLayout : StackBase
{
	protected override ILayoutManager CreateLayoutManager()
	{
		return new OneAppVerticalLayoutManager(this);
	}
}
