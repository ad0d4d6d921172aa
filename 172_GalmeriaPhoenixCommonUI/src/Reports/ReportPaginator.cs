namespace Galmeria.Phoenix.CommonUI.Reports;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Galmeria.Phoenix.ApplicationService.LoggingService;

internal static class ReportPaginator
{
	/// <summary>
	/// Prepares a sequence of pages that are ready for printing. The report content is split in multiple pages if it is longer than the maximum page size.
	/// Headers/Footers can be defined to be printed on every page.
	/// Each page can be printed through a PrintDialog or viewed as an FixedPage. 
	/// </summary>
	/// <param name="reportView">View named as Report containing the header/footer templates on the first level and the report content in a ContentControl with name ReportContent</param>
	/// <param name="pageSize">size of report</param>
	/// <param name="displayDateTimeProvider"></param>
	/// <returns></returns>
	internal static IEnumerable<FrameworkElement> CreateReportPages(
		FrameworkElement reportView,
		Size pageSize,
		Lazy<IDisplayDateTimeProvider> displayDateTimeProvider)
	{
		// Anything that is not a ContentControl cannot be split, so it is returned as a single
		// page unchanged.
		var reportContentView = reportView as ContentControl;
		if (reportContentView == null)
		{
			return new FrameworkElement[] { reportView };
		}

		var reportContent = reportContentView.Content as FrameworkElement;
		if (reportContent == null)
		{
			// A ContentControl whose content is not a FrameworkElement yields no pages at all.
			return Array.Empty<FrameworkElement>();
		}

		// Copy DataContext to support binding in headers & footers
		var locale = reportView.GetValue(PhoenixStringExtension.LocaleProperty) as string;
		var reportType = (ReportType)reportView.GetValue(ReportExtensions.ReportTypeProperty);
		var dataContext = reportContent.DataContext;
		// Clearing and resetting the DataContext makes the content's bindings re-evaluate before
		// the content is detached from the report view.
		reportContent.DataContext = null;
		reportContent.DataContext = dataContext;
		reportContent.SetValue(PhoenixStringExtension.LocaleProperty, locale);
		reportContent.SetValue(ReportExtensions.ReportTypeProperty, reportType);
		// The content is detached from the report view so its elements can be re-parented into
		// page panels.
		reportContentView.Content = null;

		// Get title
		var phoenixReportView = reportView as PhoenixReportView;
		ControlTemplate headerTemplate = null;
		ControlTemplate subHeaderTemplate = null;
		ControlTemplate footerTemplate = null;
		string title = null, footerPageNoFormatKey = null;

		if (phoenixReportView != null)
		{
			// Update binding as it may not have been updated yet.
			var titleBinding =
				BindingOperations.GetBindingExpression(
					phoenixReportView,
					PhoenixReportView.TitleProperty);

			// The title binding may not have pushed its value yet, so it is refreshed before Title
			// is read.
			titleBinding?.UpdateTarget();
			title = phoenixReportView.Title;

			var footerPageNoFormatKeyBinding =
				BindingOperations.GetBindingExpression(
					phoenixReportView,
					PhoenixReportView.FooterPageNoFormatKeyProperty);

			footerPageNoFormatKeyBinding?.UpdateTarget();
			footerPageNoFormatKey = phoenixReportView.FooterPageNoFormatKey;
			headerTemplate = phoenixReportView.HeaderTemplate;
			subHeaderTemplate = phoenixReportView.SubHeaderTemplate;
			footerTemplate = phoenixReportView.FooterTemplate;
		}

		// Create pages
		return CreateReportPages(
			reportContent,
			reportView.Resources,
			headerTemplate,
			subHeaderTemplate,
			footerTemplate,
			title,
			dataContext,
			pageSize,
			locale,
			displayDateTimeProvider,
			reportType,
			footerPageNoFormatKey);
	}

