// No part holds this namespace: using Phoenix.CommonUI.Material.ValueConverter;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A control that holds report header and footer values as dependency properties and builds a
    /// computed page-count string from them; changes to its inputs raise PropertyChanged so
    /// bindings re-read the computed value.
    /// </summary>
    public class HeaderFooter : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to 0; any change raises PropertyChanged for PageNumberOutOfTotalPages, since
        /// that value is computed on each read and has no change notification of its own.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register(
            nameof(PageNumber), typeof(int), typeof(HeaderFooter), new PropertyMetadata(0, OnPageNumberPropertyChanged));

        public static readonly DependencyProperty TotalPagesProperty = DependencyProperty.Register(
            nameof(TotalPages), typeof(int), typeof(HeaderFooter), new PropertyMetadata(0, OnTotalPagesPropertyChanged));

        public static readonly DependencyProperty ReportDateProperty = DependencyProperty.Register(
            nameof(ReportDate), typeof(string), typeof(HeaderFooter));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(HeaderFooter));

        /// <summary>
        /// Resource key of the format string; the value found for it uses {0} for PageNumber and
        /// {1} for TotalPages.
        /// </summary>
        public static readonly DependencyProperty PageNumberOutOfTotalPagesFormatKeyProperty = DependencyProperty.Register(
            nameof(PageNumberOutOfTotalPagesFormatKey), typeof(string), typeof(HeaderFooter), new PropertyMetadata(null, OnPageNumberOutOfTotalPagesFormatKeyPropertyChanged));

        public static readonly DependencyProperty LocaleProperty = DependencyProperty.Register(
    nameof(Locale), typeof(string), typeof(HeaderFooter), new PropertyMetadata(null, OnLocalePropertyChanged));

        public int PageNumber
        {
            get { return (int)GetValue(PageNumberProperty); }
            set { SetValue(PageNumberProperty, value); }
        }

        public int TotalPages
        {
            get { return (int)GetValue(TotalPagesProperty); }
            set { SetValue(TotalPagesProperty, value); }
        }

        public string ReportDate
        {
            get { return (string)GetValue(ReportDateProperty); }
            set { SetValue(ReportDateProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string PageNumberOutOfTotalPagesFormatKey
        {
            get { return (string)GetValue(PageNumberOutOfTotalPagesFormatKeyProperty); }
            set { SetValue(PageNumberOutOfTotalPagesFormatKeyProperty, value); }
        }

        public string Locale
        {
            get { return (string)GetValue(LocaleProperty); }
            set { SetValue(LocaleProperty, value); }
        }

        /// <summary>
        /// Raised only by the change callbacks below, for PageNumberOutOfTotalPages and Locale; the
        /// other dependency properties rely on WPF's own binding notifications.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        public string PageNumberOutOfTotalPages
        {
            get
            {
                // With no key there is nothing to look up, so the result is an empty string rather
                // than a formatted one.
                if (string.IsNullOrEmpty(PageNumberOutOfTotalPagesFormatKey))
                {
                    return string.Empty;
                }

                // The locale is read from PhoenixStringExtension.LocaleProperty on this element,
                // not from this control's Locale property, and may be null.
                string? locale = GetValue(PhoenixStringExtension.LocaleProperty) as string;
                string localizedFormat = PhoenixStringExtension.GetString(PageNumberOutOfTotalPagesFormatKey, locale);
                // The culture is new CultureInfo(locale) only when locale case-insensitively
                // matches the name of a known culture; otherwise, including when it is null,
                // CurrentCulture is used. For example, a format of "{0} / {1}" with PageNumber 3
                // and TotalPages 10 gives "3 / 10". The list of all cultures is built again on
                // every read.
                return string.Format
                (
                    (locale != null && CultureInfo.GetCultures(CultureTypes.AllCultures).Any(x => x.Name.Equals(locale, StringComparison.OrdinalIgnoreCase))) ? new CultureInfo(locale) : CultureInfo.CurrentCulture,
                     localizedFormat,
                    PageNumber,
                    TotalPages
                );
            }
        }

        private static void OnPageNumberPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is HeaderFooter headerFooter)
            {
                headerFooter.PropertyChanged?.Invoke(headerFooter, new PropertyChangedEventArgs("PageNumberOutOfTotalPages"));
            }
        }

        private static void OnTotalPagesPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is HeaderFooter headerFooter)
            {
                headerFooter.PropertyChanged?.Invoke(headerFooter, new PropertyChangedEventArgs("PageNumberOutOfTotalPages"));
            }
        }

        /// <summary>
        /// A new key means a different format string, so bindings must re-read the computed text.
        /// </summary>
        private static void OnPageNumberOutOfTotalPagesFormatKeyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is HeaderFooter headerFooter)
            {
                headerFooter.PropertyChanged?.Invoke(headerFooter, new PropertyChangedEventArgs("PageNumberOutOfTotalPages"));
            }
        }

        /// <summary>
        /// Unlike the other callbacks, this one raises the notification under the name "Locale" and
        /// not PageNumberOutOfTotalPages.
        /// </summary>
        private static void OnLocalePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is HeaderFooter headerFooter)
            {
                headerFooter.PropertyChanged?.Invoke(headerFooter, new PropertyChangedEventArgs("Locale"));
            }
        }
    }
}
