/*
 * On attach, this behavior passes its ViewId to the view-constructed performance hook. ViewId is
 * read only at that moment, and nothing is reported if the hook is null.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using Galmeria.Phoenix.CommonUI.MVVM;

namespace Galmeria.Phoenix.CommonUI.Extensions
{
    public class RegisterViewConstructedBehavior : Behavior<PhoenixViewBase>
    {
        public string ViewId { get; set; }
        protected override void OnAttached()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnViewConstructed(ViewId);
        }
    }
}
