/*
 * Builds in code the item template for a list of toggle entries. Each item becomes a
 * LoadingToggleListElement bound to the item's Key, IsEnabled, Description, Title and IsGranted,
 * and the element's Toggled event is forwarded to the item's UpdateConsentCommand. Each call
 * returns a new element, so every row gets its own bindings and behavior.
 */
namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids
{
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using CommunityToolkit.Maui.Behaviors;
    
    /// <summary>
    /// Page HearingAids/HearingAidsTapControlView.xaml.
    /// </summary>
    public sealed partial class HearingAidsTapControlView : global::Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppContentPage
    {
        /// <summary>
        /// ListElement.DataTemplate
        /// </summary>
        private object LoadDataTemplate()
        {
            var listElement = new global::Syrora.OneApp.Lib.UI.VisualLayer.Controls.LoadingToggleListElement();

            // ProvideValue is called with no service provider, so the converter is taken straight
            // from its markup extension.
            var automationIdConverter = (IValueConverter)((IMarkupExtension)new global::Syrora.OneApp.Lib.UI.VisualLayer.Converters.ToggleConsentsOrderingIdToAutomationIdConverter()).ProvideValue(null);
            listElement.SetBinding(Element.AutomationIdProperty, new Binding("Key", converter: automationIdConverter));
            listElement.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            listElement.SetBinding(global::Syrora.OneApp.Lib.UI.VisualLayer.Controls.ListElement.DescriptionTextProperty, new Binding("Description"));
            // While IsGranted is null the element shows as loading; once it holds true or false,
            // loading stops and the next binding sets the toggle.
            listElement.SetBinding(global::Syrora.OneApp.Lib.UI.VisualLayer.Controls.LoadingToggleListElement.IsLoadingProperty, new Binding("IsGranted", converter: new global::CommunityToolkit.Maui.Converters.IsNullConverter()));
            listElement.SetBinding(global::Syrora.OneApp.Lib.UI.VisualLayer.Controls.LoadingToggleListElement.IsToggledProperty, new Binding("IsGranted"));
            listElement.SetBinding(global::Syrora.OneApp.Lib.UI.VisualLayer.Controls.ListElement.TitleTextProperty, new Binding("Title"));

            var eventToCommandBehavior = new EventToCommandBehavior();
            eventToCommandBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("UpdateConsentCommand"));
            // MAUI behaviors do not inherit the element's BindingContext, so it is bound
            // explicitly; without this the command binding above would not resolve against the
            // item.
            eventToCommandBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: listElement));
            // The converter's output, not the raw event args, becomes the command parameter.
            eventToCommandBehavior.SetValue(EventToCommandBehavior.EventArgsConverterProperty, ((IMarkupExtension)new global::Syrora.OneApp.Lib.UI.VisualLayer.Converters.ToggledEventArgsToBoolConverter()).ProvideValue(null));
            eventToCommandBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Toggled");
            listElement.Behaviors.Add(eventToCommandBehavior);

            return listElement;
        }
    }
}