    /// <summary>
    /// This is an iterator, so pages are built lazily as the caller enumerates. UpdateTotalPages
    /// runs only after the caller has enumerated every page; a caller that stops early gets footers
    /// without a total.
    /// </summary>
    private static IEnumerable<FrameworkElement> CreateReportPages(
		FrameworkElement reportContent,
		ResourceDictionary resources,
		ControlTemplate headerTemplate,
		ControlTemplate subheaderTemplate,
		ControlTemplate footerTemplate,
		string title,
		object dataContext,
		Size pageSize,
		string locale,
		Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
		ReportType reportType,
		string footerPageNoFormatKey)
	{
		var contentElements = new List<FrameworkElement>();
		var pages = new List<PageData>();

		var nextPageNumber = 1;

		var currentPage = CreatePage(
			nextPageNumber,
			pageSize,
			reportContent.Margin,
			headerTemplate,
			subheaderTemplate,
			footerTemplate,
			title,
			dataContext,
			locale,
			displayDateTimeProvider,
			reportType,
			resources,
			footerPageNoFormatKey);

		pages.Add(currentPage);
		FillContentElements(contentElements, reportContent, resources, locale, reportType);

		// The first page is yielded before any content is measured, so even empty content produces
		// one page with its headers and footers.
		yield return currentPage.Page;

		// Elements are measured against the page area minus the content margins. Header and footer
		// heights are left out here and are only checked in TryAddElement.
		var maxContentSize = new Size(
			pageSize.Width - reportContent.Margin.Left - reportContent.Margin.Right,
			pageSize.Height - reportContent.Margin.Top - reportContent.Margin.Bottom);

		nextPageNumber++;

		// Add contentElements in order to pages
		foreach (var element in contentElements)
		{
			// Skip empty elements
			if (element.Visibility == Visibility.Collapsed)
			{
				continue;
			}

			// Force measure to get desired size
			element.Measure(maxContentSize);
			// Measure followed by Arrange at DesiredSize gives the element a final height before
			// it is placed, and TryAddElement relies on that height.
			element.UpdateLayout();
			element.Arrange(new Rect(new Point(), element.DesiredSize));

			if (!currentPage.TryAddElement(element))
			{
				currentPage =
					CreatePage(
						nextPageNumber,
						pageSize,
						reportContent.Margin,
						headerTemplate,
						subheaderTemplate,
						footerTemplate,
						title,
						dataContext,
						locale,
						displayDateTimeProvider,
						reportType,
						resources,
						footerPageNoFormatKey);
				
				pages.Add(currentPage);
				// The new page is yielded before the element that did not fit is added to it. The
				// element is then added regardless; an element taller than an empty page still
				// goes onto its own page.
				yield return currentPage.Page;
				nextPageNumber++;

				// This is save as the element height is already known.
				currentPage.TryAddElement(element);
			}
		}

		// Update TotalPages in FooterPageNoFormatKey
		pages.ForEach(page => page.UpdateTotalPages(pages.Count));
	}

	/// <summary>
	/// Recursively flattens nested PaginationItemsControls into a flat, ordered list of leaf
	/// elements that can each be placed on a page.
	/// </summary>
	private static void FillContentElements(
		IList<FrameworkElement> contentElements,
		FrameworkElement element,
		ResourceDictionary resources,
		string locale, ReportType reportType)
	{
		if (element.Visibility == Visibility.Collapsed)
		{
			return;
		}

		// Each element merges its parent's resources, so resource lookups still resolve after the
		// element is detached from the report's visual tree.
		element.Resources.MergedDictionaries.Add(resources);

		// - If element is a PaginationItemsControl: Find all child paginable controls and expand the list of content elements
		// - Else: Add element to the list of content elements
		var itemsControl = element as PaginationItemsControl;

		if (itemsControl != null)
		{            			
			foreach (var child in GetItemsToPrint(itemsControl.GetDetachedChildren(locale, reportType)))
			{
				FillContentElements(contentElements, child, element.Resources, locale, reportType);
			}
		}
		else
		{
			// Top alignment keeps the element from stretching to the panel height, so its measured
			// height stays the one used for paging.
			element.VerticalAlignment = VerticalAlignment.Top;
			contentElements.Add(element);
		}
	}

	private static IList<FrameworkElement> GetItemsToPrint(IEnumerable<FrameworkElement> items)
	{
		var result = new List<FrameworkElement>();

		foreach (var item in items)
		{

			// For a ContentPresenter, either its inner PaginationItemsControl is returned so it
			// can be expanded further, or the presenter itself is kept as a single unit.
			if (item is ContentPresenter contentPresenter)
			{
				// Getting the Border from the ContentPresenter before visual children may be made to appear otherwise.
				if (VisualTreeHelper.GetChildrenCount(contentPresenter) == 0)
				{
					// ApplyTemplate builds the presenter's visual child when it has none yet, so
					// the child's type can be inspected.
					contentPresenter.ApplyTemplate();
				}

				if (VisualTreeHelper.GetChildrenCount(contentPresenter) == 0)
				{
					result.Add(contentPresenter);
				}
				else
				{
					var child = VisualTreeUtilities.FindVisualChild<FrameworkElement>(contentPresenter);

					result.Add(child is PaginationItemsControl ? child : contentPresenter);
				}

			}
			else
			{
				result.Add(item);
			}
		}

		return result;
	}
	
