/*
 * Shows the first toolbox items as a single row of five icon buttons. The buttons are built once
 * in the constructor and reconfigured whenever the Items property is replaced. A slot shows one
 * feature item, or becomes a "more" button when there are more items than slots, or is hidden when
 * there is no item for it. Hidden slots stay in the grid, so each child's index always equals its
 * slot number. Button commands are bound back to this view's command properties, so the owner
 * supplies what a tap does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Automation;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

namespace Syrora.OneApp.Module.RemoteControl.UI.Toolbox
{
    public sealed partial class ToolboxCompactView : Grid
    {
        /// <summary>
        /// Must match the five button columns that Create builds (every second column of nine).
        /// </summary>
        private const int AvailableSlots = 5;
        /// <summary>
        /// Evaluates to 4, the last zero-based slot. This is the slot replaced by the "more" button
        /// on overflow.
        /// </summary>
        private const int PenultimateSlot = AvailableSlots - 1; // zero-indexed

        /// <summary>
        /// Read once when the type is first used, so an application with this resource must already
        /// exist by then.
        /// </summary>
        private static readonly double IconButtonSize = Microsoft.Maui.Controls.Application.Current!.GetResource<double>("IconButton_Size");

        // We use these styles as embedded resources (they cannot be set in the .xaml)
        private static readonly Lazy<Style> SecondaryIconButtonStyle = new(Microsoft.Maui.Controls.Application.Current!.GetResource<Style>("SecondaryIconButtonStyle"));
        private static readonly Lazy<Style> TertiaryIconButtonStyle = new(Microsoft.Maui.Controls.Application.Current!.GetResource<Style>("TertiaryIconButtonStyle"));

        /// <summary>
        /// Only assigning a new list raises OnItemsPropertyChanged. Changing the same list in place
        /// does not refresh the buttons.
        /// </summary>
        [BindableProperty(typeof(IReadOnlyList<ToolboxItem>), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnItemsPropertyChanged))]
        public static readonly BindableProperty ItemsProperty;

        /// <summary>
        /// Combined with each feature item's own IsEnabled in SetAsFeature. The "more" button does
        /// not read it.
        /// </summary>
        [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay)]
        public static readonly BindableProperty InteractionsEnabledProperty;

        [BindableProperty(typeof(ICommand), BindingMode = BindingMode.TwoWay)]
        public static readonly BindableProperty OpenMoreCommandProperty;

        [BindableProperty(typeof(ICommand), BindingMode = BindingMode.TwoWay)]
        public static readonly BindableProperty ExecuteFeatureCommandProperty;

        public ToolboxCompactView()
        {
            Create();
        }

        // For new views, create them upfront
        private void Create()
        {
            // Five fixed columns sized like the icon button hold the buttons at even indices. The
            // four star columns between them split the leftover width equally as spacing.
            ColumnDefinitions =
            [
                new ColumnDefinition(IconButtonSize),	new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(IconButtonSize), 	new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(IconButtonSize),	new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(IconButtonSize),	new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(IconButtonSize)
            ];

            HeightRequest = IconButtonSize;

            Padding = new Thickness(4, 0);

            // Stepping by 2 puts buttons only in columns 0, 2, 4, 6 and 8. This adds exactly five
            // children, in slot order.
            for (var index = 0; index < ColumnDefinitions.Count; index += 2)
            {
                var iconButton = new IconButton { HorizontalOptions = LayoutOptions.Center }
                    .WrapInDynamicAutomationIdWrapper();

                // Hide is setting the opacity to 0 - Which makes it invisible and yet it still counts as a
                // child we can step through later.
                // Also InputTransparent is there to disable interaction so the Tap Gesture Recognizer won't register a tap
                Hide(iconButton);

                this.Add(iconButton, index, 0);
            }
        }

        /// <summary>
        /// Static callback required by the bindable property. It reaches the instance by casting
        /// the bindable.
        /// </summary>
        private static void OnItemsPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is ToolboxCompactView compactView)
            {
                compactView.UpdateItems();
            }
        }

        private void UpdateItems()
        {
            // Assumes Children[0..4] are the slot buttons added by Create. Any child of another
            // type is skipped rather than reconfigured.
            for (var index = 0; index < AvailableSlots; index++)
            {
                if (Children[index] is not DynamicAutomationIdWrapper<IconButton> iconButtonWrapper)
                {
                    continue;
                }

                UpdateButton(iconButtonWrapper, index);
            }
        }

        private void UpdateButton(DynamicAutomationIdWrapper<IconButton> wrapper, int index)
        {
            // A null Items list counts as empty, so every slot is hidden.
            var itemsCount = Items?.Count ?? 0;

            // Example: with 3 items, slots 3 and 4 are hidden and their automation ids are reset
            // to default.
            if (index >= itemsCount)
            {
                Hide(wrapper);
                wrapper.UpdateAutomationId(default);

                return;
            }

            // Example: with 7 items, slots 0–3 show items 0–3 and slot 4 becomes "more". Items 4–6
            // are reachable only through OpenMoreCommand. With exactly 5 items, all five show as
            // features.
            if (index == PenultimateSlot && itemsCount > AvailableSlots)
            {
                SetAsMore(wrapper);
            }
            else if (Items is not null)
            {
                SetAsFeature(wrapper, Items[index]);
            }
        }

        private void SetAsFeature(DynamicAutomationIdWrapper<IconButton> wrapper, ToolboxItem toolboxItem)
        {
            if (wrapper.WrappedView is not { } iconButton)
            {
                return;
            }

            // No volume source is passed, and the returned name is not used here.
            var (automationId, imagePath, _) = toolboxItem.GetUiProperties();

            wrapper.UpdateAutomationId(automationId);

            // The item becomes the binding context, so the source-less bindings to IsSelected and
            // IsEnabled below resolve against the item.
            iconButton.BindingContext = toolboxItem;
            iconButton.Style = SecondaryIconButtonStyle.Value;
            iconButton.SetAppThemeImage(imagePath);
            iconButton.SetBinding(ButtonBase.IsSelectedProperty, nameof(ToolboxItem.IsSelected));

            // The All condition makes the button enabled only while both the item's IsEnabled and
            // the view's InteractionsEnabled are true.
            var multiBinding = new MultiBinding
            {
                Converter = new CommunityToolkit.Maui.Converters.VariableMultiValueConverter
                {
                    ConditionType = CommunityToolkit.Maui.Converters.MultiBindingCondition.All
                }
            };

            multiBinding.Bindings.Add(new Binding("IsEnabled"));
            // An explicit Source makes this binding read the view rather than the item set as the
            // binding context.
            multiBinding.Bindings.Add(new Binding { Source = this, Path = nameof(InteractionsEnabled) });

            iconButton.SetBinding(IsEnabledProperty, multiBinding);

            iconButton.SetBinding(ButtonBase.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(ExecuteFeatureCommand)
            });

            // The feature command receives the tapped item as its parameter.
            iconButton.CommandParameter = toolboxItem;

            Show(wrapper);
        }

        private void SetAsMore(DynamicAutomationIdWrapper<IconButton> wrapper)
        {
            if (wrapper.WrappedView is not { } iconButton)
            {
                return;
            }

            // Style, image, state and command are all replaced, so that nothing left from a
            // feature shown earlier in this slot remains visible.
            wrapper.UpdateAutomationId("RemoteControl_SoundControlView_More_IconButton");

            iconButton.Style = TertiaryIconButtonStyle.Value;
            iconButton.SetAppThemeImage("icon_more_meat_balls_SVG");

            // Assigned directly rather than bound, because the "more" button has no item to take
            // state from.
            iconButton.IsSelected = false;
            iconButton.IsEnabled = true;

            iconButton.SetBinding(ButtonBase.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(OpenMoreCommand)
            });

            // Cleared because a previous feature configuration may have left an item as the
            // parameter.
            iconButton.CommandParameter = null;

            Show(wrapper);
        }

        /// <summary>
        /// Opacity 0 keeps the element in the layout and in Children, so columns and slot indices
        /// do not shift. InputTransparent stops it from receiving taps while invisible.
        /// </summary>
        private static void Hide(VisualElement element)
        {
            element.Opacity = 0;
            element.InputTransparent = true;
        }

        /// <summary>
        /// Reverses both parts of Hide. It is always called last, after the button is fully
        /// configured.
        /// </summary>
        private static void Show(VisualElement element)
        {
            element.Opacity = 1;
            element.InputTransparent = false;
        }
    }
}
