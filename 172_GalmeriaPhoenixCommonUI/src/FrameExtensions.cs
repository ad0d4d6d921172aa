/*
 * Attached properties that let a WPF element give its frame level as text, either an integer or
 * "AUTO", and turn it into an integer ActualFrameLevel that inherits down the element tree. A
 * change to FrameLevel or FrameLevelAlternationCount leads to UpdateFrameLevel. If the element is
 * loaded, the update is queued on the dispatcher at Background priority; otherwise it runs once
 * from the element's Loaded event. An explicit level is parsed and stored as is. AUTO walks the
 * visual ancestors to the nearest one with an ActualFrameLevel and takes the next level, cycling
 * within the alternation count.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Provides attached properties for managing styling frames.
	/// </summary>
	public static class FrameExtensions
    {
        /// <summary>
        /// Identifies the FrameLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty FrameLevelProperty =
            DependencyProperty.RegisterAttached(
                    "FrameLevel",
                    typeof(string),
                    typeof(FrameExtensions),
                    new FrameworkPropertyMetadata(null, OnFrameLevelChanged));

        /// <summary>
        /// Identifies the FrameLevelAlternationCount dependency property.
        /// </summary>
        public static readonly DependencyProperty FrameLevelAlternationCountProperty =
            DependencyProperty.RegisterAttached(
                    "FrameLevelAlternationCount",
                    typeof(int),
                    typeof(FrameExtensions),
                    new FrameworkPropertyMetadata(
                            int.MaxValue,
                            FrameworkPropertyMetadataOptions.Inherits,
                            new PropertyChangedCallback(OnAlternationCountChanged)));

        /// <summary>
        /// Identifies the ActualFrameLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualFrameLevelProperty =
            DependencyProperty.RegisterAttached(
                    "ActualFrameLevel",
                    typeof(int?),
                    typeof(FrameExtensions),
                    new FrameworkPropertyMetadata(
                            null,
                            FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets framework element's FrameLevel value.
        /// </summary>
        public static string GetFrameLevel(DependencyObject obj)
        {
            return (string)obj.GetValue(FrameLevelProperty);
        }

        /// <summary>
        /// Sets framework element's FrameLevel value.
        /// </summary>
        public static void SetFrameLevel(DependencyObject obj, string value)
        {
            obj.SetValue(FrameLevelProperty, value);
        }

        /// <summary>
        /// Gets framework element's value of FrameLevelAlternationCount.
        /// </summary>
        public static int GetFrameLevelAlternationCount(DependencyObject obj)
        {
            return (int)obj.GetValue(FrameLevelAlternationCountProperty);
        }

        /// <summary>
        /// Sets framework element's value of FrameLevelAlternationCount.
        /// </summary>
        public static void SetFrameLevelAlternationCount(DependencyObject obj, int value)
        {
            obj.SetValue(FrameLevelAlternationCountProperty, value);
        }

        /// <summary>
        /// Gets framework element's value of ActualFrameLevel.
        /// </summary>
        public static int? GetActualFrameLevel(DependencyObject obj)
        {
            // Null means neither this element nor an ancestor it inherits from has a computed
            // level; SetAutoFrameLevel treats null as a signal to keep walking upward.
            return (int?)obj.GetValue(ActualFrameLevelProperty);
        }

        /// <summary>
        /// Sets framework element's value of ActualFrameLevel.
        /// </summary>
        public static void SetActualFrameLevel(DependencyObject obj, int? value)
        {
            obj.SetValue(ActualFrameLevelProperty, value);
        }

        /// <summary>
        /// Handle alternation count change.
        /// </summary>
        private static void OnAlternationCountChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e)
        {
            var frame = d as FrameworkElement;
            if (frame != null)
            {
                // The current FrameLevel is read here because this change carries only the count;
                // with no FrameLevel set, UpdateFrameLevel does nothing, so the count alone never
                // produces a level.
                var frameLevel = (string)frame.GetValue(FrameLevelProperty);

                if (frame.IsLoaded)
                {
                    // The lambda captures the level read above, so each change queues its own
                    // update with the value current at that moment.
                    frame.Dispatcher.BeginInvoke(
                                () => UpdateFrameLevel(frame, frameLevel),
                                System.Windows.Threading.DispatcherPriority.Background);
                }

                else
                {
                    // OnFrameLoaded removes itself and reads FrameLevel again when it runs, so it
                    // picks up whatever value is current by then.
                    frame.Loaded += OnFrameLoaded;
                }
            }
        }

        /// <summary>
        /// Handle framelevel change.
        /// </summary>
        private static void OnFrameLevelChanged(
                DependencyObject d,
                DependencyPropertyChangedEventArgs e)
        {
            var frame = d as FrameworkElement;
            if (frame != null)
            {
                // Clearing FrameLevel to null schedules nothing, so ActualFrameLevel keeps its
                // last computed value.
                if (e.NewValue != null)
                {
                    var frameLevel = e.NewValue as string;

                    if (frame.IsLoaded)
                    {
                        frame.Dispatcher.BeginInvoke(
                                    () => UpdateFrameLevel(frame, frameLevel),
                                    System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        frame.Loaded += OnFrameLoaded;
                    }
                }
            }
        }

        /// <summary>
        /// Handle element loaded event.
        /// </summary>
        private static void OnFrameLoaded(object sender, RoutedEventArgs e)
        {
            var frame = (FrameworkElement)sender;
            // Unsubscribing first stops later Loaded events, such as the element being re-added to
            // a tree, from recomputing the level through this handler.
            frame.Loaded -= OnFrameLoaded;

            string frameLevel = ((FrameworkElement)frame).GetValue(FrameLevelProperty) as string;

            UpdateFrameLevel(frame, frameLevel);
        }

        /// <summary>
        /// Update the actualFrameLevel depending on the frameLevel.
        /// </summary>
        private static void UpdateFrameLevel(DependencyObject frame, string frameLevel)
        {
            if (!string.IsNullOrEmpty(frameLevel))
            {
                // The comparison ignores case, so "auto", "Auto" and "AUTO" all select automatic
                // mode; any other non-empty text is treated as a number.
                if (frameLevel.ToUpperInvariant() == "AUTO")
                {
                    //Calculate based on parent
                    SetAutoFrameLevel(frame);
                }
                else
                {
                    TrySetExplicitFrameLevel(frame, frameLevel);
                }
            }
        }

        /// <summary>
        /// Set frame level and support ActualFrameLevel update.
        /// </summary>
        private static void TrySetExplicitFrameLevel(DependencyObject frame, string frameLevel)
        {
            // int.TryParse accepts surrounding whitespace and a sign, so " 3 " stores 3 and "-1"
            // stores -1.
            if (int.TryParse(frameLevel, out int frameLevelValue))
            {
                frame.SetValue(ActualFrameLevelProperty, frameLevelValue);
            }
            else
            {
                // The exception is raised from the queued dispatcher call or the Loaded handler,
                // not from SetFrameLevel itself.
                throw new ArgumentException("Frame level property value is not valid.", nameof(frameLevel));
            }
        }

        /// <summary>
        /// Automatically set the frame level of frame based on parent frame.
        /// </summary>
        private static void SetAutoFrameLevel(DependencyObject frame)
        {
            // With no ancestor holding a level, parentLevel stays 0, so an AUTO frame at the top
            // gets level 1.
            var parentLevel = 0;
            DependencyObject parent;
            var parentObj = frame;

            //Find out the nearest parenet with non-null actual frame level.
            while ((parent = VisualTreeHelper.GetParent(parentObj)) != null)
            {
                parentObj = parent;
                // GetValue returns the effective value, which includes a level inherited from
                // further up, not only one set on this parent.
                var currentParentLevel = (int?)parent.GetValue(ActualFrameLevelProperty);

                if (currentParentLevel.HasValue)
                {
                    parentLevel = (int)currentParentLevel;
                    break;
                }
            }

            // The count is inherited and defaults to int.MaxValue, so by default levels simply
            // count upward without wrapping.
            var alternationCount = (int)frame.GetValue(FrameLevelAlternationCountProperty);

            if (alternationCount <= 0)
            {
                // Rejecting zero here comes before the modulo below, which would otherwise divide
                // by zero.
                throw new ArgumentException("Invalid alternation count specified. Alternation count need to be an integer greater than 0");
            }

            //Set current frame value.
            var frameLevel = (parentLevel % alternationCount) + 1;

            // The result runs from 1 to the count for non-negative parent levels. For example,
            // with a count of 3, parent levels 0, 1, 2 and 3 give 1, 2, 3 and 1, and an explicit
            // parent level of 5 gives 5 % 3 + 1 = 3.
            frame.SetValue(ActualFrameLevelProperty, frameLevel);
        }
    }
}
