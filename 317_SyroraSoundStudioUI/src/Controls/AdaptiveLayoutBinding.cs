using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Syrora.SoundStudio.UI.Controls
{
    [GeneratedCode("SoundStudio.AdaptiveLayoutManager", "1.0")]
    public sealed class AdaptiveLayoutBinding : MarkupExtension
    {
        public AdaptiveLayoutBinding()
        {
            this.RelativeSource = RelativeSource.Self;
            this.Mode = BindingMode.OneWay;
        }

        public AdaptiveLayoutBinding(AdaptiveLayoutProperty property)
            : this()
        {
            this.Property = property;
        }

        public AdaptiveLayoutBinding(AdaptiveLayoutProperty property, IValueConverter converter)
            : this()
        {
            this.Property = property;
            this.Converter = converter;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding
                          {
                              Path = new PropertyPath("(0)", PropertyMap[this.Property]),
                              Mode = this.Mode,
                              NotifyOnSourceUpdated = this.NotifyOnSourceUpdated,
                              NotifyOnTargetUpdated = this.NotifyOnTargetUpdated,
                              NotifyOnValidationError = this.NotifyOnValidationError,
                              UpdateSourceExceptionFilter = this.UpdateSourceExceptionFilter,
                              UpdateSourceTrigger = this.UpdateSourceTrigger,
                              ValidatesOnDataErrors = this.ValidatesOnDataErrors,
                              ValidatesOnExceptions = this.ValidatesOnExceptions,
                              ValidatesOnNotifyDataErrors = this.ValidatesOnNotifyDataErrors
                          };

            if (this.Source != null)
            {
                binding.Source = this.Source;
            }
            if (this.ElementName != null)
            {
                binding.ElementName = this.ElementName;
            }
            if (this.RelativeSource != null && this.Source == null && this.ElementName == null)
            {
                binding.RelativeSource = this.RelativeSource;
            }
            if (this.StringFormat != null)
            {
                binding.StringFormat = this.StringFormat;
            }

            if (this.Converter != null)
            {
                binding.Converter = this.Converter;
            }
            if (this.ConverterParameter != null)
            {
                binding.ConverterParameter = this.ConverterParameter;
            }
            if (this.ConverterCulture != null)
            {
                binding.ConverterCulture = this.ConverterCulture;
            }

            return binding.ProvideValue(serviceProvider);
        }

        private static readonly Dictionary<AdaptiveLayoutProperty, DependencyProperty> PropertyMap =
            new Dictionary<AdaptiveLayoutProperty, DependencyProperty>
            {
                { AdaptiveLayoutProperty.Size, AdaptiveLayoutManager.SizeProperty },
                { AdaptiveLayoutProperty.AtLeastSmall, AdaptiveLayoutManager.AtLeastSmallProperty },
                { AdaptiveLayoutProperty.MoreThanSmall, AdaptiveLayoutManager.MoreThanSmallProperty },
                { AdaptiveLayoutProperty.AtMostSmall, AdaptiveLayoutManager.AtMostSmallProperty },
                { AdaptiveLayoutProperty.LessThanSmall, AdaptiveLayoutManager.LessThanSmallProperty },
                { AdaptiveLayoutProperty.AtLeastMedium, AdaptiveLayoutManager.AtLeastMediumProperty },
                { AdaptiveLayoutProperty.MoreThanMedium, AdaptiveLayoutManager.MoreThanMediumProperty },
                { AdaptiveLayoutProperty.AtMostMedium, AdaptiveLayoutManager.AtMostMediumProperty },
                { AdaptiveLayoutProperty.LessThanMedium, AdaptiveLayoutManager.LessThanMediumProperty },
                { AdaptiveLayoutProperty.AtLeastNormal, AdaptiveLayoutManager.AtLeastNormalProperty },
                { AdaptiveLayoutProperty.MoreThanNormal, AdaptiveLayoutManager.MoreThanNormalProperty },
                { AdaptiveLayoutProperty.AtMostNormal, AdaptiveLayoutManager.AtMostNormalProperty },
                { AdaptiveLayoutProperty.LessThanNormal, AdaptiveLayoutManager.LessThanNormalProperty },
                { AdaptiveLayoutProperty.AtLeastLarge, AdaptiveLayoutManager.AtLeastLargeProperty },
                { AdaptiveLayoutProperty.MoreThanLarge, AdaptiveLayoutManager.MoreThanLargeProperty },
                { AdaptiveLayoutProperty.AtMostLarge, AdaptiveLayoutManager.AtMostLargeProperty },
                { AdaptiveLayoutProperty.LessThanLarge, AdaptiveLayoutManager.LessThanLargeProperty }
            };

        [ConstructorArgument("property")]
        public AdaptiveLayoutProperty Property { get; set; }

        [ConstructorArgument("converter")]
        [DefaultValue("")]
        public IValueConverter Converter { get; set; }

        [DefaultValue("")]
        [TypeConverter(typeof(CultureInfoIetfLanguageTagConverter))]
        public CultureInfo ConverterCulture { get; set; }

        [DefaultValue("")]
        public object ConverterParameter { get; set; }

        public BindingMode Mode { get; set; }

        [DefaultValue(false)]
        public bool NotifyOnSourceUpdated { get; set; }

        [DefaultValue(false)]
        public bool NotifyOnTargetUpdated { get; set; }

        [DefaultValue(false)]
        public bool NotifyOnValidationError { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UpdateSourceExceptionFilterCallback UpdateSourceExceptionFilter { get; set; }

        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }

        [DefaultValue(false)]
        public bool ValidatesOnDataErrors { get; set; }

        [DefaultValue(false)]
        public bool ValidatesOnExceptions { get; set; }

        [DefaultValue(true)]
        public bool ValidatesOnNotifyDataErrors { get; set; }

        [DefaultValue("")]
        public RelativeSource RelativeSource { get; set; }

        public object Source { get; set; }

        [DefaultValue("")]
        public string ElementName { get; set; }

        [DefaultValue("")]
        public string StringFormat { get; set; }
    }
}