	private static PageData CreatePage(
		int pageNumber,
		Size pageSize,
		Thickness pageMargin,
		ControlTemplate headerTemplate,
		ControlTemplate subheaderTemplate,
		ControlTemplate footerTemplate,
		string title,
		object dataContext,
		string locale,
		Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
		ReportType reportType,
		ResourceDictionary resources,
		string footerPageNoFormatKey)
	{
		// Size applied to subelements after subtracting the page margins
		var pageContentWidth = pageSize.Width - pageMargin.Left - pageMargin.Right;
		// If the margins exceed the page size, the full page width is used instead so the size
		// never goes negative.
		if (pageContentWidth < 0)
		{
			typeof(ReportPaginator).Logger().Warn($"Page content width after applying margins is below zero, omitting margins. " +
				$"Page size width={pageSize.Width}, margin left={pageMargin.Left}, margin right={pageMargin.Right}.");
			pageContentWidth = pageSize.Width;
		}

		var pageContentHeight = pageSize.Height - pageMargin.Top - pageMargin.Bottom;
		if (pageContentHeight < 0)
		{
			typeof(ReportPaginator).Logger().Warn($"Page content height after applying margins is below zero, omitting margins. " +
				$"Page size height={pageSize.Height}, margin top={pageMargin.Top}, margin bottom={pageMargin.Bottom}.");
			pageContentHeight = pageSize.Height;
		}

		var maxSize = new Size(pageContentWidth, pageContentHeight);

		// Create grid which is the root of the new page
		var pageGrid = new Grid{Margin = pageMargin};

		// Define rows
		pageGrid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
		pageGrid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
		// Row 2 is star-sized and holds the content. Rows 0, 1 and 3 are auto-sized for the
		// header, sub-header and footer.
		pageGrid.RowDefinitions.Add(new RowDefinition());
		pageGrid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});

        // Create content panel that will contain the printable elements
        var contentPanel = new StackPanel();
		Grid.SetRow(contentPanel, 2);
		pageGrid.Children.Add(contentPanel);

		// Calculate max header height
		var maxHeaderHeight = maxSize.Height;
		var headersAndFooters = new List<HeaderFooter>();

		// Add header
		if (headerTemplate != null)
		{
			var header = CreateHeaderFooter(
				pageNumber,
				maxSize,
				headerTemplate,
				title,
				dataContext,
				locale,
				displayDateTimeProvider,
				reportType,
				resources,
				null);

			Grid.SetRow(header, 0);
			pageGrid.Children.Add(header);
			headersAndFooters.Add(header);
			// ActualHeight is valid here only because CreateHeaderFooter has already measured and
			// arranged the header.
			maxHeaderHeight -= header.ActualHeight;
		}

		// Add sub - header
		if (subheaderTemplate != null)
		{
			var header = CreateHeaderFooter(
				pageNumber,
				maxSize,
				subheaderTemplate,
				title,
				dataContext,
				locale,
				displayDateTimeProvider,
				reportType,
				resources,
				null);

			Grid.SetRow(header, 1);
			pageGrid.Children.Add(header);
			headersAndFooters.Add(header);
			maxHeaderHeight -= header.ActualHeight;
		}

		// Add footer (place at bottom of paper)
		if (footerTemplate != null)
		{
			var footer = CreateHeaderFooter(
				pageNumber,
				maxSize,
				footerTemplate,
				title,
				dataContext,
				locale,
				displayDateTimeProvider,
				reportType,
				resources,
				footerPageNoFormatKey);

			Grid.SetRow(footer, 3);
			pageGrid.Children.Add(footer);
			headersAndFooters.Add(footer);
			maxHeaderHeight -= footer.ActualHeight;
		}
		// Set content panel height as max height (after subtracting header/footer)
		contentPanel.Height = maxHeaderHeight;

		// Return result data
		return new PageData(pageGrid, contentPanel, maxHeaderHeight, headersAndFooters);
    }

	private static HeaderFooter CreateHeaderFooter(
		int pageNumber,
		Size pageSize,
		ControlTemplate template,
		string title,
		object dataContext,
		string locale,
		Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
		ReportType reportType,
		ResourceDictionary resources,
		string footerPageNoFormatKey)
	{
		var result =
			new HeaderFooter
			{
				PageNumber = pageNumber,
				ReportDate = displayDateTimeProvider.Value.ToShortDateString(DateTime.Now), // the local date (the provider formats the value as given; it has no UTC form)
				Template = template,
				PageNumberOutOfTotalPagesFormatKey = footerPageNoFormatKey,
				Title = title,
				DataContext = dataContext,
				Resources = resources,
				Locale = locale
			};

		result.SetValue(PhoenixStringExtension.LocaleProperty, locale);
		result.SetValue(ReportExtensions.ReportTypeProperty, reportType);

		// Force measure to get desired size
		result.Measure(pageSize);
		result.UpdateLayout();
		result.Arrange(new Rect(new Point(), result.DesiredSize));

		return result;
	}
}
