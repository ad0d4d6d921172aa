using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Discrete slider that uses animation for snapping thumb on dragging and on changing value through Value property.
    /// Also supports setting Items that will be assigned as Ticks.
    /// </summary>
    public class AnimatedDiscreteSlider : PhoenixSlider, INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region EventsAndDelegates
        /// <summary>
        /// Raised only for the CLR properties LastItemIndex and ThumbToolTipContent, which are
        /// computed from Items and Value and have no change notification of their own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Fields
        /// <summary>
        /// Bindable property object on AnimatedDiscreteSlider representing Items that will represent ticks represented as ComboBoxItem objects.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                return (ItemCollection)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        /// <summary>
        /// Bindable property object on AnimatedDiscreteSlider representing Items that will represent ticks represented as ComboBoxItem objects.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(nameof(Items), typeof(ItemCollection), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null, ItemsChangedCallback));

        /// <summary>
        /// This is the highest valid index in Items. Three items give 2, null Items gives 0, and an
        /// empty collection gives -1. It is re-announced on every Items assignment or collection
        /// change.
        /// </summary>
        public double LastItemIndex
        {
            get
            {
                if (Items is not null)
                {
                    return Items.Count - 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The int cast truncates toward zero, so a Value of 2.7 reads item 2. An index outside
        /// Items, or an item that is not an IUICommand, yields null.
        /// </summary>
        public object ThumbToolTipContent
        {
            get
            {
                // Round to integer value.
                int currentValue = (int)Value;

                if (currentValue >= 0 && currentValue < Items.Count)
                {
                    return ((Items[currentValue] as IUICommand)?.Description);
                }

                return null;
            }
        }

        /// <summary>
        /// Offered the new Value on every Value change, including the one made when a drag is
        /// committed.
        /// </summary>
        public UICommand CommitValueCommand
        {
            get
            {
                return (UICommand)GetValue(CommitValueCommandProperty);
            }
            set
            {
                SetValue(CommitValueCommandProperty, value);
            }
        }

        public static readonly DependencyProperty CommitValueCommandProperty =
            DependencyProperty.Register(nameof(CommitValueCommand), typeof(UICommand), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null));

        private NotifyCollectionChangedEventHandler itemsCollectionChangedHandler;
        private PropertyChangedEventHandler itemPropertyChangedHandler;
        private readonly List<UICommand> subscribedItems = new List<UICommand>();

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one. The
        /// local handlers capture this slider and this call's args, so a later collection change
        /// reruns the whole update with the old and new collections of the Items assignment, not
        /// with the change details.
        /// </summary>
        public static void ItemsChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (o is AnimatedDiscreteSlider slider)
            {
                if (args.OldValue is INotifyCollectionChanged oldItems)
                {
                    oldItems.CollectionChanged -= slider.itemsCollectionChangedHandler;
                }
                if (args.NewValue is INotifyCollectionChanged newItems)
                {
                    slider.itemsCollectionChangedHandler = Items_CollectionChanged;
                    newItems.CollectionChanged += slider.itemsCollectionChangedHandler;
                }

                UpdateItems(slider, args);

                void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
                {
                    UpdateItems(slider, args);
                }

                // Order: announce LastItemIndex, rewire per-item PropertyChanged, then recompute
                // CanBeModified from the current IsEnabled values.
                void UpdateItems(AnimatedDiscreteSlider sourceSlider, DependencyPropertyChangedEventArgs e)
                {
                    sourceSlider.NotifyPropertyChanged(nameof(LastItemIndex));
                    HandleItemsChanged(e);
                    UpdateCanBeModifiedProperty(sourceSlider);
                }

                /// <summary>
                /// Handles changing a Collection of Items.
                /// Resubscribes to PropertyChanged events.
                /// </summary>
                /// <param name="e">Changed object args.</param>
                void HandleItemsChanged(DependencyPropertyChangedEventArgs e)
                {
                    // Only UICommand items are watched. Other item types never refresh the tooltip
                    // or CanBeModified.
                    foreach (var subscribedItem in slider.subscribedItems)
                    {
                        subscribedItem.PropertyChanged -= slider.itemPropertyChangedHandler;
                    }
                    slider.subscribedItems.Clear();
                    slider.itemPropertyChangedHandler = SelectableItemPropertyChangedHandler;

                    if (e.NewValue is ItemCollection newCollection)
                    {
                        foreach (var item in newCollection)
                        {
                            if (item is UICommand iuiCommandTo)
                            {
                                iuiCommandTo.PropertyChanged += slider.itemPropertyChangedHandler;
                                slider.subscribedItems.Add(iuiCommandTo);
                            }
                        }
                    }
                }

                /// <summary>
                /// On source property changed, notifies AnimatedDiscreteSlider to update UI components.
                /// </summary>
                /// <param name="sender">UICommand that is updated.</param>
                /// <param name="e">Object changed properties.</param>
                void SelectableItemPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
                {
                    // Underlying items source updated with data.
                    if (e.PropertyName == nameof(UICommand.DescriptionKey))
                    {
                        // The tooltip is re-read on a DescriptionKey change. The early return
                        // skips the CanBeModified recompute, which only IsEnabled affects.
                        slider.NotifyPropertyChanged(nameof(ThumbToolTipContent));
                        return;
                    }

                    if (e.PropertyName == nameof(UICommand.IsEnabled))
                    {
                        UpdateCanBeModifiedProperty(slider);
                    }
                }
            }

        }

        /// <summary>
        /// CanBeModified is true when at least one UICommand item is enabled. Null Items, an empty
        /// collection, or one with no UICommand items gives false.
        /// </summary>
        private static void UpdateCanBeModifiedProperty(AnimatedDiscreteSlider slider)
        {
            if (slider.Items != null)
            {
                slider.CanBeModified = slider.Items.OfType<UICommand>().Any(x => x.IsEnabled);
            }
            else
            {
                slider.CanBeModified = false;
            }
        }

        /// <summary>
        /// Animated value of a dragging thumb component.
        /// </summary>
        public double AnimatedValue
        {
            get
            {
                return (double)GetValue(AnimatedValueProperty);
            }
            set
            {
                SetValue(AnimatedValueProperty, value);
            }
        }

        /// <summary>
        /// Animated value of a dragging thumb component.
        /// </summary>
        public static readonly DependencyProperty AnimatedValueProperty =
            DependencyProperty.Register(nameof(AnimatedValue), typeof(double), typeof(AnimatedDiscreteSlider), new PropertyMetadata(0.0));

        /// <summary>
        /// EasingFunction for Thumb circle animation after dragging is completed.
        /// </summary>
        public IEasingFunction DragCompletedAnimationEasingFunction
        {
            get
            {
                return (IEasingFunction)GetValue(DragCompletedAnimationEasingFunctionProperty);
            }
            set
            {
                SetValue(DragCompletedAnimationEasingFunctionProperty, value);
            }
        }

        /// <summary>
        /// EasingFunction for Thumb circle animation after dragging is completed.
        /// </summary>
        public static readonly DependencyProperty DragCompletedAnimationEasingFunctionProperty =
            DependencyProperty.Register(nameof(DragCompletedAnimationEasingFunction), typeof(IEasingFunction), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null));

        /// <summary>
        /// Animation time for Thumb circle animation after dragging is completed.
        /// </summary>
        public double DragCompletedAnimationTime
        {
            get
            {
                return (double)GetValue(DragCompletedAnimationTimeProperty);
            }
            set
            {
                SetValue(DragCompletedAnimationTimeProperty, value);
            }
        }

        /// <summary>
        /// Animation time for Thumb circle animation after dragging is completed.
        /// </summary>
        public static readonly DependencyProperty DragCompletedAnimationTimeProperty =
            DependencyProperty.Register(nameof(DragCompletedAnimationTime), typeof(double), typeof(AnimatedDiscreteSlider), new PropertyMetadata(0.0));

        /// <summary>
        /// EasingFunction for Thumb circle animation after Value is changed.
        /// </summary>
        public IEasingFunction ValueChangedEasingFunction
        {
            get
            {
                return (IEasingFunction)GetValue(ValueChangedEasingFunctionProperty);
            }
            set
            {
                SetValue(ValueChangedEasingFunctionProperty, value);
            }
        }

        /// <summary>
        /// EasingFunction for Thumb circle animation after Value is changed.
        /// </summary>
        public static readonly DependencyProperty ValueChangedEasingFunctionProperty =
            DependencyProperty.Register(nameof(ValueChangedEasingFunction), typeof(IEasingFunction), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null));

        /// <summary>
        /// Animation time for Thumb circle animation after Value is changed.
        /// </summary>
        public double ValueChangedAnimationTime
        {
            get
            {
                return (double)GetValue(ValueChangedAnimationTimeProperty);
            }
            set
            {
                SetValue(ValueChangedAnimationTimeProperty, value);
            }
        }

        /// <summary>
        /// Animation time for Thumb circle animation after Value is changed.
        /// </summary>
        public static readonly DependencyProperty ValueChangedAnimationTimeProperty =
            DependencyProperty.Register(nameof(ValueChangedAnimationTime), typeof(double), typeof(AnimatedDiscreteSlider), new PropertyMetadata(0.0));

        /// <summary>
        /// If there are aby enabled elements in Items, set to true.
        /// </summary>
        public bool CanBeModified
        {
            get
            {
                return (bool)GetValue(CanBeModifiedProperty);
            }
            set
            {
                SetValue(CanBeModifiedProperty, value);
            }
        }

        /// <summary>
        /// If there are aby enabled elements in Items, set to true.
        /// </summary>
        public static readonly DependencyProperty CanBeModifiedProperty =
            DependencyProperty.Register(nameof(CanBeModified), typeof(bool), typeof(AnimatedDiscreteSlider), new PropertyMetadata(false));

        /// <summary>
        /// The attached Item*Visible and SliderBackgroundDataTemplate values default to false or
        /// null, and this class only stores them.
        /// </summary>
        public static void SetItemLabelsVisible(DependencyObject element, bool value)
        {
            element.SetValue(ItemLabelsVisibleProperty, value);
        }

        public static bool GetItemLabelsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(ItemLabelsVisibleProperty);
        }

        public static readonly DependencyProperty ItemLabelsVisibleProperty =
            DependencyProperty.RegisterAttached("ItemLabelsVisible", typeof(bool), typeof(AnimatedDiscreteSlider), new PropertyMetadata(false));

        public static void SetItemIconsVisible(DependencyObject element, bool value)
        {
            element.SetValue(ItemIconsVisibleProperty, value);
        }

        public static bool GetItemIconsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(ItemIconsVisibleProperty);
        }

        public static readonly DependencyProperty ItemIconsVisibleProperty =
            DependencyProperty.RegisterAttached("ItemIconsVisible", typeof(bool), typeof(AnimatedDiscreteSlider), new PropertyMetadata(false));

        public static void SetItemValueIndicatorsVisible(DependencyObject element, bool value)
        {
            element.SetValue(ItemValueIndicatorsVisibleProperty, value);
        }

        public static bool GetItemValueIndicatorsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(ItemValueIndicatorsVisibleProperty);
        }
        public static readonly DependencyProperty ItemValueIndicatorsVisibleProperty =
            DependencyProperty.RegisterAttached("ItemValueIndicatorsVisible", typeof(bool), typeof(AnimatedDiscreteSlider), new PropertyMetadata(false));

        public static void SetSliderBackgroundDataTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(SliderBackgroundDataTemplateProperty, value);
        }

        public static DataTemplate GetSliderBackgroundDataTemplate(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(SliderBackgroundDataTemplateProperty);
        }

        public static readonly DependencyProperty SliderBackgroundDataTemplateProperty =
            DependencyProperty.RegisterAttached("SliderBackgroundDataTemplate", typeof(DataTemplate), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(AnimatedDiscreteSlider), new PropertyMetadata(null));

        #endregion

        #region Constructors
        public AnimatedDiscreteSlider()
        {
            // Force execution of this handle first to properly check new Value and update Thumb.
            dragCompletedHandler += Thumb_DragCompleted;
        }
        #endregion

        #region Methods
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Drag completed handler called when Thumb reports end of dragging.
        /// In this case, we can execute value commit handler.
        /// </summary>
        /// <param name="sender">Sending slider.</param>
        /// <param name="e">DragCompletedEventArgs</param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Cache value of Value representing previous selection.
            var oldValue = Value;

            // Snaps the dragged position to the nearest index. Math.Round rounds midpoints to
            // even, so 1.5 gives 2 and 2.5 also gives 2.
            int millisecondCheck = (int)Math.Round(AnimatedValue);

            // If the target item cannot execute (disabled, not an IUICommand, or Items null),
            // Value is left alone and the thumb slides back to the previous index.
            if (CanExecuteSelectedItem(millisecondCheck))
            {
                // Setting Value runs OnValueChanged, which starts its own animation and invokes
                // CommitValueCommand before the item's command below. If the drop lands on the
                // current index, Value does not change, so none of that runs, but the item command
                // still executes.
                this.Value = millisecondCheck;
                // The animation started after this replaces the one OnValueChanged began, so a
                // committed drag uses the drag-completed time and easing.
                TryExecuteSelectedItem(millisecondCheck);

                // Animate change
                AnimateThumbValueTo(Value, DragCompletedAnimationTime, DragCompletedAnimationEasingFunction);
            }
            else
            {
                // Animate change
                AnimateThumbValueTo(oldValue, DragCompletedAnimationTime, DragCompletedAnimationEasingFunction);
            }
        }

        /// <summary>
        /// Animate "drop" effect to the position of nearest discrete Value.
        /// </summary>
        /// <param name="value">Value of the current Thumb position.</param>
        /// <param name="animationTime">Time of animation, in seconds.</param>
        /// <param name="easingFunction">Easing function for the animation.</param>
        private void AnimateThumbValueTo(double value, double animationTime, IEasingFunction easingFunction)
        {
            // Runs from wherever the thumb currently is. The time is in seconds, and the default
            // of 0.0 makes the thumb jump at once.
            DoubleAnimation animation = new DoubleAnimation(AnimatedValue, value, TimeSpan.FromSeconds(animationTime));
            // With Stop, the animated value is released when the animation ends. The Completed
            // handler writes the target as the base value so the thumb stays there instead of
            // reverting.
            animation.FillBehavior = FillBehavior.Stop;
            animation.EasingFunction = easingFunction;
            animation.Completed += (s, e) =>
            {
                AnimatedValue = value;
            };
            // The default handoff replaces any animation still running on AnimatedValue, so a new
            // target interrupts an unfinished snap.
            BeginAnimation(AnimatedValueProperty, animation);
        }

        /// <summary>
        /// Checks whether the item in Items assigned to a value index can be executed.
        /// </summary>
        /// <param name="index">Index in Items.</param>
        /// <returns>True if the item can be executed.</returns>
        private bool CanExecuteSelectedItem(int index)
        {
            // Null Items, an index outside Items, or a non-IUICommand item counts as not executable.
            if (Items == null || index < 0 || index >= Items.Count)
            {
                return false;
            }
            return (Items?[index] as IUICommand)?.CanExecute(null) ?? false;
        }

        /// <summary>
        /// Searches in Items ItemCollection for an item that is assigned to a value index and executes its command.
        /// </summary>
        /// <param name="index">Index in Items.</param>
        private void TryExecuteSelectedItem(int index)
        {
            // CanExecute is checked again at execution time, so a command that became disabled in
            // between is skipped.
            if (Items?[index] is IUICommand checkedItem && checkedItem.CanExecute(null))
            {
                checkedItem.Execute(null);
            }
        }

        /// <summary>
        /// Every Value change, whether from code, binding or a committed drag, animates the thumb,
        /// refreshes the tooltip and offers the value to CommitValueCommand.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            AnimateThumbValueTo(newValue, ValueChangedAnimationTime, ValueChangedEasingFunction);
            NotifyPropertyChanged(nameof(ThumbToolTipContent));

            if (CommitValueCommand?.CanExecute(newValue) ?? false)
            {
                CommitValueCommand.Execute(newValue);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
