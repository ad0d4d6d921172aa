/*
 * Fills one printed page: elements go into its content panel in the order offered until the height
 * budget given at construction is used up, and the page's header/footer items can later be told
 * the total page count. A false result from TryAddElement means the element was not placed on this
 * page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Shell;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    internal class PageData
    {
        private readonly Panel contentPanel;
        private readonly List<HeaderFooter> headerFooters = new List<HeaderFooter>();

        private double remainingHeight;

        public PageData(FrameworkElement page, Panel contentPanel, double maxContentHeight, IEnumerable<HeaderFooter> headerFooters)
        {
            Page = page;
            this.contentPanel = contentPanel;
            remainingHeight = maxContentHeight;
            this.headerFooters.AddRange(headerFooters);
        }

        public FrameworkElement Page { get; private set; }

        public bool TryAddElement(FrameworkElement element)
        {
            // Space needed includes the vertical margins. For example, height 100 with margins 5
            // and 10 needs 115.
            var neededVerticalSpace = element.ActualHeight + element.Margin.Top + element.Margin.Bottom;

            // A PageBreak is never added, so it always yields false.
            if (!(element is PageBreak))
            {
                // An element offered to an empty panel is accepted even when it is too tall, which
                // can push remainingHeight below zero.
                if (remainingHeight >= neededVerticalSpace || contentPanel.Children.Count == 0)
                {
                    remainingHeight -= neededVerticalSpace;
                    contentPanel.Children.Add(element);
                    return true;
                }
            }

            return false;
        }

        public void UpdateTotalPages(int totalPages)
        {
            headerFooters.ForEach(headerFooter => headerFooter.TotalPages = totalPages);
        }
    }
}
