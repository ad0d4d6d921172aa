/*
 * Builds UI Automation ids for WPF elements that opt in through the AutoGenerate attached
 * property, gated by an app setting read once per process. A view type gets its normalized type
 * name as its id. Any other element gets an id of the form parent.id plus an optional suffix and a
 * type suffix. Each element stores its own id in the inherited ClosestParentAutomationId property,
 * so its descendants use it as their parent prefix. Buttons that have no Command when loaded are
 * watched so their id can be rebuilt once a command arrives.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    public class AutomationIdExtensions : DependencyObject
    {
        /// <summary>
        /// Setting this to true on an element starts id generation through
        /// AutoGeneratePropertyChanged; the default false does nothing.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateProperty = DependencyProperty.RegisterAttached("AutoGenerate", typeof(bool), typeof(AutomationIdExtensions), new PropertyMetadata(false, AutoGeneratePropertyChanged));

        /// <summary>
        /// Read lazily and only once, so a changed config value takes effect only after the process
        /// restarts.
        /// </summary>
        private static Lazy<bool> generateAutomationId = new(GetGenerateAutomationIDStatus);

        public static bool GenerateAutomationID { get => generateAutomationId.Value; }

        private static bool GetGenerateAutomationIDStatus()
        {
            try
            {
                // A missing or unparseable setting turns generation on; only a value that parses
                // as false turns it off.
                return bool.TryParse(ConfigurationManager.AppSettings["GenerateAutomationIdForTest"], out bool result) ? result : true;
            }
            catch (Exception ex) when (ex is ConfigurationErrorsException || ex is NotSupportedException)
            {
                // If the configuration cannot be read, generation is off rather than on.
                return false;
            }
        }

        /// <summary>
        /// Inherits, so every descendant reads the nearest ancestor's value unless it holds its own
        /// local value.
        /// </summary>
        public static readonly DependencyProperty ClosestParentAutomationIdProperty = DependencyProperty.RegisterAttached(

                    "ClosestParentAutomationId",

                    typeof(string),

                    typeof(DependencyObject),

                    new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits ));

        /// <summary>
        /// Not inherited: it caches the parent prefix the first time an element's id is built, so a
        /// forced rebuild reuses that prefix instead of reading back the element's own id, which
        /// SetAutomationId stores locally in ClosestParentAutomationId.
        /// </summary>
        private static readonly DependencyProperty ClosestParentAutomationIdInitialProperty = DependencyProperty.RegisterAttached(

                    "ClosestParentAutomationIdInitial",

                    typeof(string),

                    typeof(DependencyObject),

                    new FrameworkPropertyMetadata(string.Empty));

        private static void AutoGeneratePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both the global switch and the element's own flag must be on.
            if (GenerateAutomationID && GetAutoGenerate(d))
            {
                var fullName = d.GetType().FullName;

                // A view gets no parent prefix; its name starts a new prefix chain for everything
                // inside it.
                if (IsView(fullName) && !string.IsNullOrEmpty(fullName))
                {
                    var viewName = fullName;

                    //Some tabs open the old view with older MVVM pattern. Basically the end result altogether is tab with view and viewmodel.
                    if (fullName.EndsWith("OldView"))
                    {
                        // For example, Shell.OrdersOldView becomes Shell.OrdersView, so old and
                        // new views of one tab share an id.
                        viewName = fullName.Replace("OldView", "View");
                    }

                    if (fullName.EndsWith("ViewOld"))
                    {
                        viewName = fullName.Replace("ViewOld", "View");
                    }

                    // Setting it on the view makes every descendant start its id with the view
                    // name.
                    SetClosestParentAutomationId(d, viewName);
                    AutomationProperties.SetAutomationId(d, viewName);
                }
                else
                {
                    if (d is FrameworkElement)
                    {
                        var uiElement = d as FrameworkElement;
                        // An element that is not yet loaded waits for Loaded so that its data
                        // context and inherited parent id are read from its place in the tree.
                        if (uiElement.IsLoaded)
                        {
                            SetAutomationId(uiElement);
                            SubscribeToCommandChangeForButton(uiElement);
                        }
                        else
                        {
                            uiElement.Loaded += SetAutomationIdOnLoaded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Command may be replaced after the initial load with a wrapping command.
        /// Automation id is set at 2 points. Once during initial load of the button.
        /// Second when the command was null in first load, through the command change event.
        /// </summary>
        private static void OnCommandChanged(object? sender, EventArgs e)
        {
            //At this point command may not be first command.
            //Before call SetAutomationId need to un-subscribe to avoid infinite loop. SetAutomationId will change dynamic id.
            var btn = sender as Button;
            RemoveCommandChangeSubscription(btn);
            //Need to call with force parameter because we want to set id and not bypass this call.
            SetAutomationId(btn, true);
        }

        /// <summary>
        /// Remove the command change handler registered on the button.
        /// </summary>
        private static void RemoveCommandChangeSubscription(Button btn)
        {
            // The descriptor removal matches the handler added in
            // SubscribeToCommandChangeForButton for the same button.
            var commandBindingDescriptor = DependencyPropertyDescriptor.FromProperty(Button.CommandProperty, typeof(Button));

            if (commandBindingDescriptor != null)
            {
                commandBindingDescriptor.RemoveValueChanged(btn, OnCommandChanged);
            }
        }

        private static void SetAutomationIdOnLoaded(object sender, RoutedEventArgs e)
        {
            var uiElement = sender as FrameworkElement;
            if (uiElement == null)
            {
                return;
            }

            // Detaching here makes the id get built once, not again on each later load.
            uiElement.Loaded -= SetAutomationIdOnLoaded;
            SetAutomationId(uiElement);

            //Subscribe to dynamic command attachment.
            SubscribeToCommandChangeForButton(uiElement);
        }

        private static void SubscribeToCommandChangeForButton(FrameworkElement uiElement)
        {
            // A button that already has a Command got its id from that command, so only buttons
            // without one are watched.
            if (uiElement is Button btn && btn.Command == null)
            {
                var commandBindingDescriptor = DependencyPropertyDescriptor.FromProperty(Button.CommandProperty, typeof(Button));
                if (commandBindingDescriptor != null)
                {
                    // The Unloaded hook removes the value-changed handler when the button leaves
                    // the tree, so the descriptor stops holding it.
                    uiElement.Unloaded += OnElementUnloaded;
                    commandBindingDescriptor.AddValueChanged(btn, OnCommandChanged);
                }
            }
        }

        /// <summary>
        /// Remove the command change subscription when element does not exist.
        /// </summary>
        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Unloaded -= OnElementUnloaded;
            // Only buttons got a value-changed handler, so other elements need no removal.
            var btn = sender as FrameworkElement as Button;
            if (btn != null)
            {
                RemoveCommandChangeSubscription(btn);
            }
        }

        private static void SetAutomationId(FrameworkElement uiElement, bool force = false)
        {
            // Without force, an element that already has an id keeps it; this covers both ids set
            // in markup and ids set by an earlier pass.
            if (!force && SkipSettingAutomationIdForHardcodedOnes(uiElement))
            {
                return;
            }

            var parent = GetParentName(uiElement);

            var customSuffix = uiElement.GetValue(CustomSuffixProperty);
            var elementTypeSuffix = GetElementTypeSuffix(uiElement);
            var elementId = GetElementId(uiElement);
            // For example, parent Shell.OrdersView, command id Save and no custom suffix on a
            // Button give Shell.OrdersView.SaveButton.
            var automationId = $"{parent}.{elementId}{customSuffix}{elementTypeSuffix}";
            AutomationProperties.SetAutomationId(uiElement, automationId);
            // Storing the full id locally makes it the parent prefix inherited by this element's
            // descendants.
            SetClosestParentAutomationId(uiElement, $"{parent}.{elementId}{customSuffix}{elementTypeSuffix}");
        }

        public static string GetElementId(FrameworkElement obj)
        {
            if (obj is null)
            {
                return "UnableToObtainId";
            }
            // A command id comes first for buttons and menu items; only commands of the
            // application's IPhoenixCommand type are read.
            if (obj is ButtonBase || obj is MenuItem)
            {
                var source = obj as ICommandSource;
                var command = source.Command as Application.ApplicationCore.IPhoenixCommand;
                var id = command?.Id;
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
            }

            // Next comes the Id of a UIDataItem data context, which applies to any element type.
            var model = obj.DataContext as UIDataItem;
            var modelId = model?.Id;
            if (!string.IsNullOrEmpty(modelId))
            {
                return modelId;
            }

            // A button's Name is tried only after command and data item ids are missing or empty.
            if (obj is ButtonBase)
            {
                var buttonName = obj.Name;
                if (!string.IsNullOrEmpty(buttonName))
                {
                    return buttonName;
                }

            }
            if (obj.DataContext is IAutomationIdSupport automationSource)
            {
                return automationSource.AutomationId;
            }

            // The last fallbacks use reflection and dynamic binding on whatever the data context
            // is; a null data context fails both checks.
            dynamic mayBeDataContext = obj.DataContext;
            if (HasProperty(mayBeDataContext, "Id"))
            {
                // A data context whose Id is null yields a null id here, without falling through
                // to later checks.
                return ((object)mayBeDataContext.Id)?.ToString();
            }

            if (HasProperty(mayBeDataContext, "Command"))
            {
                var commandFromDataContext = mayBeDataContext.Command;
                if (commandFromDataContext is not null && HasProperty(commandFromDataContext, "Id"))
                {
                    return commandFromDataContext.Id;
                }
            }
            // Name is returned whenever it is not null, even when it is empty.
            return obj.Name ?? "UnableToObtainId";
        }

        private static bool SkipSettingAutomationIdForHardcodedOnes(FrameworkElement uiElement)
        {
            // True only when a non-blank automation id is already present on the element.
            return uiElement != null && !string.IsNullOrWhiteSpace(AutomationProperties.GetAutomationId(uiElement));
        }

        private static string GetParentName(FrameworkElement frameworkElement)
        {

            // Once cached, the prefix never changes for this element, even if its ancestors' ids
            // change.
            var closestParentAutomationIdInitial = GetClosestParentAutomationIdInitial(frameworkElement);
            if (!string.IsNullOrWhiteSpace(closestParentAutomationIdInitial))
            {
                return closestParentAutomationIdInitial;
            }

            // Orphan marks an element with no ancestor that has an id, for example one outside any
            // AutoGenerate view.
            var parent = "Orphan";

            var closestParentAutomationId = GetClosestParentAutomationId(frameworkElement);
            if (!string.IsNullOrWhiteSpace(closestParentAutomationId))
            {
                parent = closestParentAutomationId;
            }

            SetClosestParentAutomationIdInitial(frameworkElement, parent);

            return parent;
        }

        public static bool HasProperty(object objectToCheck, string propertyName)
        {
            if (objectToCheck == null)
            {
                return false;
            }
            Type type = objectToCheck.GetType();

            // Looks for a public instance property by name on the runtime type, not on any
            // interface.
            return type.GetProperty(propertyName) != null;
        }

        private static bool IsView(string typeFullName)
        {
            // Names ending in OldView already end in View, so both forms handled in
            // AutoGeneratePropertyChanged pass this check.
            return typeFullName.EndsWith("View") || typeFullName.EndsWith("ViewOld");
        }

        private static string GetElementTypeSuffix(DependencyObject b)
        {
            if (b is ButtonBase)
            {
                // CheckBox derives from ButtonBase, so it must be tested before the general Button
                // suffix.
                if (b is CheckBox)
                {
                    return "CheckBox";
                }
                return "Button";
            }
            else if (b is MenuItem)
            {
                return "MenuItem";
            }
            else if ((b as FrameworkElement).DataContext is UIDataItem)
            {
                return "DataItem";
            }
            return string.Empty;
        }

        public static void SetAutoGenerate(DependencyObject element, bool value) => element.SetValue(AutoGenerateProperty, value);

        public static bool GetAutoGenerate(DependencyObject element) => (bool)element.GetValue(AutoGenerateProperty);

        public static void SetClosestParentAutomationId(DependencyObject element, string value) => element.SetValue(ClosestParentAutomationIdProperty, value);

        public static string GetClosestParentAutomationId(DependencyObject element) => (string)element.GetValue(ClosestParentAutomationIdProperty);

        private static void SetClosestParentAutomationIdInitial(DependencyObject element, string value) => element.SetValue(ClosestParentAutomationIdInitialProperty, value);

        private static string GetClosestParentAutomationIdInitial(DependencyObject element) => (string)element.GetValue(ClosestParentAutomationIdInitialProperty);

        /// <summary>
        /// Inherits, so a suffix set on a container is added to the id of every generated
        /// descendant that does not override it.
        /// </summary>
        public static readonly DependencyProperty CustomSuffixProperty = DependencyProperty.RegisterAttached(
                    "CustomSuffix",
                    typeof(string),
                    typeof(AutomationIdExtensions),
                    new FrameworkPropertyMetadata(string.Empty,
                        FrameworkPropertyMetadataOptions.Inherits
                        ));

        public static void SetCustomSuffix(DependencyObject element, string value) => element.SetValue(CustomSuffixProperty, value);

        public static string GetCustomSuffix(DependencyObject element) => (string)element.GetValue(CustomSuffixProperty);
    }

}
