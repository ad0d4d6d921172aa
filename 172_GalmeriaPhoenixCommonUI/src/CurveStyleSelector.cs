/*
 * Picks a WPF style for a Curve by looking up its CurveType in the Styles list. When no entry
 * matches, it hands the request to another CurveStyleSelector found by the BasedOn resource key,
 * which can chain further.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using JetBrains.Annotations;

namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Linq;

	public class CurveStyleSelector : StyleSelector
	{
		private readonly KeyToResourceConverter keyToResourceConverter = new KeyToResourceConverter();
		private readonly Collection<CurveStyle> styles = new Collection<CurveStyle>();
		private string basedOn;

		public string BasedOn
		{
			get { return basedOn; }
			set
			{
				if (basedOn != value)
				{
					basedOn = value;

					// Only in design mode does a missing base selector throw at once; at runtime
					// it is reported when a style is requested.
					if (!string.IsNullOrEmpty(basedOn) && DesignerPropertiesHelper.IsInDesignMode && GetBaseSelector() == null)
					{
						throw new ResourceReferenceKeyNotFoundException("Could not find Curve Style Selector with given key: " + BasedOn, BasedOn);
					}
				}
			}
		}


		public Collection<CurveStyle> Styles
		{
			get { return styles; }
		}

		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (item is Curve curve)
			{
				// Exact string match, first entry wins, so duplicate CurveType entries after the
				// first are never chosen.
				var style = Styles.FirstOrDefault(c => c.CurveType == curve.CurveType);
				if (style != null)
				{
					return style.Style;
				}

				if (!string.IsNullOrEmpty(BasedOn))
				{
					var baseSelector = GetBaseSelector();

					if (baseSelector == null)
					{
						this.Logger().Warn("There is no CurveStyleSelector found with given key: " + BasedOn);
					}

					// With a missing base selector this logs a warning and returns null, giving
					// the default style.
					return baseSelector?.SelectStyle(item, container);
				}
			}

			return null;
		}

		private CurveStyleSelector GetBaseSelector()
		{
			// BasedOn is resolved as a resource key; a resource that is not a CurveStyleSelector
			// yields null.
			return keyToResourceConverter.Convert(BasedOn, typeof(Style), null, System.Globalization.CultureInfo.InvariantCulture) as CurveStyleSelector;
		}
	}
}
