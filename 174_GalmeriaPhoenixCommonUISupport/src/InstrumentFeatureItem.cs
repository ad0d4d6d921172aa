/*
 * A selectable feature item whose identity is its feature id. Equality and the hash code use only
 * FeatureId, so lists and sets treat two items with the same id as one, whatever their checked
 * state. A new item is enabled, visible and unchecked, and it raises CheckedStateChanged only when
 * IsChecked really changes.
 */
using System;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// One selectable instrument feature (battery, volume control, fitting level, hardware capability) as the
    /// selection views show it. An id that carries its type ("HIPC.FittingLevel.Power") is shown by its last part only.
    /// </summary>
    public class InstrumentFeatureItem : UIDataItem
    {
        public InstrumentFeatureItem(string featureId) : this(featureId, false)
        {
        }

        public InstrumentFeatureItem(string featureId, bool hideType)
        {
            if (string.IsNullOrEmpty(featureId))
            {
                throw new InvalidOperationException("Feature Id can not be empty");
            }

            FeatureId = featureId;
            // With hideType, "HIPC.FittingLevel.Power" gives "String.Power". An id without a dot
            // keeps its whole text, since LastIndexOf returns -1 and Substring then starts at 0.
            LabelKey = "String." + (hideType ? featureId.Substring(featureId.LastIndexOf('.') + 1) : featureId);
            IsEnabled = true;
            IsVisible = true;
        }

        public event EventHandler CheckedStateChanged;

        public string FeatureId { get; }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsVisible
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsChecked
        {
            get => GetBackingValue<bool>();
            set
            {
                // The result of SetBackingValue gates the event, so assigning the current value
                // raises nothing.
                if (SetBackingValue(value))
                {
                    CheckedStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override bool Equals(object obj)
        {
            return obj is InstrumentFeatureItem other && other.FeatureId == FeatureId;
        }

        public override int GetHashCode()
        {
            return FeatureId.GetHashCode();
        }
    }
}
