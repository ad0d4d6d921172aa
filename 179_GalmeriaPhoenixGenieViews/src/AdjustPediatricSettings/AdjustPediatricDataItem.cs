/*
 * Turns one SuggestedPediatricDefaultSetting into the display strings of a confirmation row: a
 * header naming the program slot, plus the current and suggested values as localized labels. The
 * constructor only stores its inputs, and Initialize must run before Header, ActualValue or
 * NewValue are read. Resource keys are built from KeyPrefix and the trimmer name through two
 * virtual key methods that subclasses can override.
 */
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    public class AdjustPediatricDataItem
    {
        protected const string KeyPrefix = "String.PediatricSettings.Features";
        private const string NotAvailableKey = "String.NoiseSuppression.NotAvailable";
        private readonly SuggestedPediatricDefaultSetting suggestedPediatricDefaultSetting;
        private readonly IPhoenixStringResolver stringResolver;
        private readonly IProgramInfoProvider programInfoProvider;
        protected string Name { get; }

        public string ActualValue { get; set; }

        public string NewValue { get; set; }

        public string Header { get; set; }

        public AdjustPediatricDataItem(SuggestedPediatricDefaultSetting suggestedPediatricDefaultSetting, IPhoenixStringResolver stringResolver, IProgramInfoProvider programInfoProvider)
        {
            Name = suggestedPediatricDefaultSetting.TrimmerName;
            this.suggestedPediatricDefaultSetting = suggestedPediatricDefaultSetting;
            this.stringResolver = stringResolver;
            this.programInfoProvider = programInfoProvider;
        }

        public void Initialize()
        {
            var headerFormat = stringResolver.GetString(GetHeaderResourceKey());
            var programString = programInfoProvider.GetProgramSlotDisplayString(suggestedPediatricDefaultSetting.Slot);
            Header = string.Format(CultureInfo.InvariantCulture, headerFormat, programString);
            ActualValue = GetValue(suggestedPediatricDefaultSetting.TrimmerValue);
            NewValue = GetValue(suggestedPediatricDefaultSetting.TrimmerNewValue);
        }

        /// <summary>
        /// An empty or null value resolves to the not-available label instead of a per-value key.
        /// The module produces null for read-only trimmers.
        /// </summary>
        private string GetValue(string value)
        {
            var valueKey = string.IsNullOrEmpty(value) ? NotAvailableKey : GetValueResourceKey(value);
            return stringResolver.GetString(valueKey);
        }

        /// <summary>
        /// For example, trimmer name NoiseManagement yields
        /// String.PediatricSettings.Features.NoiseManagement.Header.Format(Program), and the
        /// resolved text is formatted with the program display string as its only argument.
        /// </summary>
        protected virtual string GetHeaderResourceKey() => $@"{KeyPrefix}.{Name}.Header.Format(Program)";

        protected virtual string GetValueResourceKey(string value) => $"{KeyPrefix}.{Name}.{value}.Label";
    }
}
