/*
 * Describes one XML "Panel" entry of the preferences layout by its ViewName and, on request,
 * builds the matching view from a view-factory catalog. When the name is not registered and
 * showMissingScreen is set, the "MissingScreenView" factory is used but still receives the
 * requested name. Every failure ends quietly: ViewInstance is left unchanged, or set to null when
 * the factory output is not a PhoenixViewBase.
 */
using System;
using System.Xml.Serialization;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.GenieViews.Preferences;

[Serializable]
[XmlRoot(ElementName = "Panel")]
public class PreferenceLayoutPanel
{
    [XmlAttribute]
    public string ViewName { get; set; }

    /// <summary>
    /// This is runtime state only; XmlIgnore keeps the built view out of serialization.
    /// </summary>
    [XmlIgnore]
    public PhoenixViewBase ViewInstance { get; set; }

    public void CreateView(bool showMissingScreen, IViewFactoryCatalog viewFactoryCatalog)
    {
        if (string.IsNullOrWhiteSpace(ViewName))
        {
            this.Logger().Warn("Trying to create a Preference Panel for a view that has no ViewName specified.");
            return;
        }

        if (!viewFactoryCatalog.TryGetValue(ViewName, out var viewFactory))
        {
            this.Logger().Warn("Trying to create a Preference Panel for a view that has not been registered ({0})", ViewName);
            if (!showMissingScreen)
            {
                return;
            }

            // The fallback factory is built with the original ViewName, so a placeholder view can
            // tell which view was missing. If "MissingScreenView" is not registered either,
            // viewFactory stays null and the null check below ends the call.
            viewFactoryCatalog.TryGetValue("MissingScreenView", out viewFactory);
        }

        if (viewFactory == null)
        {
            return;
        }

        ViewInstance = viewFactory.Constructor(ViewName, null, null) as PhoenixViewBase;
        if (ViewInstance == null)
        {
            return;
        }

        // The requested name is passed to view models that accept it, which includes the
        // missing-screen placeholder.
        if (ViewInstance.ViewModel is IDesiredViewName desiredViewNameSupport)
        {
            desiredViewNameSupport.DesiredViewName = ViewName;
        }
    }
}
