/*
 * Label and Description each come from one of three sources: an explicit value, a resource key
 * resolved for the current Locale, or a caller-supplied resolver delegate. Setting a non-null
 * value or key clears the competing source and raises notifications for both the value and the
 * affected key. Changing Locale rebuilds key-based resolvers and re-notifies their values. Cleanup
 * marks the item cleaned, which silences Refresh, and drops all resolvers.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
	public class UIDataItem : PhoenixLanguageAwareBase, IUIDataItem, IIdProvider
	{
		/// <summary>
		/// When non-null, this wins over explicitLabel in the Label getter.
		/// </summary>
		private Func<string> getLabel;
		private Func<object> getDescription;
		private string explicitLabel;
		private object explicitDescription;
		private string explicitDescriptionKey;
		private string explicitLabelKey;
		private string locale;
		/// <summary>
		/// True while getLabel came from SetResourceLabelDelegate rather than from LabelKey.
		/// </summary>
		private bool explicitLabelResolver;
		private bool explicitDescriptionResolver;

		protected bool IsCleaned { get; private set; }

		public UIDataItem()
		{
		}

		public UIDataItem(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
		{
		}
		
		public string Id { get; set; }

		[LanguageChangeAware]
		public string GraphicKey
		{
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		[LanguageChangeAware]
		public string MarkerKey
		{
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		[LanguageChangeAware]
		public string Label
		{
			// The resolver runs on every read, so nothing is cached and the text follows the
			// current resolver.
			get => getLabel != null ? getLabel() : explicitLabel;
			set
			{
				if (explicitLabel == value)
				{
					return;
				}
				explicitLabel = value;
				// Assigning null leaves any key or resolver in place, so the getter keeps
				// returning resolved text; a non-null value replaces both.
				if (value != null)
				{
					explicitLabelResolver = false;
					getLabel = null;
					if (explicitLabelKey != null)
					{
						explicitLabelKey = null;
						RaisePropertyChanged(nameof(LabelKey));
					}
				}
				RaisePropertyChanged();
			}
		}

		[LanguageChangeAware]
		public object Description
		{
			get => getDescription != null ? getDescription() : explicitDescription;
			set
			{
				if (explicitDescription == value)
				{
					return;
				}
				explicitDescription = value;
				// Same rule as Label: only a non-null value drops the key and resolver.
				if (value != null)
				{
					explicitDescriptionResolver = false;
					getDescription = null;
					if (explicitDescriptionKey != null)
					{
						explicitDescriptionKey = null;
						RaisePropertyChanged(nameof(DescriptionKey));
					}
				}
				RaisePropertyChanged();
			}
		}

		public string DescriptionKey
		{
			get => explicitDescriptionKey;
			set
			{
				if (explicitDescriptionKey == value)
				{
					return;
				}
				explicitDescriptionKey = value;
				explicitDescriptionResolver = false;
				// Dropping the key leaves Description at explicitDescription, which was cleared
				// when the key was set, so it reads null until assigned again.
				if (value == null)
				{
					getDescription = null;
				}
				else
				{
					explicitDescription = null;
					// The resolver is bound to the Locale current at assignment; a later Locale
					// change rebuilds it.
					getDescription = value.GetStringResolver(Locale);
				}
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(Description));
			}
		}

		public string LabelKey
		{
			get => explicitLabelKey;
			set
			{
				if (explicitLabelKey == value)
				{
					return;
				}
				explicitLabelKey = value;
				explicitLabelResolver = false;
				// As with DescriptionKey, clearing the key leaves Label null until a value or
				// resolver is supplied.
				if (value == null)
				{
					getLabel = null;
				}
				else
				{
					explicitLabel = null;
					getLabel = value.GetStringResolver(Locale);
				}
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(Label));
			}
		}

		public virtual string Locale
		{
			get => locale;
			set
			{
				if (locale == value)
				{
					return;
				}
				locale = value;
				// Only resolvers built from a key are rebuilt for the new locale; each rebuilt
				// value is re-notified so bindings re-read it.
				if (LabelKey != null && !explicitLabelResolver)
				{
					getLabel = LabelKey.GetStringResolver(value);
					RaisePropertyChanged(nameof(Label));
				}
				if (DescriptionKey != null && !explicitDescriptionResolver)
				{
					getDescription = DescriptionKey.GetStringResolver(value);
					RaisePropertyChanged(nameof(Description));
				}
				RaisePropertyChanged();
			}
		}

		public virtual void Refresh()
		{
			// A cleaned item raises nothing, since its resolvers are gone.
			if (!IsCleaned)
			{
				RaisePropertyChanged(nameof(Label));
				RaisePropertyChanged(nameof(Description));
				RaisePropertyChanged(nameof(GraphicKey));
			}
		}

		public void SetResourceDelegates(Func<string> labelResolver, Func<object> descriptionResolver)
		{
			SetResourceLabelDelegate(labelResolver);
			SetResourceDescriptionDelegate(descriptionResolver);
		}

		public void SetResourceLabelDelegate(Func<string> labelResolver)
		{
			// Takes over the label: the explicit value and key are cleared so only the delegate
			// supplies Label.
			explicitLabelResolver = true;
			explicitLabel = null;
			explicitLabelKey = null;
			getLabel = labelResolver;
			RaisePropertyChanged(nameof(Label));
		}

		public void SetResourceDescriptionDelegate(Func<object> descriptionResolver)
		{
			explicitDescriptionResolver = true;
			explicitDescription = null;
			explicitDescriptionKey = null;
			getDescription = descriptionResolver;
			RaisePropertyChanged(nameof(Description));
		}

		public virtual void Cleanup()
		{
			if (!IsCleaned)
			{
				// Set before cleanup so repeated calls do nothing.
				IsCleaned = true;
				CleanupResourceDelegates();
			}
		}

		/// <summary>
		/// Keys stay set, and Label and Description fall back to the explicit fields, which are
		/// null whenever a key or delegate was in use.
		/// </summary>
		public void CleanupResourceDelegates()
		{
			explicitLabelResolver = false;
			explicitDescriptionResolver = false;
			getLabel = null;
			getDescription = null;
		}

		/// <summary>
		/// this item as the derived item type <typeparamref name="T"/> it is (e.g. an item of a command list as its UICommand).
		/// </summary>
		public T As<T>() where T : UIDataItem
		{
			// Throws InvalidCastException when this item is not a T.
			return (T)this;
		}
	}
}
